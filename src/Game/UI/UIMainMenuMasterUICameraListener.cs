/*
 * Watches the UI camera's pixel rectangle and, whenever it differs from the last one seen, has the
 * sibling UIContainerLayout reposition once in LateUpdate on each of the next NUM_FRAMES frames.
 * Update only arms the countdown, and LateUpdate spends it after the frame's Update work has run.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIMainMenuMasterUICameraListener : MonoBehaviour
    {
        private Rect m_lastRect;
        private Camera m_camera;
        private UIContainerLayout m_container;

        private int m_frameCount;
        const int NUM_FRAMES = 2;

        void Awake()
        {
           m_camera = UICamera.currentCamera;
           m_container = GetComponent<UIContainerLayout>();
        }

        void Update()
        {
            if (m_camera == null)
            {
                // The lookup is retried every frame because the camera may not exist yet when
                // Awake runs.
                m_camera = UICamera.currentCamera;
            }
            if (m_camera != null)
            {
                Rect pixelRect = m_camera.pixelRect;
                if (pixelRect != m_lastRect)
                {
                    m_lastRect = pixelRect;
                    // resized so reposition container layout
                    m_frameCount = NUM_FRAMES;
                }
            }
        }

        void LateUpdate()
        {
            if (m_frameCount > 0)
            {
                m_frameCount--;
                m_container.Reposition();
            }
        }
    }
}
