/*
 * Turns the pointer position on the area map into a point on the level's background quad and
 * focuses the game camera there. Left click, right click and drag all refocus this way, and a
 * double-click hides the map window.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIAreaMap : MonoBehaviour
	{
		public void FocusCameraOnPointer()
		{
			// With no NGUI camera the pointer cannot be mapped, so the click is ignored.
			if(InGameUIManager.NGUICamera == null)
			{
				return;
			}

			Vector3 worldPos = InGameUIManager.NGUICamera.ScreenToWorldPoint(GameInput.MousePosition);

			Vector3 localPos = transform.worldToLocalMatrix.MultiplyPoint3x4(worldPos);
			CameraControl cameraControl = CameraControl.Instance;
			LevelInfo level = LevelInfo.Instance;

			Vector3 origin = level.m_backgroundQuadOrigin;
			Vector3 axisX = level.m_backgroundQuadAxisX * level.m_backgroundQuadWidth;
			Vector3 axisY = level.m_backgroundQuadAxisY * level.m_backgroundQuadHeight;

			// Each local coordinate is divided by the map's fill percentage and shifted by 0.5,
			// giving a fraction measured from the quad origin. For example, localPos.x 0.2 with
			// fill 0.8 gives 0.25 + 0.5 = 0.75, which is three quarters of the way along axisX.
			Vector3 cameraFocus = (origin + axisX * (localPos.x / UIAreaMapManager.Instance.AreaMapWidthFillPercentage + 0.5f) + axisY * (localPos.y / UIAreaMapManager.Instance.AreaMapHeightFillPercentage + 0.5f));

			cameraControl.FocusOnPoint(cameraFocus, 0f);
			cameraControl.UpdateCamera();
		}

		private void OnClick()
		{
			FocusCameraOnPointer();
		}

		private void OnDoubleClick()
		{
			UIAreaMapManager.Instance.HideWindow(false);
		}

		private void OnRightClick()
		{
			FocusCameraOnPointer();
		}

		private void OnDrag(object go)
		{
		}

		private void OnDrag(GameObject go, Vector2 delta)
		{
			OnClick();
		}

		private void Start()
		{
			// The onDrag delegate binds to the (GameObject, Vector2) overload, so every drag step
			// refocuses the camera on the current pointer.
			UIEventListener.Get(gameObject).onDrag += OnDrag;
		}
	}
}
