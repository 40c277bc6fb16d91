// Stands in for the engine's Camera: it keeps its settings and projects with its transform (perspective or orthographic).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }

    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        /// <summary>
        /// Never invoked here, since no camera renders, unlike Unity, which calls it after each
        /// camera has rendered.
        /// </summary>
        public static CameraCallback onPostRender;
        // Set only while a camera renders; nothing renders here.
        public static Camera current => null;
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public TransparencySortMode transparencySortMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        Rect rect = new Rect(0f, 0f, 1f, 1f);

        // The pixel area: the normalized rect over the target texture, or else over the screen.
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
            set
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        float? m_aspect;
        public float aspect { get => m_aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_aspect = value; }

        // World to camera space as the engine has it: camera looks down -Z, unscaled.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }
        Matrix4x4? m_projection;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_projection.HasValue) return m_projection.Value;
                float n = nearClipPlane, f = farClipPlane;
                Matrix4x4 p = Matrix4x4.zero;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    p.m00 = 1f / w; p.m11 = 1f / h; p.m22 = -2f / (f - n); p.m23 = -(f + n) / (f - n); p.m33 = 1f;
                }
                else
                {
                    float t = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    p.m00 = t / aspect; p.m11 = t; p.m22 = -(f + n) / (f - n); p.m23 = -2f * f * n / (f - n); p.m32 = -1f;
                }
                return p;
            }
            set => m_projection = value;
        }

        // Half extents of the view at a distance in front of the camera.
        Vector2 HalfSize(float distance)
        {
            float h = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(local.z);
            if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
        }
        /// <summary>
        /// Private here, although Unity makes ViewportToWorldPoint public; it is reached only
        /// through ScreenToWorldPoint and the ray methods.
        /// </summary>
        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfSize(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewport(position));
        Vector3 ScreenToViewport(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z);
        }
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, (far - near).normalized);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewport(position));

        // Nothing is drawn: the settings are kept for whoever reads them.
        readonly List<CommandBuffer> commandBuffers = new List<CommandBuffer>();
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
        public void SetTargetBuffers(RenderBuffer[] colorBuffer, RenderBuffer depthBuffer) { }
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) => commandBuffers.Add(buffer);
        public void Render() { }
    }
}
