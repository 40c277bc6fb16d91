/*
 * Keeps the camera's orthographic size in step with the zoom level, which stays within the
 * allowed zoom range unless the range is ignored (debug and cutscenes). A static window size
 * keeps the same world size whatever the screen size.
 */
using UnityEngine;

namespace Game
{
	public class SyncCameraOrthoSettings : MonoBehaviour
	{
		public static bool s_IgnoreCameraZoomRange;
		public static bool s_IgnoreMaxZoomOut;
		public static bool m_staticWindowSize;

		public float MinZoom = 0.5f;
		public float MaxZoom = 2f;
		/// <summary>Orthographic size at zoom 1 for a 1080-pixel-high screen.</summary>
		public float BaseOrthographicSize = 10f;

		float m_zoom = 1f;

		public float GetZoomLevel() { return m_zoom; }

		public void SetZoomLevel(float zoom, bool clamp)
		{
			if (clamp && !s_IgnoreCameraZoomRange) zoom = Mathf.Clamp(zoom, MinZoom, s_IgnoreMaxZoomOut ? float.MaxValue : MaxZoom);
			m_zoom = Mathf.Max(0.01f, zoom);
			Sync();
		}

		void LateUpdate() { Sync(); }

		void Sync()
		{
			Camera camera = GetComponent<Camera>();
			if (camera == null) return;
			float screenScale = m_staticWindowSize ? 1f : Screen.height / 1080f;
			camera.orthographicSize = BaseOrthographicSize * m_zoom * screenScale;
		}
	}
}
