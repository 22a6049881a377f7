/*
 * Holds one eyewear sight bonus so the health tooltip can show it along with the formula behind
 * it.
 */
using RimWorld;
using Verse;

namespace FunctionalEyeglasses
{
	public class CapacityImpactorEyeglasses : PawnCapacityUtility.CapacityImpactor
	{
		public float originalValue;

		public float sightCorrection;

		public float compensateValue;

		public override string Readable(Pawn pawn)
		{
			// Example: level 0.4, correction 0.5 and bonus 0.3 print as +30% followed by (100 -
			// 40) × 50%.
			return $"{DefOf_FunctionalEyeglasses.SightCorrectionPawn.label}: +{compensateValue.ToStringPercentEmptyZero("0.#")}\n    ((100 - {(originalValue * 100f).ToStringEmptyZero("0.#")}) × {sightCorrection.ToStringPercentEmptyZero("0.#")})";
		}
	}
}
