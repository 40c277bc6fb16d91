/*
 * Creates a HashSet that compares enum values through EnumEqualityComparer's int conversion.
 */
using System.Collections.Generic;

using Game;

namespace Onyx
{
    public static class HashSetHelper
    {
        public static HashSet<TEnum> CreateWithEnum<TEnum>()
            where TEnum : struct
        {
            return new HashSet<TEnum>(default(EnumEqualityComparer<TEnum>));
        }
    }
}
