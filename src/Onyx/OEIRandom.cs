/*
 * The game's random numbers. Draws come from one shared generator, or from a seeded one while a
 * caller on the same thread has pushed a seed with Seed (results that must repeat, such as a damage roll replayed
 * from its seed) until it calls PopSeed. Range on ints excludes the maximum; RangeInclusive and
 * Range on floats include it.
 */
using System;
using System.Collections.Generic;

public static class OEIRandom {
    public delegate float WeightFunction<T>(T item);

    // Draws also come from the ship duel's AI thread: the shared generator is the thread-safe one, and each thread keeps its own seeds.
    private static readonly Random s_shared = Random.Shared;
    [ThreadStatic] private static Stack<Random> s_seeded;

    private static Random Current { get { return s_seeded != null && s_seeded.Count > 0 ? s_seeded.Peek() : s_shared; } }

    public static void Seed(int seed) { (s_seeded ?? (s_seeded = new Stack<Random>())).Push(new Random(seed)); }

    public static void PopSeed() {
        if (s_seeded != null && s_seeded.Count > 0)
            s_seeded.Pop();
    }

    public static int Int() { return unchecked((int)(uint)Current.NextInt64(0, 1L << 32)); }
    public static int NonNegativeInt() { return Current.Next(); }

    /// <summary>A value from 0 up to, but not including, 1.</summary>
    public static float FloatValue() { return (float)Current.NextDouble(); }

    /// <summary>A value from 0 to 1, both included.</summary>
    public static float FloatValueInclusive() { return Current.Next(0, (1 << 24) + 1) / (float)(1 << 24); }

    public static float AngleDegrees() { return FloatValue() * 360f; }

    public static int Range(int min, int max) { return max <= min ? min : Current.Next(min, max); }
    public static float Range(float min, float max) { return min + (max - min) * FloatValueInclusive(); }
    public static int RangeInclusive(int min, int max) { return max <= min ? min : Current.Next(min, max + 1); }
    public static float RangeInclusive(float min, float max) { return Range(min, max); }

    /// <summary>True with the given probability (0 never, 1 always).</summary>
    public static bool Chance(this float probability) { return probability > 0f && FloatValue() < probability; }

    /// <summary>Rolls one die with the given number of sides: 1 to sides.</summary>
    public static int DieRoll(int sides) { return RangeInclusive(1, sides); }

    public static int Index(int count) { return Range(0, count); }
    public static int Index<T>(IList<T> list) { return Range(0, list.Count); }

    public static T Element<T>(IList<T> list) {
        return list == null || list.Count == 0 ? default(T) : list[Index(list.Count)];
    }

    /// <summary>Picks an element with probability proportional to its weight; elements weighing 0 or less never.</summary>
    public static T WeightedElement<T>(IList<T> list, WeightFunction<T> weight) {
        float total = 0f;
        foreach (T item in list)
            total += Math.Max(0f, weight(item));
        if (total <= 0f)
            return default(T);
        float pick = FloatValue() * total;
        foreach (T item in list) {
            float w = Math.Max(0f, weight(item));
            if (w <= 0f)
                continue;
            if (pick < w)
                return item;
            pick -= w;
        }
        for (int i = list.Count - 1; i >= 0; --i)
            if (weight(list[i]) > 0f)
                return list[i];
        return default(T);
    }
}
