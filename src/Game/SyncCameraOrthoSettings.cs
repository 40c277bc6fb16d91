/*
 * Zoom settings for the orthographic game cameras: the zoom level eases towards its target and
 * sets each synced camera's orthographic size. The target stays within the allowed zoom range
 * unless the range is ignored (debug and cutscenes). A static window size keeps the same world
 * size whatever the screen size.
 */
using UnityEngine;

namespace Game
{
	public class SyncCameraOrthoSettings : SyncCameraSettings
	{
		public static bool s_IgnoreCameraZoomRange;
		public static bool s_IgnoreMaxZoomOut;
		public static bool m_staticWindowSize;

		public float MinZoom = 0.5f;
		public float MaxZoom = 2f;
		/// <summary>Orthographic size at zoom 1 for a 1080-pixel-high screen.</summary>
		public float BaseOrthographicSize = 10f;
		public float LerpStrength = 5f;

		float m_currentZoomLevel = 1f;
		float m_targetZoomLevel = 1f;

		float Clamp(float zoom)
		{
			if (s_IgnoreCameraZoomRange) return Mathf.Max(0.01f, zoom);
			return Mathf.Clamp(zoom, MinZoom, s_IgnoreMaxZoomOut ? float.MaxValue : MaxZoom);
		}

		public override float GetZoomLevel() { return m_targetZoomLevel; }

		public override void SetZoomLevel(float zoomLevel, bool force)
		{
			m_targetZoomLevel = Clamp(zoomLevel);
			if (force) m_currentZoomLevel = m_targetZoomLevel;
			UpdateZoom();
		}

		public override void SetZoomLevelDelta(float zoomLevelDelta)
		{
			m_targetZoomLevel = Clamp(m_targetZoomLevel - zoomLevelDelta);
			UpdateZoom();
		}

		public override float GetZoomLerpStrength() { return LerpStrength; }
		public override void SetZoomLerpStrength(float strength) { LerpStrength = strength; }

		void Update()
		{
			if (!Mathf.Approximately(m_currentZoomLevel, m_targetZoomLevel))
				m_currentZoomLevel = Mathf.Lerp(m_currentZoomLevel, m_targetZoomLevel, Mathf.Clamp01(Time.unscaledDeltaTime * LerpStrength));
			UpdateZoom();
		}

		void UpdateZoom()
		{
			float size = BaseOrthographicSize * m_currentZoomLevel * (m_staticWindowSize ? 1f : Screen.height / 1080f);
			Camera own = GetComponent<Camera>();
			if (own != null) own.orthographicSize = size;
			foreach (Camera camera in m_syncCameras)
				if (camera != null) camera.orthographicSize = size;
		}
	}
}
