/*
 * One test per job of the mod, loaded as the start loads it, then the branches the jobs rest on.
 * One class, so that no two tests share the game's static state at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FunctionalEyeglasses;
using HarmonyLib;
using RimWorld;
using Verse;
using Xunit;

public class JobTests
{
	/// <summary>
	/// Runs once, before the first test, so every test sees the mod's defs bound, its keyed texts
	/// read and its startup classes run; the path climbs four folders from the build output to the
	/// folder the mod is loaded from.
	/// </summary>
	static JobTests() => LoadedModManager.LoadMod(Path.Combine(AppContext.BaseDirectory, "../../../.."));

	static List<StatModifier> Mods(StatDef stat, float value) => [new() { stat = stat, value = value }];

	static Thing Eyewear(float correction) => new() { def = new() { statBases = Mods(DefOf_FunctionalEyeglasses.SightCorrectionGear, correction) } };

	// Its hediff leaves sight, and the given stat, at level.
	static Pawn PawnWith(float level, float correction, StatDef stat = null)
	{
		Pawn pawn = new();
		// With no stat given, Mods(null, level) matches no stat, so only sight is lowered.
		pawn.health.hediffSet.hediffs.Add(new() { CurStage = new() { sightFactor = level, statFactors = Mods(stat, level) } });
		pawn.apparel.WornApparel.Add(Eyewear(correction));
		return pawn;
	}

	/// <summary>
	/// The stat has base 1 and this part alone, so its unfinalized value is 1 times the pawn's
	/// hediff factor, and only the part can raise it.
	/// </summary>
	static StatDef Stat(StatPart part) => part.parentStat = new() { defaultBaseValue = 1f, parts = [part] };

	static float Sight(Pawn pawn, List<PawnCapacityUtility.CapacityImpactor> impactors = null) => PawnCapacityUtility.CalculateCapacityLevel(pawn.health.hediffSet, PawnCapacityDefOf.Sight, impactors);

	[Fact]
	public void StartBindsDefOfAndInstallsBothPostfixes()
	{
		Assert.Equal("sight correction", DefOf_FunctionalEyeglasses.SightCorrectionPawn.label);
		// Counts the methods patched by any Harmony instance in the process, so the load must have
		// patched exactly two.
		Assert.Equal(2, Harmony.GetAllPatchedMethods().Count());
	}

	[Fact]
	public void EyewearRaisesSightAndRecordsItsImpactor()
	{
		List<PawnCapacityUtility.CapacityImpactor> impactors = [];
		// Sight 0.4 with correction 0.5 gives 0.4 + (1 − 0.4) × 0.5 = 0.7, and the one impactor
		// records the 0.3 added.
		Assert.Equal(0.7f, Sight(PawnWith(0.4f, 0.5f), impactors), 4);
		Assert.Equal(0.3f, Assert.IsType<CapacityImpactorEyeglasses>(Assert.Single(impactors)).compensateValue, 4);
	}

	[Fact]
	public void SightTooltipExplainsTheBonusAndOtherTooltipsAreLeftAlone()
	{
		Assert.Equal("sight: 70%\n  sight correction: +30%\n    ((100 - 40) × 50%)" + Environment.NewLine, HealthCardUtility.GetPawnCapacityTip(PawnWith(0.4f, 0.5f), PawnCapacityDefOf.Sight));
		// The same worker still yields 70%, but a capacity other than the sight def gets no
		// explanation line and no trailing Environment.NewLine.
		Assert.Equal("other: 70%\n", HealthCardUtility.GetPawnCapacityTip(PawnWith(0.4f, 0.5f), new() { label = "other", worker = PawnCapacityDefOf.Sight.worker }));
	}

	[Theory]
	[InlineData(typeof(StatPart_SightCorrection))]
	[InlineData(typeof(StatPart_SightCorrection_StatMods))]
	public void StatPartRaisesAStatAndExplainsIt(Type partType)
	{
		StatDef stat = Stat((StatPart)Activator.CreateInstance(partType));
		Pawn pawn = PawnWith(0.4f, 0.5f, stat);
		// Base 1 times the hediff factor 0.4 gives 0.4, which the part raises by (1 − 0.4) × 50%
		// to 0.7.
		Assert.Equal(0.7f, pawn.GetStatValue(stat), 4);
		Assert.Equal("Sight correction (40% before, 50% correction): +30%", stat.parts[0].ExplanationPart(StatRequest.For(pawn)));
	}

	[Fact]
	public void PawnCorrectionSumsWornEyewear()
	{
		Pawn pawn = new();
		pawn.apparel.WornApparel.AddRange([Eyewear(0.2f), Eyewear(0.3f)]);
		// The gear values of the two worn pieces add: 0.2 + 0.3 = 0.5.
		Assert.Equal(0.5f, pawn.GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn), 4);
	}

	[Fact]
	public void SightIsLeftAloneWhenFullBlindOrUncorrectedAndFilledAtMostToFull()
	{
		// Full sight has no gap to fill, a blind pawn would reach 0.5 if filled but must stay at
		// 0, and zero correction adds nothing; no case may record an impactor.
		foreach ((float level, float correction) in new[] { (1f, 0.5f), (0f, 0.5f), (0.4f, 0f) })
		{
			List<PawnCapacityUtility.CapacityImpactor> impactors = [];
			Assert.Equal(level, Sight(PawnWith(level, correction), impactors));
			Assert.Empty(impactors);
		}
		// 0.4 + 0.6 × 1.5 would be 1.3, so the result is held at 1.
		Assert.Equal(1f, Sight(PawnWith(0.4f, 1.5f)), 4);
	}

	[Fact]
	public void SightCorrectionLeavesNonPawnsAndFullValuesAlone()
	{
		StatDef stat = Stat(new StatPart_SightCorrection());
		// A thing that is not a pawn, and a pawn already at 1, must both keep the unfinalized
		// value and get no explanation.
		foreach (Thing thing in new[] { new() { def = new() { statBases = Mods(stat, 0.4f) } }, PawnWith(1f, 0.5f, stat) })
		{
			Assert.Equal(stat.Worker.GetValueUnfinalized(StatRequest.For(thing)), thing.GetStatValue(stat));
			Assert.Null(stat.parts[0].ExplanationPart(StatRequest.For(thing)));
		}
	}

	[Fact]
	public void StatModsCountsActiveGenesAndMetAffectersOnlyWithBiotechAndNothingAtOne()
	{
		StatDef stat = Stat(new StatPart_SightCorrection_StatMods());
		Pawn pawn = PawnWith(1f, 0.5f);
		pawn.genes.GenesListForReading.Add(new() { def = new() { statFactors = Mods(stat, 0.5f), conditionalStatAffecters = [new() { statOffsets = Mods(stat, -0.2f) }, new() { ConditionMet = false, statOffsets = Mods(stat, -0.2f) }] } });
		pawn.genes.GenesListForReading.Add(new() { Active = false, def = new() { statFactors = Mods(stat, 0.1f) } });
		// With Biotech off the genes are not read, so the pawn stays at the stub's base 1 and no
		// explanation is given.
		Assert.Equal(1f, pawn.GetStatValue(stat));
		Assert.Null(stat.parts[0].ExplanationPart(StatRequest.For(pawn)));
		ModsConfig.BiotechActive = true;
		// Only the active gene and its met affecter count, giving (1 − 0.2) × 0.5 = 0.4, and its
		// bonus (1 − 0.4) × 50% = 0.3 lands on the stub's 1.
		Assert.Equal(1.3f, pawn.GetStatValue(stat), 4);
		// Puts the static flag back, as later tests share it.
		ModsConfig.BiotechActive = false;
	}

	[Fact]
	public void StatModsUsesLifeStageUnsuppressedTraitsAndStagedHediffs()
	{
		StatDef stat = Stat(new StatPart_SightCorrection_StatMods());
		Pawn pawn = PawnWith(0.5f, 0.5f, stat);
		pawn.health.hediffSet.hediffs.Add(new());
		pawn.ageTracker.CurLifeStage.statFactors = Mods(stat, 0.5f);
		pawn.story = new();
		pawn.story.traits.allTraits.Add(new() { statOffsets = Mods(stat, -0.2f) });
		pawn.story.traits.allTraits.Add(new() { Suppressed = true, statFactors = Mods(stat, 0.1f) });
		// The stub gives 1 × 0.5 = 0.5 from the hediff; the part sees (1 − 0.2) × 0.5 × 0.5 = 0.2,
		// skipping the stageless hediff and the suppressed trait, and adds (1 − 0.2) × 50% = 0.4.
		Assert.Equal(0.9f, pawn.GetStatValue(stat), 4);
	}
}
