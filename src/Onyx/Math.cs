/*
 * Static math helpers for the game: Gaussian density, fractional parts, tolerant rounding,
 * element-wise vector operations, a cubic Bezier point, angle and polygon tests, conversions
 * between multipliers and signed steps, clamped quadratic easing, and helpers that treat x and z
 * of a Vector3 as a 2D ground plane. Every member is a pure function of its arguments, and the
 * vector helpers are extension methods.
 */
using System;
using UnityEngine;

namespace Onyx
{
    public static class Math
    {
        public const float TwoPi = (float)System.Math.PI * 2f;

        public static float GaussianDistribution(float x, float mean, float standardDeviation)
        {
            // Normal probability density, which peaks at x == mean with value 1/(σ√2π); for
            // example mean 0 and σ 1 give about 0.399 at x 0.
            return 1f / Mathf.Sqrt(TwoPi * standardDeviation * standardDeviation) * Mathf.Exp(-((x - mean) * (x - mean)) / (2f * standardDeviation * standardDeviation));
        }

        public static float Frac(float f)
        {
            // Result is in [0, 1) for finite input, even when f is negative: -1.25 gives -1.25 -
            // (-2) = 0.75.
            return f - Mathf.Floor(f);
        }

        public static double Mod(double real, out double intPart)
        {
            // Floors rather than truncates, so -1.25 gives intPart -2 and returns 0.75, the same
            // as Frac.
            intPart = System.Math.Floor(real);
            return real - intPart;
        }

        public static int CeilToIntWide(float val)
        {
            const float EPSILON = 0.0001f;
            // Subtracting 0.0001 absorbs float error just above an integer: 3.00005 gives 3, while
            // 3.0002 still gives 4.
            return (int)System.Math.Ceiling(val - EPSILON);
        }
        public static int CeilToIntWide(double val)
        {
            const double EPSILON = 0.0001;
            return (int)System.Math.Ceiling(val - EPSILON);
        }
        public static int FloorToIntWide(float val)
        {
            const float EPSILON = 0.0001f;
            // Adding 0.0001 absorbs error just below an integer: 2.99995 gives 3, while 2.9998
            // still gives 2.
            return (int)System.Math.Floor(val + EPSILON);
        }
        public static int FloorToIntWide(double val)
        {
            const double EPSILON = 0.0001;
            return (int)System.Math.Floor(val + EPSILON);
        }

        public static int RoundOutToInt(float val)
        {
            // Rounds away from zero: -1.2 gives -2 and 1.2 gives 2; whole numbers are unchanged.
            if (val < 0)
            {
                return Mathf.FloorToInt(val);
            }
            else
            {
                return Mathf.CeilToInt(val);
            }
        }

        public static double Round(double d) { return System.Math.Round(d); }
        public static int Min(int a, int b) { return System.Math.Min(a, b); }

        public static float Square(float s)
        {
            return s * s;
        }

        public static Vector2 ElementMultiply(this Vector2 lhs, Vector2 rhs)
        {
            return new Vector2(lhs.x * rhs.x, lhs.y * rhs.y);
        }

        public static Vector3 ElementMultiply(this Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.x * rhs.x, lhs.y * rhs.y, lhs.z * rhs.z);
        }

        public static Vector2 ElementDivide(this Vector2 lhs, Vector2 rhs)
        {
            return new Vector2(lhs.x / rhs.x, lhs.y / rhs.y);
        }

