/*
 * Extension methods that treat ProgressionCategoryFlag as a bit set. They can test for exact
 * equality, for all bits or any bit being present, add or remove bits in place through ref
 * receivers, and list the defined enum values that a value contains. AllFlags fills one shared
 * static list, clearing it at the start of each call.
 */
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    /// <summary>
    /// Utility class to make using/managing the Flags easier.
    /// </summary>
    public static class ProgressionCategoryFlagExtensions
    {
        private static List<ProgressionCategoryFlag> s_flagList = new List<ProgressionCategoryFlag>();

        public static bool Is(this ProgressionCategoryFlag firstCategory, ProgressionCategoryFlag category)
	    { return firstCategory == category; }

        /// <summary>
        /// True only when every bit of category is also set in firstCategory; a zero category
        /// always passes, because x &amp; 0 == 0.
        /// </summary>
        public static bool Has(this ProgressionCategoryFlag firstCategory, ProgressionCategoryFlag category)
        { return ((firstCategory & category) == category); }

        public static bool HasAny(this ProgressionCategoryFlag firstCategory, ProgressionCategoryFlag category)
        { return ((firstCategory & category) != 0); }

        public static void Add(ref this ProgressionCategoryFlag firstCategory, ProgressionCategoryFlag category)
        { firstCategory |= category; }

        public static void Remove(ref this ProgressionCategoryFlag firstCategory, ProgressionCategoryFlag category)
        {
            // The XOR below clears the bits only because Has has confirmed that all of them are
            // set; without this check, XOR would switch on any bits that were missing.
            if (firstCategory.Has(category))
            {
                firstCategory ^= category;
            }
        }

        /// <summary>
        /// Each defined enum value that passes Has is included, whether it is a single bit or a
        /// composite. Example: for a value 1|4 with defined values 1, 2 and 4, the result is [1,
        /// 4]. A defined zero value would always be included.
        /// </summary>
        public static ProgressionCategoryFlag[] AllFlags(this ProgressionCategoryFlag category)
        {
            s_flagList.Clear();
            foreach (ProgressionCategoryFlag value in Enum.GetValues(typeof(ProgressionCategoryFlag)))
            {
                if (category.Has(value))
                {
                    s_flagList.Add(value);
                }
            }
            // ToArray copies the shared list, so a returned array is unaffected when a later call
            // clears and refills it.
            return s_flagList.ToArray();
        }

    }
}
