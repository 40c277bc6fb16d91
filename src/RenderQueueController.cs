/*
 * Once at Start, sets every material on this object's renderer to the chosen render queue plus
 * Offset, e.g. Geometry (2000) plus 5 gives 2005.
 */
using UnityEngine;
using Onyx;

    public class RenderQueueController : MonoBehaviour
    {
        public UnityEngine.Rendering.RenderQueue RenderQueue = UnityEngine.Rendering.RenderQueue.Geometry;

        public int Offset;

        private Renderer m_renderer;

        // Use this for initialization
        private void Start()
        {
            m_renderer = GetComponent<Renderer>();
            UpdateMaterials();
        }

        private void UpdateMaterials()
        {
            if (m_renderer == null)
            {
                return;
            }
            
            // Renderer.materials hands out per-object material instances, so other objects sharing
            // the material keep their queue.
            foreach (Material m in m_renderer.materials)
            {
                m.renderQueue = (int)RenderQueue + Offset;
            }
        }
    }
