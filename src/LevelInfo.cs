/*
 * Facts about the loaded level that rendering, audio and weather read: the background quad the
 * level's painted background lies on (origin, axes and size), the tile size of its textures, the
 * height range of the scene, whether it is lit as an interior, and the meshes that mark where
 * ambient audio and weather effects play.
 */
using Onyx;
using UnityEngine;

public class LevelInfo : SingletonBehavior<LevelInfo>
{
    public enum Lighting
    {
        Exterior,
        Interior,
    }

    public Lighting m_lighting = Lighting.Exterior;
    public Vector3 m_backgroundQuadOrigin;
    public Vector3 m_backgroundQuadAxisX = Vector3.right;
    public Vector3 m_backgroundQuadAxisY = Vector3.forward;
    public float m_backgroundQuadWidth;
    public float m_backgroundQuadHeight;
    public int m_TileWidth = 1;
    public int m_TotalTexWidth = 1;
    public float m_HeightRange_Min;
    public float m_HeightRange_Max;
    public MeshFilter m_audioMesh;
    public MeshFilter m_vfxEmissionMesh;
}
