// Stands in for the engine's textures and meshes: sizes, settings, pixels and vertex data are kept in memory; nothing is
// uploaded to a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4, BGRA32 = 14, DXT1 = 10 }
    public enum RenderTextureFormat { ARGB32 = 0, Shadowmap = 3, ARGBHalf = 2, RFloat = 14, RGFloat = 12, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width; this.height = height; this.format = format;
            mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
            m_pixels = new Color[width * height];
        }
        static Texture2D s_black;
        public static Texture2D blackTexture => s_black ?? (s_black = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityBlack" });
        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return default;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, width - 1) : ((x % width) + width) % width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, height - 1) : ((y % height) + height) % height;
            return m_pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color; }
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(m_pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }
        public Color32[] GetPixels32() => Array.ConvertAll(m_pixels, c => (Color32)c);
        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length));
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, m_pixels, (y + j) * width + x, blockWidth);
        }
        public bool Resize(int width, int height)
        {
            this.width = width; this.height = height; m_pixels = new Color[width * height];
            return true;
        }
        public void Apply() { }
        /// <summary>
        /// Compress leaves the format and pixels as they are, whereas the engine's Compress
        /// converts the texture to a compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }
        // Takes the size from a PNG or JPEG header; the image is not decoded (no renderer reads it).
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            // markNonReadable is ignored, and after the resize every pixel is left at its default
            // colour, whereas the engine fills the texture with the decoded image.
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                return Resize(BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return Resize(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            return false;
        }
        static int BigEndian(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[at + i]; return v; }
    }

    public class Texture3D : Texture
    {
        Color[] m_pixels;
        public int depth { get; }
        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.depth = depth; m_pixels = new Color[width * height * depth]; }
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length));
        public void Apply() { }
    }

    public class Texture2DArray : Texture
    {
        /// <summary>
        /// Nothing here allocates the slices, so GetPixels and SetPixels throw
        /// NullReferenceException; the engine's constructors size every slice.
        /// </summary>
        Color[][] m_slices;
        public Color[] GetPixels(int arrayElement) => (Color[])m_slices[arrayElement].Clone();
        public void SetPixels(Color[] colors, int arrayElement) => Array.Copy(colors, m_slices[arrayElement], Math.Min(colors.Length, m_slices[arrayElement].Length));
        public void Apply() { }
    }

    public class Cubemap : Texture { }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        bool m_created;
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public RenderBuffer colorBuffer => default;
        public RenderBuffer depthBuffer => default;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public bool Create() => m_created = true;
        public bool IsCreated() => m_created;
        public void Release() => m_created = false;
        /// <summary>
        /// Each call builds a new texture, while the engine hands back a pooled one where it can;
        /// ReleaseTemporary here only clears the created flag.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.ARGB32) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) => temp?.Release();
    }

    public class Sprite : Object { }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        int[][] m_submeshes = { new int[0] };
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
        public int vertexCount => m_vertices.Length;
        /// <summary>
        /// normals, colors, boneWeights, bindposes and uv hand back the stored array itself, so
        /// writes into a returned array change the mesh; the engine's properties return copies.
        /// </summary>
        public Vector3[] normals { get; set; } = new Vector3[0];
        Dictionary<int, Vector2[]> m_uvs = new Dictionary<int, Vector2[]>();
        public Vector2[] uv { get => m_uvs.TryGetValue(0, out Vector2[] v) ? v : new Vector2[0]; set => m_uvs[0] = value; }
        public void SetUVs(int channel, List<Vector2> uvs) => m_uvs[channel] = uvs.ToArray();
        public Color[] colors { get; set; } = new Color[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
        public int subMeshCount
        {
            get => m_submeshes.Length;
            set { int old = m_submeshes.Length; Array.Resize(ref m_submeshes, value); for (int i = old; i < value; i++) m_submeshes[i] = new int[0]; }
        }
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (int[] s in m_submeshes) all.AddRange(s); return all.ToArray(); }
            // Indices are not checked against the vertex count here, whereas the engine rejects
            // triangles that point past the last vertex.
            set { m_submeshes = new[] { (int[])value.Clone() }; RecalculateBounds(); }
        }
        public void SetTriangles(int[] triangles, int submesh) { if (submesh >= m_submeshes.Length) subMeshCount = submesh + 1; m_submeshes[submesh] = (int[])triangles.Clone(); }
        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance", m_vertices = m_vertices, m_submeshes = Array.ConvertAll(m_submeshes, s => (int[])s.Clone()), normals = normals,
                m_uvs = new Dictionary<int, Vector2[]>(m_uvs), colors = colors, boneWeights = boneWeights, bindposes = bindposes, bounds = bounds
            };
        }
        public void SetVertices(List<Vector3> inVertices) => m_vertices = inVertices.ToArray();
        public void Clear() { m_vertices = new Vector3[0]; m_submeshes = new[] { new int[0] }; normals = new Vector3[0]; m_uvs.Clear(); colors = new Color[0]; bounds = default; }
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices) b.Encapsulate(v);
            bounds = b;
        }
        // Area-weighted face normals summed at each vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(m_vertices[t[i + 1]] - m_vertices[t[i]], m_vertices[t[i + 2]] - m_vertices[t[i]]);
                n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        // The first read gives this filter its own copy of the shared mesh, as the engine does.
        bool m_instanced;
        public Mesh mesh
        {
            get
            {
                if (!m_instanced && sharedMesh != null) { sharedMesh = sharedMesh.Copy(); m_instanced = true; }
                else if (sharedMesh == null) { sharedMesh = new Mesh(); m_instanced = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; m_instanced = true; }
        }
    }
}
