/*
 * Turns a zoom level into a camera position offset for perspective mode. The setters clamp a
 * target level into m_zoomRange, and Update eases the current level toward that target each frame.
 * UpdateZoom turns the current level into an offset along the object's forward axis, which
 * GetPositionOffset hands out.
 */
using UnityEngine;
using Onyx;
namespace Game
{
	/// <summary>
	/// Camera settings for a tactical camera in perspective mode.
	/// </summary>
	public class SyncCameraPerspectiveSettings : SyncCameraSettings
	{
		/// <summary>
		/// One unit of zoom equals this many units of distance from the ground.
		/// </summary>
		[Tooltip("One unit of zoom equals this many units of distance from the ground.")]
		public float ZoomStrength = 15.0f;

		public float BaseHeight = 33.5f;

		/// <summary>
		/// The strength of lerping for zooming in perspective mode.
		/// </summary>
		public float LerpStrength = 5.0f;

		/// <summary>
		/// The positional zoom offset for the perspecitve camera.
		/// </summary>
		private Vector3 m_zoomOffset = new Vector3();

		/// <summary>
		/// The range of zoom for perspective mode.
		/// </summary>
		[SerializeField]
		private Range1D m_zoomRange = new Range1D( 0.75f, 1.5f );


		/// <summary>
		/// The current zoom level.
		/// </summary>
		private float m_currentZoomLevel = 1.0f;
		/// <summary>
		/// The desired zoom level.
		/// </summary>
		private float m_targetZoomLevel = 1.0f;

		void Update()
		{
			// If we are not at our destination zoom level, lerp towards it.
			if( !Mathf.Approximately( m_currentZoomLevel, m_targetZoomLevel ) )
			{
				// Each frame covers Clamp01(deltaTime × LerpStrength) of the remaining gap: at
				// 0.02 seconds and strength 5 that is a tenth, and long frames are capped at the
				// whole gap so the step never overshoots.
				m_currentZoomLevel = Mathf.Lerp( m_currentZoomLevel, m_targetZoomLevel, Mathf.Clamp01( Time.unscaledDeltaTime * LerpStrength ) );
			}

			UpdateZoom();
		}

		/// <summary>
		/// Returns the target zoom level for our camera.
		/// </summary>
		/// <returns>The target zoom level for our camera.</returns>
		public override float GetZoomLevel()
		{
			// Returns the target, not the eased current level, so callers see where the zoom is
			// heading while the camera is still moving.
			return m_targetZoomLevel;
		}

		/// <summary>
		/// Sets the target zoom level for our camera.
		/// </summary>
		/// <param name="zoomLevel">The target zoom level to set for our camera.</param>
		public override void SetZoomLevel( float zoomLevel, bool force )
		{
			m_targetZoomLevel = m_zoomRange.Clamp( zoomLevel );
			// Forcing snaps the current level too, so the offset updates immediately instead of
			// easing over later frames.
			if ( force )
			{
				m_currentZoomLevel = m_targetZoomLevel;
			}
			UpdateZoom();
		}

		public override void SetZoomLevelDelta( float zoomLevelDelta )
		{
			// The delta is subtracted, so a positive delta lowers the level and moves the camera
			// closer along its forward axis.
			m_targetZoomLevel = m_zoomRange.Clamp( m_targetZoomLevel - zoomLevelDelta );
			UpdateZoom();
		}

		/// <summary>
		/// Sets the zoom range for our camera settings and adjusts the target zoom level to fit within it.
		/// </summary>
		/// <param name="range">The zoom range to set.</param>
		public void SetZoomRange( Range1D range )
		{
			float oldNormalizedLevel = m_zoomRange.GetNormalized( m_targetZoomLevel );
			m_zoomRange = range;
			m_targetZoomLevel = m_zoomRange.Lerp( Mathf.Clamp01( oldNormalizedLevel ) );
			UpdateZoom();
		}

		public override Vector3 GetPositionOffset()
		{
			return m_zoomOffset;
		}

		/// <summary>
		/// Updates our zoom for our perspective camera.
		/// </summary>
		private void UpdateZoom()
		{
			float offsetDist = 1.0f - m_currentZoomLevel;
			// Level 1 gives −33.5 along forward; level 0.75 gives 0.25 × 15 − 33.5 = −29.75, and
			// level 1.5 gives −41, so higher levels push the camera further back.
			m_zoomOffset = transform.forward * ( offsetDist * ZoomStrength - BaseHeight );
		}

		public override float GetZoomLerpStrength()
		{
			return LerpStrength;
		}

		public override void SetZoomLerpStrength( float zoom )
		{
			LerpStrength = zoom;
		}
	}
}
