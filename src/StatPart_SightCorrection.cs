/*
 * Adds eyewear correction to a pawn stat as a share of that stat's gap to 1. The value transform
 * and the explanation both use one helper. The helper makes no change for non-pawns, zero
 * correction, a zero value or a value at or above 1.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace FunctionalEyeglasses
{
	public class StatPart_SightCorrection : StatPart
	{
		public override void TransformValue(StatRequest req, ref float val)
		{
			if (TryGetSightCorrection(req.Thing, out _, out var offset, val))
			{
				val += offset;
			}
		}

		public override string ExplanationPart(StatRequest req)
		{
			if (TryGetSightCorrection(req.Thing, out var originalValue, out var offset))
			{
				return "StatsReport_SightCorrection".Translate((originalValue * 100f).ToString("0.#"), (req.Thing as Pawn).GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn).ToStringPercentEmptyZero("0.#"), offset.ToStringPercentEmptyZero("0.#"));
			}
			return null;
		}

		public bool TryGetSightCorrection(Thing t, out float originalValue, out float offset, float val = -1f)
		{
			originalValue = 1f;
			if (t is Pawn pawn)
			{
				float statValue = pawn.GetStatValue(DefOf_FunctionalEyeglasses.SightCorrectionPawn);
				if (statValue == 0f)
				{
					offset = 0f;
					return false;
				}
				// -1 means no value was passed in, as happens from the explanation, so the stat is
				// recomputed up to this point.
				originalValue = ((val == -1f) ? parentStat.Worker.GetValueUnfinalized(StatRequest.For(pawn), applyPostProcess: true) : val);
				if (originalValue == 0f || originalValue >= 1f)
				{
					offset = 0f;
					return false;
				}
				// Mathf.Lerp clamps the correction to 0..1. For example, a value of 0.4 with
				// correction 0.5 gives an offset of 0.3, which raises the stat to 0.7.
				offset = Mathf.Lerp(0f, 1f - originalValue, statValue);
				return true;
			}
			offset = 0f;
			return false;
		}
	}
}
