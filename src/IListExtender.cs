using System;
using System.Collections.Generic;
using UnityEngine;

public static class IListExtender
{
    /// <summary>
    /// If the list is null or matches .Count == 0, return true
    /// </summary>
    public static bool IsNullOrEmpty<T>(IList<T> list)
    {
        return list == null || list.Count == 0;
    }

    /// <summary>
    /// Adds the IList T from the IEmumerable U. Does not keep track of duplicates (as opposed to UniqueAdd)
    /// </summary>
    public static void AddRange<T, U>(this IList<T> list, IEnumerable<U> other)
        where U : T
    {
        foreach (U item in other)
        {
            T typedItem = item;
            list.Add(typedItem);
        }
    }

    /// <summary>
    /// Adds an item to the IList<T>, but keeps track of duplicates
    /// </summary>
    public static void UniqueAdd<T, U>(this IList<T> list, U item)
        where U : T
    {
        if (!list.Contains(item))
        {
            list.Add(item);
        }
    }

    /// <summary>
    /// Fisher-Yates style shuffle using the OEIRandom number generator
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int i = list.Count - 1;
        while (i > 0)
        {
            int index = OEIRandom.RangeInclusive(0, i);
            T value = list[index];
            list[index] = list[i];
            list[i] = value;
            i--;
        }
    }

    /// <summary>
    /// Clones the list and returns it shuffled
    /// </summary>
    public static IList<T> CloneShuffle<T>(this IList<T> list)
    {
        IList<T> shuffled = new List<T>(list);
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int index = OEIRandom.RangeInclusive(0, i);
            T value = shuffled[index];
            shuffled[index] = shuffled[i];
            shuffled[i] = value;
        }
        return shuffled;
    }

    public static void StableSort<T>(this IList<T> list, int index, int count, Comparison<T> comparison)
    {
        int i = index + count - 1;
        int j = index + 1;

        while (j <= i)
        {
            // move the element at j backwards until it is in place among the already sorted elements
            for (int comp = j - 1, comp2 = j; comp >= index && comparison(list[comp], list[comp2]) > 0; comp2 = comp, comp--)
            {
                T swap = list[comp];
                list[comp] = list[comp2];
                list[comp2] = swap;
            }

            j = j + 1;
        }
    }

    public static void StableSort<T>(this IList<T> list, Comparison<T> comparison)
    {
        StableSort<T>(list, 0, list.Count, comparison);
    }

    /// <summary>
    /// Returns whether the index is within the list size bounds, e.g. 0 -> Count-1
    /// </summary>
    public static bool IsInBounds<T>(this IList<T> list, int index)
    {
        return index >= 0 && index < list.Count;
    }

    /// <summary>
    /// Clamps the index to the bounds of the list, e.g. Mathf.Clamp(index, 0, Count - 1)
    /// </summary>
    public static int ClampInBounds<T>(this IList<T> list, int index)
    {
        return Mathf.Clamp(index, 0, list.Count - 1);
    }

    /// <summary>
    /// Removes each element in the given list from this list.
    /// </summary>
    public static void RemoveList<T>(this IList<T> list, IList<T> other)
    {
        for (int i = other.Count - 1; i >= 0; i--)
        {
            list.Remove(other[i]);
        }
    }

    public static int IndexOf<T>(this IList<T> list, T obj, IEqualityComparer<T> comparer)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (comparer.Equals(list[i], obj))
            {
                return i;
            }
        }
        return -1;
    }

    public static int IndexOfReference<T>(this IList<T> list, T obj) where T : class
    {
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            if (object.ReferenceEquals(list[i], obj))
            {
                return i;
            }
        }
        return -1;
    }

    public static bool ContainsReference<T>(this IList<T> list, T obj) where T : class
    {
        return IListExtender.IndexOfReference<T>(list, obj) >= 0;
    }

    public static bool RemoveReference<T>(this IList<T> list, T obj) where T : class
    {
        int index = IListExtender.IndexOfReference<T>(list, obj);
        if (index >= 0)
        {
            list.RemoveAt(index);
            return true;
        }
        return false;
    }

    public static bool RemoveNot<T>(this IList<T> list, Predicate<T> predicate)
    {
        if (predicate == null)
        {
            return false;
        }
        bool result = false;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (!predicate(list[i]))
            {
                list.RemoveAt(i);
                result = true;
            }
        }
        return result;
    }

    public static bool Remove<T>(this IList<T> list, Predicate<T> predicate)
    {
        if (predicate == null)
        {
            return false;
        }
        bool result = false;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (predicate(list[i]))
            {
                list.RemoveAt(i);
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Determines whether two sequences are equal by comparing the elements using the default equality comparer.
    /// </summary>
    public static bool SequenceEqual<T>(this IList<T> list, IList<T> other)
    {
        if (list == null)
        {
            throw new ArgumentNullException("list");
        }
        if (other == null)
        {
            throw new ArgumentNullException("other");
        }
        if (list.Count != other.Count)
        {
            return false;
        }
        for (int i = 0, c = list.Count; i < c; i++)
        {
            if (list[i] == null)
            {
                if (other[i] != null)
                {
                    return false;
                }
            }
            else if (!list[i].Equals(other[i]))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// same effect as .SequenceEqual except that it ignores order
    /// </summary>
    public static bool SequenceEqualIgnoreOrder<T>(this IList<T> list, IList<T> other)
    {
        if (list == null)
        {
            throw new ArgumentNullException("list");
        }
        if (other == null)
        {
            throw new ArgumentNullException("other");
        }
        if (list.Count != other.Count)
        {
            return false;
        }
        bool[] matched = new bool[other.Count];
        for (int i = 0, c = list.Count; i < c; i++)
        {
            bool found = false;
            int j = 0, otherCount = other.Count;
            while (j < otherCount)
            {
                if (!matched[j] && (list[i] == null ? other[j] == null : list[i].Equals(other[j])))
                {
                    matched[j] = true;
                    found = true;
                    break;
                }
                j++;
            }
            if (!found)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// attempts to do .SequenceEqual while doing null checks for a and b
    /// </summary>
    public static bool NullSafeSequenceEqual<T>(IList<T> a, IList<T> b)
    {
        if (a == null)
        {
            return (b == null || b.Count == 0);
        }
        if (b == null)
        {
            return (a.Count == 0);
        }
        return IListExtender.SequenceEqual<T>(a, b);
    }

    /// <summary>
    /// attempts to do .SequenceEqualIgnoreOrder while also doing null checks for a and b
    /// </summary>
    public static bool NullSafeSequenceEqualIgnoreOrder<T>(this IList<T> a, IList<T> b)
    {
        if (a == null)
        {
            return (b == null || b.Count == 0);
        }
        if (b == null)
        {
            return (a.Count == 0);
        }
        return IListExtender.SequenceEqualIgnoreOrder<T>(a, b);
    }
}
