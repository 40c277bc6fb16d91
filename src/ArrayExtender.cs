/*
 * Array helpers that work through System.Array's single-index GetValue and SetValue, so one method
 * serves a one-dimensional array of any element type. Remove, RemoveAt and PushIfSpace treat the
 * array as a fixed-capacity list: removals shift later items left and null the freed last slot,
 * and pushes fill the first null slot. Compress and IsNullOrEmpty are plain static generic methods
 * rather than extensions, and Compress returns a new array instead of changing its input.
 */
using System;
using StringMap = System.Collections.Generic.Dictionary<string, int>;

/// <summary>
/// Utility class which provides extension methods for arrays to provide more fine-grained control.
/// </summary>
public static class ArrayExtender
{
    /// <summary>
    /// Removes the first occurrence of a particular element from an array.
    /// </summary>
    /// <param name="array">The array from which the element will be removed.</param>
    /// <param name="element">The item to be removed.</param>
    public static void Remove(this Array array, object element)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array"); //The array canot be null
        }

        // Look for the first occurrence of the specified element in the array
        int i;
        // Matching uses == on object, which is reference identity, so a boxed value type never
        // matches; Contains below uses Equals instead. After the loop, i is the match index, or
        // Length when nothing matched.
        for (i = 0; i < array.Length; i++)
        {
            if (array.GetValue(i) == element)
            {
                break;
            }
        }
        bool elementFound = i < array.Length;

        // Shift all elements after the first occurrence one space left in the array
        i += 1;
        // Starting one past the match, each element moves one slot left. Example: removing b from
        // [a, b, c] copies c into index 1 and then nulls the last slot, giving [a, c, null]. When
        // nothing matched, i is already past the end and the array is unchanged.
        for (; i < array.Length; i++)
        {
            array.SetValue(array.GetValue(i), i - 1);
        }

        // Set the last element to null (as each item after the target element gets moved to the left one space, the last element is left over)
        if (elementFound == true)
        {
            array.SetValue(null, array.Length - 1);
        }
    }

    /// <summary>
    /// Removes an element at a particular location in an array.
    /// </summary>
    /// <param name="array">The array from which the element will be removed.</param>
    /// <param name="index">The location at which the element to be removed is located.</param>
    public static void RemoveAt(this Array array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array"); //The array canot be null
        }
        
        // An index at or beyond Length leaves elementFound false and the shift loop empty, so the
        // array is unchanged.
        int i = index;
        bool elementFound = i < array.Length;

        // Shift all elements after the first occurrence one space left in the array
        i += 1;
        for (; i < array.Length; i++)
        {
            array.SetValue(array.GetValue(i), i - 1);
        }

        // Set the last element to null (as each item after the target element gets moved to the left one space, the last element is left over)
        if (elementFound == true)
        {
            array.SetValue(null, array.Length - 1);
        }
    }

    /// <summary>
    /// If an element is null, fill that slot with the specified object; if not, nothing is done.
    /// </summary>
    /// <param name="array">The array to work with.</param>
    /// <param name="element">The object to use as the replacement filler.</param>
    /// <returns>Returns true if the element was actually pushed; else, false.</returns>
    public static bool PushIfSpace(this Array array, object element)
    {
        // If the array is null, throw an exception
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        
        // Fill the first null slot with the specified element
        for (int i = 0; i < array.Length; i++)
        {
            // If we found a null value, fill it
            if (array.GetValue(i) == null)
            {
                // Only the first null slot is filled, so pushing x into [a, null, null] gives [a,
                // x, null] and true. A non-nullable value-type array never yields null from
                // GetValue, so it always returns false.
                array.SetValue(element, i);
                return true;
            }
        }

        // If we reached this point, we didn't find any null elements!
        return false;
    }

    /// <summary>
    /// Compresses an array by removing any null elements and shifting all other elements to the left.
    /// </summary>
    /// <typeparam name="T">The element type of the array.</typeparam>
    /// <param name="array">The array to compress.</param>
    /// <returns>The compressed array.</returns>
    public static T[] Compress<T>(T[] array)
    {
        // Cannot compress a null array
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        

        // Count the number of non-null elements
        int nonNullElements = 0;

        // Iterate over the array and count the number of non-null elements
        foreach (T element in array)
        {
            // If this is not a null entry...
            if (element != null)
            {
                // The first pass only counts, so the result can be allocated at its exact size
                // before the copy pass.
                ++nonNullElements;
            }
        }

        // Allocate a new array sized for the non-null elements
        T[] compressedArray = new T[nonNullElements];

        // Iterate over the array and fill in elements which are not null
        int elementIndex = 0;
        foreach(T element in array)
        {
            // If this is a non-null value...
            if (element != null)
            {
                // Store this value in the compressed array!
                compressedArray[elementIndex] = element;
                // elementIndex is the next free slot in the result, so order is kept: [a, null, b]
                // becomes [a, b]. A new array is returned even when nothing was null.
                ++elementIndex;
            }
        }

        // Return our wonderfully compressed array!
        return compressedArray;
    }

    /// <summary>
    /// Checks if the specified array is null or empty
    /// </summary>
    public static bool IsNullOrEmpty<T>(this T[] array)
    {
        return array == null || array.Length == 0;
    }

    /// <summary>
    /// Checks if the specified array contains the specified element.
    /// </summary>
    public static bool Contains(this Array array, object element)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }

        // Iterate over each element
        for (int i = 0; i < array.Length; i++)
        {
            // Get the element from the array
            object elementAtIndex = array.GetValue(i);

            // If the element at the array is null, then we check if the element we are looking for is null
            if (elementAtIndex == null)
            {
                // If that element is indeed null, then we found a match
                if (element == null)
                {
                    // A null slot matches only a null element and is never passed to Equals,
                    // because calling Equals on a null reference would throw.
                    return true;
                }
            }

            // If the element is NOT null, then we can perform the standard check for equality!
            else
            {
                // If these elements are equal, we found an element!
                if (elementAtIndex.Equals(element))
                {
                    // Non-null slots use the stored element's Equals, so value equality applies
                    // here.
                    return true;
                }
            }
        }

        // If we reach this point, that means we did not find the specified element in the array

        // Process complete!
        return false;
    }

    public static int IndexOf(this Array array, object element)
    {
        // Array.IndexOf compares with Equals and returns -1 for a zero-based array with no match.
        return Array.IndexOf(array, element);
    }

    public static void Fill(this Array array, object element)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }

        for (int i = 0; i < array.Length; i++)
        {
            // Every slot receives the same reference, so filling with a mutable object shares one
            // instance across the array.
            array.SetValue(element, i);
        }
    }

    /// <summary>
    /// Checks if the given index lies within the given dimension of the array
    /// </summary>
    public static bool IndexInRange(this Array array, int index, int dimension = 0)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }

        // Both bounds are inclusive and come from the requested dimension: for new int[3] the
        // range is 0 to 2, so index 3 gives false.
        int lower = array.GetLowerBound(dimension);
        int upper = array.GetUpperBound(dimension);
        return (lower <= index && index <= upper);
    }
}
