/*
 * A serializable float interval used to size, clamp, test, interpolate and sample values, and to
 * print them through the game's string table. Nothing enforces Min <= Max: when the ends are
 * reversed, Size is negative and Contains is always false. Equality compares both fields exactly,
 * and the arithmetic operators apply one scalar to both ends.
 */
using UnityEngine;

namespace Onyx
{
    [System.Serializable]
    public struct Range1D : System.IEquatable<Range1D>
    {
        public float Min;
        public float Max;

        public Range1D(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Size { get { return (Max - Min); } }

        public float Average { get { return ((Max + Min) / 2); } }

        public float GetNormalized(float value)
        {
            // Inverse of Lerp: Min 2, Max 6 and value 5 give (5 - 2) / 4 = 0.75. Values outside
            // the range give results below 0 or above 1, and a zero-size range divides by zero.
            return (value - Min) / (Max - Min);
        }

        public float Clamp(float v)
        {
            return Mathf.Clamp(v, Min, Max);
        }

        public bool Contains(float v)
        {
            return v >= Min && v <= Max;
        }

        public float Lerp(float alpha)
        {
            // alpha is not clamped, so 1.5 on the range 2..6 gives 8.
            return Min + (Max - Min) * alpha;
        }

        public float Random()
        {
            return OEIRandom.Range(Min, Max);
        }

        public static bool operator ==(Range1D a, Range1D b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Range1D a, Range1D b)
        {
             return !a.Equals(b);
        }

        public static Range1D operator *(Range1D a, float b)
        {
            // A negative factor reverses the ends: (1, 3) * -1 gives Min -1 and Max -3.
            return new Range1D(a.Min * b, a.Max * b);
        }

        public static Range1D operator /(Range1D a, float b)
        {
            return new Range1D(a.Min / b, a.Max / b);
        }

        public static Range1D operator +(Range1D a, float b)
        {
            return new Range1D(a.Min + b, a.Max + b);
        }

        public static Range1D operator -(Range1D a, float b)
        {
            return new Range1D(a.Min - b, a.Max - b);
        }

        public string ToString(string formatSpecifier)
        {
            // A zero-width range prints as a single number; otherwise both formatted bounds are
            // passed to string table entry 445.
            if (Min == Max)
            {
                return Min.ToStringLocal(formatSpecifier);
            }
            else
            {
                return Game.GuiStringTable.Format(445, Min.ToStringLocal(formatSpecifier), Max.ToStringLocal(formatSpecifier));
            }
        }

        public string ToStringObfuscate(string formatSpecifier)
        {
            // While the game's number-hiding flag is on, a placeholder from the string table
            // replaces the values.
            if (Game.GameData.GodChallengeGameData.DoObfuscateNumbers)
            {
                return Game.GuiStringTable.ObfuscatedValue();
            }

            return ToString(formatSpecifier);
        }

        public override string ToString()
        {
            return ToString("G");
        }

        public override bool Equals(object obj)
        {
            return obj is Range1D && Equals((Range1D)obj);
        }

        public override int GetHashCode()
        {
            // Weighting Max by 23 makes swapped bounds such as (1, 2) and (2, 1) usually hash
            // differently.
            return Min.GetHashCode() + Max.GetHashCode() * 23;
        }

        public bool Equals(Range1D other)
        {
            return (Min == other.Min) && (Max == other.Max);
        }
    }
}
