/*
 * Stat defs that RimWorld's DefOf loading binds by field name.
 */
using RimWorld;
using Verse;

namespace FunctionalEyeglasses
{
	[DefOf]
	public static class DefOf_FunctionalEyeglasses
	{
		public static StatDef SightCorrectionGear;

		public static StatDef SightCorrectionPawn;
	}
}
