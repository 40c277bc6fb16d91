/*
 * Extension methods that add or remove many items on a HashSet in one call. An IList argument is
 * walked by index and any other sequence by foreach; the set itself drops duplicates and ignores
 * removals of absent items.
 */
using System.Collections.Generic;

public static class HashSetExtender
{
	public static void AddRange<T>(this HashSet<T> set, IList<T> other)
	{
		// Walks from the last index down to 0, so an empty list starts at -1 and adds nothing.
		int i = other.Count - 1;
		for (; i >= 0; i--)
		{
			set.Add(other[i]);
		}
	}
	
	public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> other)
	{
		foreach (T other_observer in other)
		{
			set.Add(other_observer);
		}
	}
	
	public static void RemoveRange<T>(this HashSet<T> set, IList<T> other)
	{
		for (int i = 0; i < other.Count; i++)
		{
			set.Remove(other[i]);
		}
	}
	
	public static void RemoveRange<T>(this HashSet<T> set, IEnumerable<T> other)
	{
		foreach (T other_observer in other)
		{
			set.Remove(other_observer);
		}
	}
}
