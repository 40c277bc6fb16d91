/*
 * Extension forms of the game's GameObject helpers: a character's instance ID, stealth mode,
 * whether fog of war lets the player see it, its skeleton root; and a component's debug name.
 */
using System;
using Game;
using UnityEngine;

public static class GameObjectExtender
{
    public static Guid GetObjectID(this GameObject obj) { return InstanceID.GetObjectID(obj); }

    public static bool IsInStealthMode(this GameObject character) { return Stealth.IsInStealthMode(character); }

    public static bool IsFowVisible(this GameObject obj) { return FogOfWar.Instance == null || (obj != null && FogOfWar.Instance.PointVisible(obj.transform.position)); }

    public static Transform FindSkeletonTransform(this GameObject character) { return GameUtilities.FindSkeletonTransform(character); }

    public static string GetDebugNameAndType(this Component obj) { return GameUtilities.GetDebugNameAndType(obj); }
}
