/*
 * Patches the game at startup so that eyewear raises sight capacity and the sight tooltip explains
 * the bonus. A postfix on the sight capacity calculation adds the correction and, when given a
 * list, records an impactor in it. A postfix on the capacity tooltip runs that calculation again
 * with a fresh list and appends the text of each eyewear impactor it finds.
 */
using System.Collections.Generic;
using System.Text;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace FunctionalEyeglasses
{
	[StaticConstructorOnStartup]
	public static class HarmonyPatches
	{
		static HarmonyPatches()
		{
			Harmony harmony = new Harmony("FunctionalEyeglasses");
			harmony.Patch(AccessTools.Method(typeof(PawnCapacityWorker_Sight), "CalculateCapacityLevel"), null, AccessTools.Method(typeof(HarmonyPatches), "SightCorrectionJustAfterTagEfficiency"));
			harmony.Patch(AccessTools.Method(typeof(HealthCardUtility), "GetPawnCapacityTip"), null, AccessTools.Method(typeof(HarmonyPatches), "PawnCapacityTipPostfix_CapacityImpactorEyeglasses"));
		}

		public static void SightCorrectionJustAfterTagEfficiency(HediffSet diffSet, List<PawnCapacityUtility.CapacityImpactor> impactors, ref float __result)
		{
			// A level that is already full gets nothing, and a level of 0 stays 0, so total
			// blindness is never corrected.
			if (__result >= 1f || __result == 0f)
			{
				return;
			}
			Pawn pawn = diffSet.pawn;
			float statValue = pawn.GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn);
			if (!(statValue <= 0f))
			{
				// The bonus fills that share of the missing sight; for example, 0.4 with
				// correction 0.5 becomes 0.7.
				float bonus = Mathf.Lerp(0f, 1f - __result, statValue);
				impactors?.Add(new CapacityImpactorEyeglasses
				{
					originalValue = __result,
					sightCorrection = statValue,
					compensateValue = bonus
				});
				__result += bonus;
			}
		}

		public static void PawnCapacityTipPostfix_CapacityImpactorEyeglasses(Pawn pawn, PawnCapacityDef capacity, ref string __result)
		{
			if (capacity != PawnCapacityDefOf.Sight)
			{
				return;
			}
			StringBuilder stringBuilder = new StringBuilder(__result);
			List<PawnCapacityUtility.CapacityImpactor> list = new List<PawnCapacityUtility.CapacityImpactor>();
			// The tooltip text is already built at this point, so recalculating with a new list is
			// how the eyewear impactors are collected.
			PawnCapacityUtility.CalculateCapacityLevel(pawn.health.hediffSet, capacity, list);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] is CapacityImpactorEyeglasses)
				{
					stringBuilder.AppendLine("  " + list[i].Readable(pawn));
				}
			}
			__result = stringBuilder.ToString();
		}
	}
}
