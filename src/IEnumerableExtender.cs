/*
 * Extension methods that answer count and median questions over sequences, enumerating only as far
 * as each answer needs. The AnyX and CountNoMoreThan checks stop early, NotNull filters lazily,
 * and Median buffers the whole sequence into a sorted array.
 */
using System;
using System.Collections.Generic;

public static class IEnumerableExtender
{
    public static bool AnyX<T>(this IEnumerable<T> enumerable, int target)
    {
        int count = 0;
        using (IEnumerator<T> enumerator = enumerable.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                count = (count + 1);
                // Returns as soon as target elements are seen. With target 0 or below one element
                // already suffices, and an empty sequence gives false.
                if (count >= target)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool AnyX<T>(this IEnumerable<T> enumerable, Predicate<T> predicate, int target)
    {
        int matchCount = 0;
        using (IEnumerator<T> enumerator = enumerable.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                T element = enumerator.Current;
                if (predicate(element))
                {
                    matchCount = (matchCount + 1);
                    // Only elements that pass the predicate are counted. With target 2 over
                    // {1,2,3,4} and an even test, true comes at the element 4.
                    if (matchCount >= target)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static IEnumerable<T> NotNull<T>(this IEnumerable<T> enumerable)
    {
        using (IEnumerator<T> enumerator = enumerable.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                // Runs lazily, so nothing is enumerated until the result is iterated, and a null
                // item is skipped rather than ending the sequence.
                if (enumerator.Current != null)
                {
                    yield return enumerator.Current;
                }
            }
        }
    }

    /// <summary>
    /// Checks if an IEnumerable contains at most targetCount elements, stopping enumeration if possible
    /// </summary>
    public static bool CountNoMoreThan<T>(this IEnumerable<T> enumerable, int targetCount)
    {
        ICollection<T> collection;
        // A collection reports its Count directly, so it is not enumerated at all.
        if ((collection = (enumerable as ICollection<T>)) != null)
        {
            return (collection.Count <= targetCount);
        }
        int count = 0;
        foreach (T t in enumerable)
        {
            count = (count + 1);
            // With targetCount 2, the third element makes count 3 and returns false without
            // reading further.
            if (count > targetCount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gets the median. Sequence is ordered first
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>Median number</returns>
    public static float Median(this IEnumerable<float> source)
    {
        // Copies into a new array so the sort leaves the source untouched. For example, {3,1,2,4}
        // sorts to 1,2,3,4 and the even branch returns (2+3)/2 = 2.5.
        float[] arrayFloat = System.Linq.Enumerable.ToArray(source);
        Array.Sort<float>(arrayFloat);

        int count = arrayFloat.Length;
        if (count == 0)
            throw new InvalidOperationException("Collection is empty");

        if (count % 2 == 0)
        {
            // count is even, average two middle elements
            float a = arrayFloat[count / 2 - 1];
            float b = arrayFloat[count / 2];
            return (a + b) / 2;
        }
        else
        {
            // count is odd, return the middle element
            return arrayFloat[count / 2];
        }
    }
}
