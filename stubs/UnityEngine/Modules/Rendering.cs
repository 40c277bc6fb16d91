// Stands in for the engine's rendering module: renderers, materials, shaders, lights and the draw calls, which keep
// what is set on them and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float spotAngle { get; set; } = 30f;
        readonly List<CommandBuffer> commandBuffers = new List<CommandBuffer>();
        /// <summary>
        /// The light event is ignored and the buffer is only kept, never run.
        /// </summary>
        public void AddCommandBuffer(LightEvent evt, CommandBuffer buffer) => commandBuffers.Add(buffer);
        public void RemoveCommandBuffer(LightEvent evt, CommandBuffer buffer) => commandBuffers.Remove(buffer);
    }

    public class LightProbes : Object
    {
        public SphericalHarmonicsL2[] bakedProbes { get; set; }
    }
    public static class LightmapSettings
    {
        // A scene with no baked light probes.
        public static LightProbes lightProbes { get; set; }
    }
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }
    public static class QualitySettings
    {
        public static int maxQueuedFrames { get; set; } = 2;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length > 0) sharedMaterials[0] = value; else sharedMaterials = new[] { value }; }
        }
        // Reading the instanced materials gives this renderer its own copies, as the engine does.
        bool m_instanced;
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    m_instanced = true;
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m != null ? new Material(m) : null);
                }
                return (Material[])sharedMaterials.Clone();
            }
            set { sharedMaterials = value; m_instanced = true; }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set => sharedMaterial = value;
        }
        MaterialPropertyBlock m_block;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_block = properties?.Copy();
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(m_block);
        // The mesh bounds placed by the transform, or a point at it.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = this is SkinnedMeshRenderer s ? s.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds, world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return world;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
    }
    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, value); }
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        /// <summary>
        /// The line is resized to fit the array; Unity writes only up to the positionCount already
        /// set.
        /// </summary>
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; positions.CopyTo(m_positions, 0); }
    }
    public class TrailRenderer : Renderer { public float time { get; set; } = 5f; }
    public class ParticleSystemRenderer : Renderer
    {
        public Transform probeAnchor { get; set; }
        public float sortingFudge { get; set; }
    }
    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public float aspectRatio { get; set; } = 1f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();
        public static int PropertyToID(string name)
        {
            lock (s_ids) { if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1; return id; }
        }
        // Every shader the code asks for exists; it draws nothing.
        public static Shader Find(string name) => new Shader { name = name };
        public int maximumLOD { get; set; } = -1;
        public static void SetGlobalFloat(string name, float value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => s_globals[nameID] = value;
        public static void SetGlobalInt(string name, int value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalInt(int nameID, int value) => s_globals[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => s_globals[nameID] = value;
        public static void SetGlobalColor(string name, Color value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalColor(int nameID, Color value) => s_globals[nameID] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => s_globals[nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_globals[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => s_globals[nameID] = value;
        public static void SetGlobalVectorArray(string name, Vector4[] values) => s_globals[PropertyToID(name)] = values;
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) => s_globals[nameID] = values;
    }

    // Named shader values, kept by property id.
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.CopyFrom(this); return b; }
        internal void CopyFrom(MaterialPropertyBlock other) => values = other != null ? new Dictionary<int, object>(other.values) : new Dictionary<int, object>();
        internal T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default;
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
    }

    public class Material : Object
    {
        readonly MaterialPropertyBlock m_props = new MaterialPropertyBlock();
        readonly HashSet<string> m_keywords = new HashSet<string>();
        readonly Dictionary<string, string> m_tags = new Dictionary<string, string>();
        int? m_renderQueue;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; m_renderQueue = source.m_renderQueue;
            m_props.CopyFrom(source.m_props); m_keywords.UnionWith(source.m_keywords);
            foreach (var t in source.m_tags) m_tags[t.Key] = t.Value;
        }
        public Shader shader { get; set; }
        /// <summary>
        /// With no value set this reads Geometry; Unity gives the queue of the material's shader.
        /// </summary>
        public int renderQueue { get => m_renderQueue ?? (int)RenderQueue.Geometry; set => m_renderQueue = value; }
        public string[] shaderKeywords { get { var k = new string[m_keywords.Count]; m_keywords.CopyTo(k); return k; } set { m_keywords.Clear(); m_keywords.UnionWith(value); } }
        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_keywords.Remove(keyword);
        public void SetOverrideTag(string tag, string val) => m_tags[tag] = val;
        /// <summary>
        /// Only tags set on this material are found and searchFallbacks is ignored; Unity also
        /// returns the shader's own tags.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) => m_tags.TryGetValue(tag, out string v) ? v : defaultValue;
        /// <summary>
        /// Reports success without activating any pass, as there is no device.
        /// </summary>
        public bool SetPass(int pass) => true;
        /// <summary>
        /// True only once a value has been set on this material; Unity answers whether the shader
        /// declares the property.
        /// </summary>
        public bool HasProperty(string name) => m_props.values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_props.values.ContainsKey(nameID);
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetFloat(string name, float value) => m_props.values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_props.values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_props.values.TryGetValue(nameID, out object v) ? Convert.ToSingle(v) : 0f;
        public void SetInt(string name, int value) => m_props.values[Shader.PropertyToID(name)] = (float)value;
        public void SetInt(int nameID, int value) => m_props.values[nameID] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) => m_props.values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_props.values[nameID] = value;
        public Color GetColor(string name) => m_props.Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_props.Get<Color>(nameID);
        public void SetVector(string name, Vector4 value) => m_props.values[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => m_props.values[nameID] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => m_props.values[nameID] = value;
        public void SetVectorArray(string name, Vector4[] values) => m_props.values[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(int nameID, Vector4[] values) => m_props.values[nameID] = values;
        public void SetTexture(string name, Texture value) => m_props.values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => m_props.values[nameID] = value;
        public Texture GetTexture(string name) => m_props.Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_props.Get<Texture>(nameID);
        public void SetTextureScale(string name, Vector2 value) => m_props.values[Shader.PropertyToID(name + "_ST.scale")] = value;
    }

    public struct RenderBuffer { }
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
    }
    public class SortingLayer
    {
        // The project's sorting layer table: only the default layer.
        public static SortingLayer[] layers { get; } = { new SortingLayer { id = 0, name = "Default", value = 0 } };
        public int id { get; private set; }
        public string name { get; private set; }
        public int value { get; private set; }
    }

    // Immediate-mode drawing: there is no device, so the calls only keep the matrix stack balanced.
    public static class GL
    {
        public const int LINES = 1, QUADS = 7;
        static readonly Stack<bool> s_stack = new Stack<bool>();
        public static void PushMatrix() => s_stack.Push(true);
        public static void PopMatrix() { if (s_stack.Count > 0) s_stack.Pop(); }
        public static void LoadOrtho() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void Color(Color c) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
        // An OpenGL-like device takes the projection as it is.
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }

    public static class Graphics
    {
        /// <summary>
        /// No pixels are copied and the material is not used; only the active render texture is set
        /// to the destination.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) => RenderTexture.active = dest;
        public static void Blit(Texture source, RenderTexture dest, Material mat) => RenderTexture.active = dest;
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => RenderTexture.active = dest;
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void SetRenderTarget(RenderTexture rt, int mipLevel) => RenderTexture.active = rt;
        public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }
}
