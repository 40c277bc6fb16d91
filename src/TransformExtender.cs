/*
 * Transform hierarchy tests: whether a given transform is one of this one's ancestors.
 */
using UnityEngine;

public static class TransformExtender
{
    public static bool HasParent(this Transform transform, Transform parent)
    {
        return transform != null && transform.parent != null && transform.parent.IsChildOf(parent);
    }
}