        public static Vector3 ElementDivide(this Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.x / rhs.x, lhs.y / rhs.y, lhs.z / rhs.z);
        }

        public static Vector2 ElementOp(this Vector2 vec, Func<float, float> op)
        {
            // vec is a copy because Vector types are structs, so the caller's vector stays the
            // same until it assigns the result.
            vec.x = op(vec.x);
            vec.y = op(vec.y);
            return vec;
        }
        public static Vector3 ElementOp(this Vector3 vec, Func<float, float> op)
        {
            vec.x = op(vec.x);
            vec.y = op(vec.y);
            vec.z = op(vec.z);
            return vec;
        }
        public static Vector4 ElementOp(this Vector4 vec, Func<float, float> op)
        {
            vec.x = op(vec.x);
            vec.y = op(vec.y);
            vec.z = op(vec.z);
            vec.w = op(vec.w);
            return vec;
        }

        public static Vector2 GetVectorFromAngle(float degrees)
        {
            Vector2 direction;
            direction.x = Mathf.Cos(degrees * Mathf.Deg2Rad);
            direction.y = Mathf.Sin(degrees * Mathf.Deg2Rad);
            return direction;
        }

        public static Vector3 GetPointOnSpline(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Cubic Bezier in Bernstein form. t 0 returns p0 and t 1 returns p3, while p1 and p2
            // shape the curve without being passed through. t is not clamped.
            float tt = t * t;
            float ttt = tt * t;
            return p0 * Mathf.Pow((1 - t), 3) + p1 * 3 * Mathf.Pow((1 - t), 2) * t + p2 * (3 * (1 - t) * tt) + p3 * ttt;
        }

        // Chek if n is between the two angles a and b
        public static bool IsAngleBetween(float n, float a, float b)
        {
            // For negative n, n % 360 is negative, so 360 is added and the modulus taken again:
            // -30 gives 330. a and b are offset by 3600000, a multiple of 360, which keeps values
            // above -3600000 non-negative before the modulus.
            n = (360 + (n % 360)) % 360;
            a = (3600000 + a) % 360;
            b = (3600000 + b) % 360;

            if (a < b)
            {
                return a <= n && n <= b;
            }

            // Here a >= b, so the range wraps past 0: a 350 and b 10 accept n 355 and n 5 but not
            // n 180. Equal a and b also arrive here, and then every n passes.
            return a <= n || n <= b;
        }

        // Returns the change in multiple steps
        public static float MultiplierToSteps(float multiplier)
        {
            // Makes growing and shrinking symmetric: multiplier 2 gives 1 step, 0.5 gives 1 - 2 =
            // -1, and 1 gives 0. StepsToMultiplier undoes this.
            return multiplier >= 1.0f ? (multiplier - 1) : (1.0f - 1.0f / multiplier);
        }

        public static float StepsToMultiplier(float steps)
        {
            if (steps >= 0f)
            {
                return steps + 1f;
            }

            // A multiplier of 0 becomes 1 - 1/0 = negative infinity in MultiplierToSteps, so this
            // case maps back to 0.
            if (float.IsNegativeInfinity(steps))
            {
                return 0f;
            }

            // -1 step gives 1/2 and -3 steps give 1/4, mirroring +1 giving 2 and +3 giving 4.
            return 1f / (1 - steps);
        }

        public static float MultiplierToValue(float multiplier)
        {
            // A linear counterpart to the step form: multiplier 0.5 becomes -0.5 here, but -1 in
            // MultiplierToSteps.
            return multiplier - 1;
        }

        public static float ValueToMultiplier(float value)
        {
            return value + 1;
        }

        public static bool IsPointInPolygon(Vector2[] polygon, Vector2 testPoint)
        {
            bool result = false;
            // j trails i by one and starts on the last vertex, so each edge, including the closing
            // edge from the last vertex to the first, is tested once.
            int j = polygon.Length - 1;
            for (int i = 0; i < polygon.Length; i++)
            {
                // The edge must straddle the horizontal line through the point. The < on one end
                // and >= on the other make a vertex on that line count for one edge only.
                // Horizontal edges never pass this test, so the division below never divides by
                // zero.
                if (polygon[i].y < testPoint.y && polygon[j].y >= testPoint.y || polygon[j].y < testPoint.y && polygon[i].y >= testPoint.y)
                {
                    // This is the x where the edge crosses that line. Each crossing left of the
                    // point flips result, so an odd number of crossings means inside.
                    if (polygon[i].x + (testPoint.y - polygon[i].y) / (polygon[j].y - polygon[i].y) * (polygon[j].x - polygon[i].x) < testPoint.x)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            // With no vertices the loop never runs and the result is false.
            return result;
        }

        public static float EaseInQuad(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t;
        }

        public static float EaseOutQuad(float t)
        {
            t = Mathf.Clamp01(t);
            return t * (2f - t);
        }

        public static float EaseInOutQuad(float t)
        {
            t = Mathf.Clamp01(t);
            // The two halves meet at (0.5, 0.5). t 0.25 gives 0.125, and t 0.75 gives -1 + 2.5 ×
            // 0.75 = 0.875.
            return t < 0.5 ? 2 * t * t : -1 + (4 - 2 * t) * t;
        }

        public static bool Approximately(Vector2 a, Vector2 b)
        {
            // Compares squared distance with 0.0001, so vectors within 0.01 of each other count as
            // equal without taking a square root.
            return Vector2.SqrMagnitude(a - b) <= 0.0001f;
        }

        public static bool Approximately(Vector3 a, Vector3 b)
        {
            return Vector3.SqrMagnitude(a - b) <= 0.0001f;
        }

        public static float Distance2D(Vector3 a, Vector3 b)
        {
            return Mathf.Sqrt(Distance2DSquared(a, b));
        }

        public static float Distance2DSquared(Vector3 a, Vector3 b)
        {
            // Only x and z are used and y is ignored, so two points at different heights over the
            // same ground spot are 0 apart.
            float dx = b.x - a.x;
            float dz = b.z - a.z;

            return dx * dx + dz * dz;
        }

        public static Vector2 Subtract2D(this Vector3 a, Vector3 b)
        {
            return new Vector2(a.x - b.x, a.z - b.z);
        }

        public static float Dot2D(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.z * b.z;
        }

        public static Vector3 ToVector3(this Vector2 a)
        {
            // Inverse of ToVector2: the 2D y becomes world z, and the height is set to 0.
            return new Vector3(a.x, 0f, a.y);
        }

        public static Vector2 ToVector2(this Vector3 a)
        {
            return new Vector2(a.x, a.z);
        }
    }
}
