/*
 * Builds a flat Unity mesh from a polygon outline. The points are unrotated into a frame where the
 * polygon lies in X and Z, and Triangulator triangulates their 2D projection. Normals2D can then
 * replace the normals with per-vertex outline directions, which Expand uses to move every vertex
 * by a fixed distance.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class InteriorTriangulation
{
    public static Mesh Triangulate(IList<Vector3> verts, Quaternion rotation)
    {
        Mesh result = new Mesh();
        // Select is deferred, so the inverse rotation runs once for the 2D points and again when
        // the vertices are copied into the mesh.
        IEnumerable<Vector3> verticesIn = verts.Select<Vector3, Vector3>(delegate(Vector3 v3)
        {
            return Quaternion.Inverse(rotation) * v3;
        });
        var triangulator = new Triangulator(verticesIn.Select<Vector3, Vector2>(delegate(Vector3 v3)
        {
            return new Vector2(v3.x, v3.z);
        }).ToArray<Vector2>());
        result.vertices = verticesIn.ToArray<Vector3>();
        result.triangles = triangulator.Triangulate();
        result.RecalculateNormals();
        return result;
    }

    public static void Normals2D(Mesh mesh)
    {
        Vector3[] normals = mesh.normals;
        Vector3[] vertices = mesh.vertices;
        // Starts with the last vertex as the previous one, so vertex 0 wraps around the closed
        // outline.
        Vector3 vector = vertices[vertices.Length - 1];
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 a = vertices[i];
            Vector3 a2 = vertices[(i + 1) % vertices.Length];
            Vector3 a3 = a2 - a;
            Vector3 b = vector - a;
            a3.Normalize();
            b.Normalize();
            Vector3 a4 = a3 + b;
            a4.Normalize();
            // The Y of the cross product picks the side. For example, at (0,0,0) with previous
            // (0,0,1) and next (1,0,0), the cross is (0,1,0), so the bisector (0.707,0,0.707)
            // keeps its sign.
            a4 *= Mathf.Sign(Vector3.Cross(b, a3).y);
            normals[i] = a4;
            vector = a;
        }
        mesh.normals = normals;
    }

    public static Mesh Expand(Mesh source, float amount)
    {
        Mesh mesh = new Mesh();
        Vector3[] array = source.vertices.ToArray<Vector3>();
        Vector3[] normals = source.normals;
        for (int i = 0; i < array.Length; i++)
        {
            // Offsets each vertex by amount units along its normal; the triangles and normals are
            // reused unchanged.
            array[i] += normals[i] * amount;
        }
        mesh.vertices = array;
        mesh.triangles = source.triangles;
        mesh.normals = normals;
        return mesh;
    }
}
