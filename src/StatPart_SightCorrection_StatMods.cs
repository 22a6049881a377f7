/*
 * Applies eyewear correction to a stat rebuilt from the pawn's own modifiers rather than from its
 * finished value. The helper starts from a base of 1. It sums stat offsets and multiplies stat
 * factors from active genes, the current life stage, unsuppressed traits and current hediff
 * stages, then computes (1 + offsets) × factors. If the result is below 1, the offset is that gap
 * scaled by the correction stat. The transform adds this offset and the explanation reports it.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace FunctionalEyeglasses
{
	public class StatPart_SightCorrection_StatMods : StatPart
	{
		public override void TransformValue(StatRequest req, ref float val)
		{
			if (TryGetSightCorrectionStatMods(req.Thing, out _, out var offset))
			{
				val += offset;
			}
		}

		public override string ExplanationPart(StatRequest req)
		{
			if (TryGetSightCorrectionStatMods(req.Thing, out var originalValue, out var offset))
			{
				return "StatsReport_SightCorrection".Translate((originalValue * 100f).ToString("0.#"), (req.Thing as Pawn).GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn).ToStringPercentEmptyZero("0.#"), offset.ToStringPercentEmptyZero("0.#"));
			}
			return null;
		}

		public bool TryGetSightCorrectionStatMods(Thing t, out float originalValue, out float offset)
		{
			originalValue = 1f;
			if (t is Pawn pawn)
			{
				float statValue = pawn.GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn);
				// A correction of zero or below makes no change.
				if (statValue <= 0f)
				{
					offset = 0f;
					return false;
				}
				float factor = 1f;
				float offsetSum = 0f;
				// Genes count only when Biotech is active and the pawn has some. Each conditional
				// affecter that applies adds its offsets and factors as well.
				if (ModsConfig.BiotechActive && !pawn.genes.GenesListForReading.NullOrEmpty())
				{
					foreach (Gene gene in pawn.genes.GenesListForReading)
					{
						if (!gene.Active)
						{
							continue;
						}
						GeneDef def = gene.def;
						if (!def.statOffsets.NullOrEmpty())
						{
							offsetSum += def.statOffsets.GetStatOffsetFromList(parentStat);
						}
						if (!def.statFactors.NullOrEmpty())
						{
							factor *= def.statFactors.GetStatFactorFromList(parentStat);
						}
						if (def.conditionalStatAffecters.NullOrEmpty())
						{
							continue;
						}
						foreach (ConditionalStatAffecter conditionalStatAffecter in def.conditionalStatAffecters)
						{
							if (!conditionalStatAffecter.Applies(StatRequest.For(pawn)))
							{
								continue;
							}
							if (!conditionalStatAffecter.statOffsets.NullOrEmpty())
							{
								offsetSum += conditionalStatAffecter.statOffsets.GetStatOffsetFromList(parentStat);
							}
							if (!conditionalStatAffecter.statFactors.NullOrEmpty())
							{
								factor *= conditionalStatAffecter.statFactors.GetStatFactorFromList(parentStat);
							}
						}
					}
				}
				// Life-stage modifiers apply to every pawn that reaches this point.
				factor *= pawn.ageTracker.CurLifeStage.statFactors.GetStatFactorFromList(parentStat);
				offsetSum += pawn.ageTracker.CurLifeStage.statOffsets.GetStatOffsetFromList(parentStat);
				if (pawn.story?.traits != null)
				{
					foreach (Trait trait in pawn.story.traits.allTraits)
					{
						if (!trait.Suppressed)
						{
							offsetSum += trait.OffsetOfStat(parentStat);
							factor *= trait.MultiplierOfStat(parentStat);
						}
					}
				}
				if (!pawn.health.hediffSet.hediffs.NullOrEmpty())
				{
					foreach (Hediff hediff in pawn.health.hediffSet.hediffs)
					{
						// Hediffs with no current stage add nothing. The game's helper scales
						// stage offsets and factors by severity.
						if (hediff != null && hediff.CurStage != null)
						{
							offsetSum += HediffStatsUtility.GetStatOffsetForSeverity(parentStat, hediff.CurStage, pawn, hediff.Severity);
							factor *= HediffStatsUtility.GetStatFactorForSeverity(parentStat, hediff.CurStage, pawn, hediff.Severity);
						}
					}
				}
				// Offsets are added before factors multiply. For example, offsets of -0.2 and
				// factors of 0.5 give (1 - 0.2) × 0.5 = 0.4, and a correction of 0.5 then adds
				// 0.3.
				originalValue += offsetSum;
				originalValue *= factor;
				if (originalValue >= 1f)
				{
					offset = 0f;
					return false;
				}
				offset = Mathf.Lerp(0f, 1f - originalValue, statValue);
				return true;
			}
			offset = 0f;
			return false;
		}
	}
}
