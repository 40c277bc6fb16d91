/*
 * Extension that treats a null collection and a collection whose Count is zero alike as empty.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Game
{
    public static class ICollectionUtils
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null ||
                !(collection.Count > 0);
        }
    }
}
