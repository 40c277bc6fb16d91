/*
 * The same random numbers as OEIRandom under the name some scripts use; every call goes there.
 */
using System.Collections.Generic;

public static class TORMERENRandom {
    public static int NonNegativeInt() { return OEIRandom.NonNegativeInt(); }
    public static float FloatValue() { return OEIRandom.FloatValue(); }
    public static int Index<T>(IList<T> list) { return OEIRandom.Index(list); }
    public static T Element<T>(IList<T> list) { return OEIRandom.Element(list); }
    public static int RangeInclusive(int min, int max) { return OEIRandom.RangeInclusive(min, max); }
    public static float RangeInclusive(float min, float max) { return OEIRandom.RangeInclusive(min, max); }
}
