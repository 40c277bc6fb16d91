/*
 * Copies a sorting layer ID and sorting order onto this object's Renderer once at Start; nothing
 * is applied if the object has no Renderer.
 */
using UnityEngine;
using Onyx;

    public class RenderSortController : MonoBehaviour
    {
        public int SortingLayerID;

        /// <summary>
        /// Range keeps the Inspector value within 16-bit bounds.
        /// </summary>
        [Range(short.MinValue, short.MaxValue)]
        public int SortingOrder;

        private Renderer m_renderer;

        private void UpdateParameters()
        {
            if (m_renderer == null)
            {
                return;
            }

            m_renderer.sortingLayerID = SortingLayerID;
            m_renderer.sortingOrder = SortingOrder;
        }

        // Use this for initialization
        private void Start()
        {
            m_renderer = GetComponent<Renderer>();
            UpdateParameters();
        }

        
    }
