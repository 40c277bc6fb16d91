/*
 * Precomputes ToStringFunc results for each int from min to max, plus both infinities, on the
 * first GetString call, then serves in-range and infinite values from those stored strings. Any
 * other value is formatted by calling ToStringFunc each time.
 */
using System;
using UnityEngine;

namespace Onyx
{
    /// <summary>
    /// Cache for ToString results of a function call. Iterates through all values for given range on demand.
    /// Useful when requesting string representations of infinite values.
    /// </summary>
    public class IntToStringCache
    {
        public readonly Func<OnyxInt, string> ToStringFunc;
        private int m_minCacheValue;
        private int m_maxCacheValue;

        private string[] m_cache;
        private string m_positiveInfinityString;
        private string m_negativeInfinityString;
        private bool m_needsRecache = true;

        public IntToStringCache(Func<OnyxInt, string> toStringFunc, int maxCacheValue) : this(toStringFunc, 0, maxCacheValue)
        {}

        public IntToStringCache(Func<OnyxInt, string> toStringFunc, int minCacheValue, int maxCacheValue)
        {
            ToStringFunc = toStringFunc;
            m_minCacheValue = minCacheValue;
            m_maxCacheValue = maxCacheValue;

            // One slot per value in the inclusive range: min -5 and max 10 give 16 slots. A
            // negative size, from max being two or more below min, throws OverflowException.
            m_cache = new string[m_maxCacheValue - m_minCacheValue + 1];
        }

        public void RecacheAll()
        {
            for (int i = m_minCacheValue; i <= m_maxCacheValue; ++i)
            {
                // The slot index is the value minus min, so with min -5 the value 3 lands in slot
                // 8.
                m_cache[i - m_minCacheValue] = ToStringFunc((OnyxInt)i);
            }

            m_positiveInfinityString = ToStringFunc(OnyxInt.PositiveInfinity);
            m_negativeInfinityString = ToStringFunc(OnyxInt.NegativeInfinity);

            m_needsRecache = false;
        }

        public string GetString(OnyxInt value)
        {
            // Only set true at construction, so the table is built once, lazily; calling
            // RecacheAll directly rebuilds it.
            if (m_needsRecache)
            {
                RecacheAll();
            }

            int intValue = (int)value;
            // The range test runs on the int conversion before the infinity checks.
            if (intValue >= m_minCacheValue &&
                intValue <= m_maxCacheValue)
            {
                return m_cache[intValue - m_minCacheValue];
            }

            if (value.IsPositiveInfinity)
            {
                return m_positiveInfinityString;
            }

            if (value.IsNegativeInfinity)
            {
                return m_negativeInfinityString;
            }

            // Finite values outside the range are never stored, so each such call formats them
            // again.
            return ToStringFunc(value);
        }
    } 
}
