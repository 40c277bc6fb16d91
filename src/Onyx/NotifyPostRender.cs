/*
 * Raises an OnyxEvent each time the attached camera finishes rendering.
 */
using UnityEngine;

namespace Onyx
{
    public class NotifyPostRender : MonoBehaviour
    {
        public OnyxEvent OnPostRenderCamera = new OnyxEvent();

        void OnPostRender()
        {
            OnPostRenderCamera.Trigger();
        }
    }
}
