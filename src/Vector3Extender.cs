/*
 * Extension forms of point tests: whether fog of war fully reveals a point, and whether it lies on the nav mesh.
 */
using Game;
using UnityEngine;

public static class Vector3Extender
{
    public static bool IsFullyVisible(this Vector3 point) { return FogOfWar.IsFullyVisible(point); }

    public static bool IsPositionOnNavMesh(this Vector3 position, int areaMask, float distanceBuffer = 0.001f) { return NavMeshUtility.IsPositionOnNavMesh(position, areaMask, distanceBuffer); }
}
