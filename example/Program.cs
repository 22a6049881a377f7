/*
 * Does the game's part of starting the mod: loads the repo root as the mod through the stand-in's
 * loader, then prints each job's result for a pawn with a sight hediff and eyewear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FunctionalEyeglasses;
using RimWorld;
using Verse;

LoadedModManager.LoadMod(Path.Combine(AppContext.BaseDirectory, "../../../.."));
Run(float.Parse(args[0]), float.Parse(args[1]));

// Touches the mod's types only once the loader has loaded them.
static void Run(float level, float correction)
{
	StatPart[] parts = [new StatPart_SightCorrection(), new StatPart_SightCorrection_StatMods()];
	foreach (StatPart part in parts)
	{
		part.parentStat = new() { defaultBaseValue = 1f, parts = [part] };
	}
	Pawn pawn = new();
	pawn.health.hediffSet.hediffs.Add(new() { CurStage = new() { sightFactor = level, statFactors = parts.Select(p => new StatModifier { stat = p.parentStat, value = level }).ToList() } });
	string Sight() => $"{PawnCapacityUtility.CalculateCapacityLevel(pawn.health.hediffSet, PawnCapacityDefOf.Sight) * 100f:0.#}%";
	string without = Sight();
	pawn.apparel.WornApparel.Add(new() { def = new() { statBases = [new() { stat = DefOf_FunctionalEyeglasses.SightCorrectionGear, value = correction }] } });
	Console.WriteLine($"SightCorrectionPawn: {pawn.GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn):0.##}");
	Console.WriteLine($"Sight without eyewear: {without}\nSight with eyewear: {Sight()}\nSight tooltip:\n{HealthCardUtility.GetPawnCapacityTip(pawn, PawnCapacityDefOf.Sight)}".TrimEnd());
	foreach (StatPart part in parts)
	{
		Console.WriteLine($"{part.GetType().Name}: {pawn.GetStatValue(part.parentStat) * 100f:0.#}%\n  {part.ExplanationPart(StatRequest.For(pawn)) ?? "no explanation"}");
	}
}
