// Stands in for the engine's UnityEngine.Rendering namespace: its enums, light-probe data and command buffers, which
// record nothing because nothing draws.
namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 4 }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum CullMode { Off, Front, Back }
    public enum BuiltinRenderTextureType { CurrentActive = 1, CameraTarget = 2 }
    public enum CameraEvent { BeforeForwardOpaque = 2, BeforeForwardAlpha = 8 }
    public enum LightEvent { BeforeShadowMap, AfterShadowMap }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, Transparent = 3000, Overlay = 4000 }

    // Third-order spherical harmonics: 9 coefficients for each of red, green and blue.
    public struct SphericalHarmonicsL2
    {
        /// <summary>
        /// Copies of this struct share this array, so a coefficient set on a copy also changes the
        /// original; the engine's struct holds its coefficients by value.
        /// </summary>
        float[] m_c;
        public float this[int rgb, int coefficient]
        {
            get => m_c == null ? 0f : m_c[rgb * 9 + coefficient];
            set { if (m_c == null) m_c = new float[27]; m_c[rgb * 9 + coefficient] = value; }
        }
        public static SphericalHarmonicsL2 operator *(SphericalHarmonicsL2 lhs, float rhs)
        {
            var r = new SphericalHarmonicsL2();
            if (lhs.m_c != null) { r.m_c = new float[27]; for (int i = 0; i < 27; i++) r.m_c[i] = lhs.m_c[i] * rhs; }
            return r;
        }
    }

    public struct RenderTargetIdentifier
    {
        /// <summary>
        /// Every conversion gives the same default identifier, so no target can be told apart from
        /// another here, unlike the engine.
        /// </summary>
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => default;
        public static implicit operator RenderTargetIdentifier(int nameID) => default;
        public static implicit operator RenderTargetIdentifier(Texture tex) => default;
    }

    public class CommandBuffer
    {
        public string name { get; set; }
        public void Clear() { }
        public void Release() { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format, RenderTextureReadWrite readWrite) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void SetRenderTarget(RenderTargetIdentifier rt, int mipLevel, CubemapFace cubemapFace) { }
    }
}
