/*
 * Stand-in for the game's Verse and UnityEngine namespaces: only the members the mod and its start
 * call.
 */
using System;
using System.Collections.Generic;
using RimWorld;

namespace Verse
{
	public class Def
	{
		public string defName;
		public string label;
	}

	public class StaticConstructorOnStartup : Attribute
	{
	}

	public class Thing
	{
		public ThingDef def = new();
	}

	public class ThingDef : Def
	{
		public List<StatModifier> statBases;
	}

	public class Pawn : Thing
	{
		public Pawn_HealthTracker health = new();
		public Pawn_GeneTracker genes = new();
		public Pawn_AgeTracker ageTracker = new();
		public Pawn_StoryTracker story;
		public Pawn_ApparelTracker apparel = new();

		public Pawn()
		{
			health.hediffSet.pawn = this;
		}
	}

	public class Pawn_HealthTracker
	{
		public HediffSet hediffSet = new();
	}

	public class HediffSet
	{
		public Pawn pawn;
		public List<Hediff> hediffs = new();
	}

	public class Hediff
	{
		/// <summary>
		/// A plain field set directly, while the game's hediff picks its stage from Severity.
		/// </summary>
		public HediffStage CurStage;
		public float Severity;
	}

	public class HediffStage
	{
		public List<StatModifier> statOffsets;
		public List<StatModifier> statFactors;
		public float sightFactor = 1f;
	}

	public class Gene
	{
		public GeneDef def;
		public bool Active = true;
	}

	public class LifeStageDef : Def
	{
		public List<StatModifier> statOffsets;
		public List<StatModifier> statFactors;
	}

	public class Pawn_AgeTracker
	{
		public LifeStageDef CurLifeStage = new();
	}

	public static class ModsConfig
	{
		/// <summary>
		/// A settable field that starts false, while the game reports whether the expansion is
		/// loaded.
		/// </summary>
		public static bool BiotechActive;
	}

	public static class GenCollection
	{
		public static bool NullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
	}

	public static class GenText
	{
		public static string ToStringEmptyZero(this float f, string format) => f == 0f ? "" : f.ToString(format);

		public static string ToStringPercentEmptyZero(this float f, string format) => f == 0f ? "" : (f * 100f).ToString(format) + "%";
	}

	public static class Translator
	{
		public static readonly Dictionary<string, string> keyed = new();

		public static string Translate(this string key, params object[] args) => keyed.TryGetValue(key, out string text) ? string.Format(text, args) : key;
	}

	public class PawnCapacityDef : Def
	{
		public PawnCapacityWorker worker;
	}

	public abstract class PawnCapacityWorker
	{
		public abstract float CalculateCapacityLevel(HediffSet diffSet, List<PawnCapacityUtility.CapacityImpactor> impactors = null);
	}

	public static class PawnCapacityUtility
	{
		public abstract class CapacityImpactor
		{
			public abstract string Readable(Pawn pawn);
		}

		public static float CalculateCapacityLevel(HediffSet diffSet, PawnCapacityDef capacity, List<CapacityImpactor> impactors = null) => capacity.worker.CalculateCapacityLevel(diffSet, impactors);
	}
}

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
	}
}
