/*
 * Turns clicks, right clicks and drags on an overview map image into camera moves over the area,
 * and closes the area map window on double click.
 */
namespace Game.UI
{
    using System;
    using UnityEngine;
    using Onyx;
    using TMPro;

    public class UIWorldMapOverview : MonoBehaviour
    {
        public void FocusCameraOnPointer()
        {
            if (InGameUIManager.NGUICamera == null)
            {
                return;
            }

            // The pointer goes from screen to NGUI world space, then into this transform's local
            // space, whose x and y are scaled by the area bounds' width and height and laid on
            // world X and Z from the origin; e.g. local (0.5, 0.25) on 200 by 100 bounds gives
            // origin + (100, 0, 25).
            var clickInWorldSpace = InGameUIManager.NGUICamera.ScreenToWorldPoint(GameInput.MousePosition);
            var clickInMapSpace = transform.worldToLocalMatrix.MultiplyPoint3x4(clickInWorldSpace);

            var cameraControl = CameraControl.Instance;

            var bounds = UIWorldMapOverviewManager.Instance.GetAreaMapBounds();
            var origin = UIWorldMapOverviewManager.Instance.GetAreaMapOrigin(bounds);
            var scaledX = new Vector3(bounds.width * clickInMapSpace.x, 0.0f, 0.0f);
            var scaledZ = new Vector3(0.0f, 0.0f, bounds.height * clickInMapSpace.y);

            var newPosition = origin + scaledX + scaledZ;

            cameraControl.FocusOnPoint(newPosition, 0f);
            cameraControl.UpdateCamera();
        }

        private void OnClick()
        {
            if (WorldMapController.Instance != null)
            {
                FocusCameraOnPointer();
            }
        }

        private void OnDoubleClick()
        {
            UIAreaMapManager.Instance.HideWindow(false);
        }

        private void OnRightClick()
        {
            if (WorldMapController.Instance != null)
            {
                FocusCameraOnPointer();
            }
        }

        private void OnDrag(System.Object go)
        {
        }

        private void OnDrag(GameObject go, Vector2 delta)
        {
            OnClick();
        }

        private void Start()
        {
            // Dragging reuses the click handler, so the camera follows the pointer on every drag
            // event.
            UIEventListener.Get(gameObject).onDrag += OnDrag;
        }
    }
}
