/*
 * Base for per-camera zoom settings: subclasses supply the zoom level, its easing strength and any
 * position offset, while the base gathers the child cameras that follow these settings.
 * RefreshCameras rebuilds m_syncCameras from the hierarchy and must be called before subclasses
 * rely on that list, since it starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// Contains the settings for a tactical camera.
	/// </summary>
	public abstract class SyncCameraSettings : MonoBehaviour
	{
		/// <summary>
		/// Zooms this camera so that the entire level is visible.
		/// </summary>
		public virtual void FocusOnEntireLevel()
		{
		}

		/// <summary>
		/// This is used for per-camera directional zooming on the spot.
		/// </summary>
		/// <param name="zoomLevelDelta">The amount you want to change the zoom by through this call.</param>
		public abstract void SetZoomLevelDelta( float zoomLevelDelta );

		/// <summary>
		/// Returns the zoom level of this camera.
		/// </summary>
		/// <returns>The zoom level of this camera's settings.</returns>
		public abstract float GetZoomLevel();

		/// <summary>
		/// Sets the zoom level for our camera.
		/// </summary>
		/// <param name="zoomLevel">The desired zoom level for our camera.</param>
		public abstract void SetZoomLevel( float zoomLevel, bool force );

		public abstract float GetZoomLerpStrength();

		public abstract void SetZoomLerpStrength( float zoom );

		/// <summary>
		/// Gets a positional offset of the target position for the camera. This is only meaningful in perspective mode.
		/// </summary>
		/// <returns>The positional offset to use for our tactical camera.</returns>
		public virtual Vector3 GetPositionOffset()
		{
			// Modes without a perspective offset keep the camera at its target position.
			return Vector3.zero;
		}

		/// <summary>
		/// Updates the child cameras for this tactical camera settings.
		/// </summary>
		public void RefreshCameras()
		{
			// Passing true includes cameras on inactive children, so cameras that are switched off
			// at refresh time are still synced.
			Camera[] childCameras = gameObject.GetComponentsInChildren<Camera>( true );

			// Clearing first makes repeated refreshes rebuild the list rather than add duplicates.
			m_syncCameras.Clear();
			foreach ( Camera camera in childCameras )
			{
				// Exclude the shadow buffer and UI cameras
				if ( camera.name != "DynamicShadowBuffer" && camera.name != "UICamera" )		//The UI camera shouldn't be sync-ed
					m_syncCameras.Add( camera );
			}
		}

		/// <summary>
		/// The cameras associated with this camera setting.
		/// </summary>
		protected List<Camera> m_syncCameras = new List<Camera>();
	}
}
