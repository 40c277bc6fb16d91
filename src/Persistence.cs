/*
 * Marks an object whose state is saved with the game. It names the prefab the object is made
 * from (so a load can make it again), whether it was placed in the scene or belongs to the game
 * as a whole, and whether a load puts it back where it was saved. An object about to be
 * destroyed is marked so a save made meanwhile leaves it out.
 */
using System;
using UnityEngine;

public class Persistence : MonoBehaviour
{
    /// <summary>Answers true for persistence components that a save skips: gone, disabled or marked for destruction.</summary>
    public static readonly Predicate<Persistence> IsNullDisabledOrMarkedForDestroyPredicate =
        p => p == null || !p.isActiveAndEnabled || p.IsMarkedForDestroy;

    public string Prefab = string.Empty;
    public bool IsNativeSceneObject = true;
    public bool IsGlobalObject;
    public bool RestoreSavedTransform = true;

    public bool IsMarkedForDestroy { get; private set; }

    public void MarkForDestroy()
    {
        IsMarkedForDestroy = true;
    }
}
