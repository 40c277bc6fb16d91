/*
 * Adds an extension that appends every item of a sequence to a queue in enumeration order, for
 * reference types only.
 */
using System.Collections.Generic;

namespace Onyx
{
    public static class QueueExtender
    {
        public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> range) where T : class
        {
            foreach (T item in range)
            {
                queue.Enqueue(item);
            }
        }
    }
}
