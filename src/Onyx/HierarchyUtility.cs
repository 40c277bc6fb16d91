/*
 * Helpers over the Transform hierarchy: counting active children, finding the top ancestor, and
 * resolving slash-separated paths. FindChild splits the path and hands the segments to
 * FindChildRecursive, which consumes one segment per call and either moves to a new transform or
 * tries each child in turn. Wildcard branches return the first complete match found depth-first,
 * and "**" relies on a repeat flag that lets a failed name lookup step back to the wildcard and
 * search one level deeper.
 */
using System;

using UnityEngine;

namespace Onyx
{
    /// <summary>Utility class that contains helpers for working with the unity transform hierarchy.</summary>
    public static class HierarchyUtility
    {
        /// <summary>Count the number of active children on the given transform.</summary>
        public static int CountActiveChildren(Transform target)
        {
            int count = 0;
            for (int x = 0; x < target.childCount; ++x)
            {
                // activeSelf reads the child's own flag, so a child set active under an inactive
                // parent is still counted.
                if (target.GetChild(x).gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>Find a child GameObject by path; supports advanced features.
        /// "." continues from the root of the hierarchy, ".." from the parent,
        /// "*" matches any direct child and "**" matches children at any depth.
        /// </summary>
        public static Transform FindChild(Transform root, string path)
        {
            // Splitting on '/' keeps empty segments from doubled or leading slashes; each is
            // passed to Transform.Find as an ordinary name.
            string[] paths = path.Split(new char[] {
                '/'
            });

            return FindChildRecursive(root, paths, 0, false);
        }

        static Transform FindChildRecursive(Transform currentObject, string[] path, int currentIndex, bool repeat = false)
        {
            // All segments consumed, so the object reached is the result: for "A/B" the segments
            // are A and B, and after B is found the index equals 2 and B is returned.
            if (currentIndex >= path.Length)
            {
                return currentObject;
            }

            // Reached when ".." climbs past the top of the hierarchy or the starting transform is
            // null, giving null rather than an exception.
            if (currentObject == null)
            {
                return null;
            }

            string pathSegment = path[currentIndex];
            if (pathSegment == ".")
            {
                return FindChildRecursive(GetRootParent(currentObject), path, currentIndex + 1);
            }
            else if (pathSegment == "..")
            {
                return FindChildRecursive(currentObject.parent, path, currentIndex + 1);
            }
            else if (pathSegment == "*")
            {
                // Each direct child is tried in order; a child whose remaining path fails is
                // skipped and the next one is tried.
                foreach (Transform obj in currentObject)
                {
                    var res = FindChildRecursive(obj, path, currentIndex + 1);
                    if (res != null)
                    {
                        return res;
                    }
                }
                return null;
            }
            else if (pathSegment == "**")
            {
                // Each child is entered with repeat set, so a named segment not found there steps
                // back to "**" and searches that child's own children, going deeper until a match
                // or the leaves.
                foreach (Transform obj in currentObject)
                {
                    var res = FindChildRecursive(obj, path, currentIndex + 1, true);
                    if (res != null)
                    {
                        return res;
                    }
                }
                return null;
            }
            else
            {
                var child = currentObject.Find(path[currentIndex]);
                if (child == null)
                {
                    if (repeat) {
                        // currentIndex - 1 is always the "**" segment, since repeat is only true
                        // on calls made from the "**" branch or from this line.
                        return FindChildRecursive(currentObject, path, currentIndex - 1, true);
                    }
                    return null;
                }

                return FindChildRecursive(child, path, currentIndex + 1);
            }
        }

        public static Transform GetRootParent(Transform transform)
        {
            // Follows parent links until one is null; a transform with no parent is returned as it
            // is.
            while (transform.parent != null)
            {
                transform = transform.parent;
            }
            return transform;
        }
    }
}
