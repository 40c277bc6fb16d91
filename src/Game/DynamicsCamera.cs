/*
 * Finds the camera named MainPass under the main camera once and toggles layers in its culling
 * mask. The static entry point searches and attaches the component on first use. Awake registers
 * one instance only when a Camera sits beside it and drops duplicates. Each toggle flips one bit
 * and reports whether the layer is now shown.
 */
using UnityEngine;

namespace Game
{
    //============================================================================
    public class DynamicsCamera : MonoBehaviour
    {
        const string DYNAMIC_CAMERA_OBJECT_NAME = "MainPass";

        static DynamicsCamera s_instance;

        Camera m_dynamicsCamera;

        //------------------------------------------------------------------------
        void Awake()
        {
            // A second copy on another object is handed off for destruction so only one instance
            // stays registered.
            if ((s_instance != null) && (s_instance != this))
            {
                ResourceManager.DestroyComponent(this);
                return;
            }
            m_dynamicsCamera = GetComponent<Camera>();
            if (m_dynamicsCamera != null)
            {
                s_instance = this;
            }
        }

        //------------------------------------------------------------------------
        public static bool ToggleVisibleCameraLayer(int layerMaskBitShift)
        {
            // Unity's bool check also treats a destroyed instance as missing, which triggers a
            // fresh search.
            if (!s_instance)
            {
                FindDynamicsCamera();
            }
            return (s_instance != null) && s_instance.ToggleVisibleLayer(layerMaskBitShift);
        }

        //------------------------------------------------------------------------
        public static void FindDynamicsCamera()
        {
            if (s_instance != null)
            {
                return;
            }
            var mainCamera = Onyx.OnyxMainCamera.MainCamera;
            var allValidCameras = mainCamera.GetComponentsInChildren<Camera>(true);
            for (int i = 0; i < allValidCameras.Length; ++i)
            {
                // Only the first camera with this exact name gets the component, inactive ones
                // included.
                if (allValidCameras[i].name == DYNAMIC_CAMERA_OBJECT_NAME)
                {
                    s_instance = allValidCameras[i].gameObject.AddComponent<DynamicsCamera>();
                    break;
                }
            }
        }

        //------------------------------------------------------------------------
        bool ToggleVisibleLayer(int layerMaskBitShift)
        {
            var mask = m_dynamicsCamera.cullingMask;
            // Example: shift 3 gives 8, and a mask of 15 becomes 7, so the layer is hidden and
            // false is returned.
            var layer = 1 << layerMaskBitShift;
            mask ^= layer;
            m_dynamicsCamera.cullingMask = mask;
            return (mask & layer) != 0;
        }
    }
}
