/*
 * Draws a fan of 32 immediate-mode GL lines from Origin after rendering, in Origin's local XY
 * plane, using LineMaterial's first pass and LineColor. When Origin is unset, nothing is drawn.
 */
using UnityEngine;

namespace Game
{
    [ExecuteInEditMode]
    public class WorldMapCompassLines : MonoBehaviour
    {
        public Material LineMaterial;
        public Color LineColor;
        public Transform Origin;

        void Awake()
        {
        }

        void OnDestroy()
        {
            Camera.onPostRender -= OnOtherPostRender;
        }

        void OnOtherPostRender(Camera cam)
        {
            // Forwards Camera.onPostRender callbacks, which carry the rendering camera, to the
            // same drawing routine.
            OnPostRender();
        }

        void OnPostRender()
        {
            if (!Origin)
            {
                return;
            }

            // The pass must be set before GL.Begin so the lines use this material's shader.
            LineMaterial.SetPass(0);
            GL.PushMatrix();
            GL.MultMatrix(Origin.transform.localToWorldMatrix);
            GL.Begin(GL.LINES);
            GL.Color(LineColor);

            const int NumSegments = 32;
            for (int i = 0; i < NumSegments; ++i)
            {
                // Segments are spaced 2π/32 apart; for example, i = 8 gives π/2, so that line runs
                // from the origin to (0, 99999, 0).
                float angle = Mathf.PI * 2 * i / NumSegments;
                GL.Vertex3(0, 0, 0);
                GL.Vertex3(99999 * Mathf.Cos(angle), 99999 * Mathf.Sin(angle), 0);
            }

            GL.End();
            GL.PopMatrix();
        }
    }
}
