/*
 * Helpers for editor drawing: colour clamps, a gizmo drawn to match a collider's shape, and a tiny
 * solid-colour texture.
 */
using UnityEngine;

public static class DrawUtility
{
    /// <summary>
    /// Returns the specified color so that its components don't exceed a specified value
    /// </summary>
    public static Color Min(this Color color, float val)
    {
        // Only RGB is clamped and alpha is kept: (1.2, 0.5, 0.3, 0.8).Min(1) gives (1, 0.5, 0.3,
        // 0.8).
        return new Color(Mathf.Min(color.r, val), Mathf.Min(color.g, val), Mathf.Min(color.b, val), color.a);
    }

    /// <summary>
    /// Returns the specified color so that its components aren't less than a value
    /// </summary>
    public static Color Max(this Color color, float val)
    {
        return new Color(Mathf.Max(color.r, val), Mathf.Max(color.g, val), Mathf.Max(color.b, val), color.a);
    }

    /// <summary>
    /// Draws the overlay for a Collider
    /// </summary>
    public static void DrawCollider(Transform transform, Collider collider, Color color, bool wire)
    {
        // The caller's gizmo matrix is saved here and restored at the end, so drawing in local
        // space does not carry into later gizmo calls.
        Matrix4x4 gizmoMatrix = Gizmos.matrix;

        Gizmos.color = color;
        var boxCollider = collider as BoxCollider;
        var sphereCollider = collider as SphereCollider;
        var meshCollider =collider as MeshCollider;

        if (boxCollider != null)
        {
            // Shapes are drawn with the given transform's matrix because collider center, size and
            // radius are local values. The shape lines up only when transform is the collider's
            // own.
            Gizmos.matrix = transform.localToWorldMatrix;
            if (wire)
            {
                Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
            }
            else
            {
                Gizmos.DrawCube(boxCollider.center, boxCollider.size);
            }
        }
        else if (sphereCollider != null)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            if (wire)
            {
                Gizmos.DrawWireSphere(sphereCollider.center, sphereCollider.radius);
            }
            else
            {
                Gizmos.DrawSphere(sphereCollider.center, sphereCollider.radius);
            }
        }
        else if (meshCollider != null)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            if (wire)
            {
                Gizmos.DrawWireMesh(meshCollider.sharedMesh);
            }
            else
            {
                Gizmos.DrawMesh(meshCollider.sharedMesh);
            }
        }
        else
        {
            // Fall back on using the bounding box Giz.
            Bounds bounds = collider.bounds;
            // Other collider types are shown as their world-space bounds, so the matrix resets to
            // identity and the colour becomes magenta, ignoring color and wire.
            Gizmos.color = Color.magenta;
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }

        Gizmos.matrix = gizmoMatrix;
    }

    /// <summary>
    /// Creates a solid color texture
    /// </summary>
    public static Texture2D CreateSolidTexture(Color color)
    {
        // The four pixels fill the 2x2 texture, and Apply uploads them. The caller owns the
        // returned texture.
        Texture2D tex = new Texture2D(2, 2);
        tex.name = "GeneratedSolidTexture";

        Color[] pixels = new Color[]{
            color,
            color,
            color,
            color
        };

        tex.SetPixels(pixels);
        tex.Apply();

        return tex;
    }
}
