/*
 * Stand-in for the game's RimWorld namespace: only the members the mod and its start call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Verse;

namespace RimWorld
{
	public class DefOf : System.Attribute
	{
	}

	public class StatDef : Def
	{
		public float defaultBaseValue;
		public List<StatPart> parts;

		public StatWorker Worker => new() { stat = this };
	}

	public class StatWorker
	{
		public StatDef stat;

		public float GetValue(StatRequest req)
		{
			float val = GetValueUnfinalized(req);
			// The parts run in list order on the unfinalized value, with no clamping to a minimum
			// or maximum afterwards, unlike the game's worker.
			stat.parts?.ForEach(part => part.TransformValue(req, ref val));
			return val;
		}

		public float GetValueUnfinalized(StatRequest req, bool applyPostProcess = true)
		{
			float val = req.Thing.def.statBases?.Find(m => m.stat == stat)?.value ?? stat.defaultBaseValue;
			List<HediffStage> stages = (req.Thing as Pawn)?.health.hediffSet.hediffs.Select(h => h.CurStage).Where(s => s != null).ToList() ?? [];
			// Only the thing's base value and its hediff stages' offsets and factors are counted,
			// and applyPostProcess is ignored, unlike the game's worker, which also counts traits,
			// genes, life stage and gear.
			return (val + stages.Sum(s => s.statOffsets.GetStatOffsetFromList(stat))) * stages.Aggregate(1f, (f, s) => f * s.statFactors.GetStatFactorFromList(stat));
		}
	}

	public abstract class StatPart
	{
		public StatDef parentStat;

		public abstract void TransformValue(StatRequest req, ref float val);

		public virtual string ExplanationPart(StatRequest req) => null;
	}

	public class StatPart_GearStatOffset : StatPart
	{
		public StatDef apparelStat;

		public override void TransformValue(StatRequest req, ref float val) => val += (req.Thing as Pawn)?.apparel.WornApparel.Sum(apparel => apparel.GetStatValue(apparelStat)) ?? 0f;
	}

	public struct StatRequest
	{
		public Thing Thing;

		public static StatRequest For(Thing thing) => new() { Thing = thing };
	}

	public class StatModifier
	{
		public StatDef stat;
		public float value;
	}

	public static class StatExtension
	{
		public static float GetStatValue(this Thing thing, StatDef stat) => stat.Worker.GetValue(StatRequest.For(thing));

		public static float GetStatOffsetFromList(this List<StatModifier> list, StatDef stat) => list?.Where(m => m.stat == stat).Sum(m => m.value) ?? 0f;

		public static float GetStatFactorFromList(this List<StatModifier> list, StatDef stat) => list?.Where(m => m.stat == stat).Aggregate(1f, (f, m) => f * m.value) ?? 1f;
	}

	public static class HediffStatsUtility
	{
		public static float GetStatOffsetForSeverity(StatDef stat, HediffStage stage, Pawn pawn, float severity) => stage.statOffsets.GetStatOffsetFromList(stat);

		public static float GetStatFactorForSeverity(StatDef stat, HediffStage stage, Pawn pawn, float severity) => stage.statFactors.GetStatFactorFromList(stat);
	}

	public class ConditionalStatAffecter
	{
		public List<StatModifier> statOffsets;
		public List<StatModifier> statFactors;
		public bool ConditionMet = true;

		public bool Applies(StatRequest req) => ConditionMet;
	}

	public class GeneDef : Def
	{
		public List<StatModifier> statOffsets;
		public List<StatModifier> statFactors;
		public List<ConditionalStatAffecter> conditionalStatAffecters;
	}

	public class Pawn_GeneTracker
	{
		public List<Gene> GenesListForReading = new();
	}

	public class Pawn_StoryTracker
	{
		public TraitSet traits = new();
	}

	public class TraitSet
	{
		public List<Trait> allTraits = new();
	}

	public class Trait
	{
		public bool Suppressed;
		public List<StatModifier> statOffsets;
		public List<StatModifier> statFactors;

		public float OffsetOfStat(StatDef stat) => statOffsets.GetStatOffsetFromList(stat);

		public float MultiplierOfStat(StatDef stat) => statFactors.GetStatFactorFromList(stat);
	}

	public class Pawn_ApparelTracker
	{
		public List<Thing> WornApparel = new();
	}

	public static class PawnCapacityDefOf
	{
		public static PawnCapacityDef Sight = new() { label = "sight", worker = new PawnCapacityWorker_Sight() };
	}

	public class PawnCapacityWorker_Sight : PawnCapacityWorker
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override float CalculateCapacityLevel(HediffSet diffSet, List<PawnCapacityUtility.CapacityImpactor> impactors = null) => diffSet.hediffs.Where(h => h.CurStage != null).Aggregate(1f, (level, h) => level * h.CurStage.sightFactor);
	}

	public static class HealthCardUtility
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetPawnCapacityTip(Pawn pawn, PawnCapacityDef capacity) => capacity.label + ": " + (PawnCapacityUtility.CalculateCapacityLevel(pawn.health.hediffSet, capacity) * 100f).ToString("0.#") + "%\n";
	}
}
