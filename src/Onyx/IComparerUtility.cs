/*
 * Reverses an IComparer by wrapping it in an object that calls the original with its arguments
 * swapped.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Onyx
{
    public static class IComparerUtility
    {
        public static IComparer<T> ReverseComparer<T>(this IComparer<T> comparer)
        {
            return new ReverseComparerObject<T>(comparer);
        }

        private class ReverseComparerObject<T> : IComparer<T>
        {
            private readonly IComparer<T> m_comparer;
            public ReverseComparerObject(IComparer<T> comparer)
            {
                m_comparer = comparer;
            }

            public int Compare(T x, T y)
            {
                // Swapping x and y flips the sign: if the wrapped Compare(1, 2) is negative, this
                // returns Compare(2, 1), which is positive.
                return m_comparer.Compare(y, x);
            }
        }
    }
}
