/*
 * Wraps a Comparison so each result is negated, reversing sort order.
 */
using System;

namespace Onyx
{
    public static class ComparisonUtility
    {
        public static Comparison<T> ReverseComparison<T>(this Comparison<T> comparison)
        {
            return (a, b) => -comparison(a, b);
        }
    }
}
