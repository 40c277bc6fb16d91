/*
 * Builds enum-keyed dictionaries that use EnumEqualityComparer, and copies entries from one
 * dictionary into another, either sharing each value or cloning it.
 */
using System.Collections.Generic;

using Onyx;

namespace Onyx
{
    public static class DictionaryHelper
    {
        public static Dictionary<TEnum, TValue> CreateWithEnumKey<TEnum, TValue>()
            where TEnum : struct
        {
            return new Dictionary<TEnum, TValue>(default(EnumEqualityComparer<TEnum>));
        }

        public static Dictionary<TEnum, TValue> CreateWithEnumKey<TEnum, TValue>(int maxCapacity)
            where TEnum : struct
        {
            // maxCapacity is handed to the Dictionary constructor as its initial capacity.
            return new Dictionary<TEnum, TValue>(maxCapacity, default(EnumEqualityComparer<TEnum>));
        }   

        public static void CopyTo<TKey, TValue>(
            this Dictionary<TKey, TValue> source,
            Dictionary<TKey, TValue> target)
        {
            foreach (var item in source)
            {
                // Entries already in target are kept, but a key present in both makes Add throw
                // ArgumentException after the entries enumerated before it were copied.
                target.Add(item.Key, item.Value);
            }
        }

        public static void DeepCopyTo<TKey, TValue>(
            this Dictionary<TKey, TValue> source,
            Dictionary<TKey, TValue> target)
            where TValue : System.ICloneable
        {
            foreach (var item in source)
            {
                // The Clone result must be a TValue or the cast throws; a null value throws before
                // Clone runs.
                var value = (TValue)item.Value.Clone();
                target.Add( item.Key, value );
            }
        }
    }
}
