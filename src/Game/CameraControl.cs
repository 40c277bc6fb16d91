/*
 * Moves the game camera: it follows the player's commands (when player control is on), pans to
 * focus on a point or object over a given time, follows a spline (cutscenes and the debug
 * spline), and shakes. The camera looks at the ground plane; points on screen are projected
 * onto it. Focusing limited to a distance only pans when the target is that far off.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
	public class CameraControl : SingletonBehavior<CameraControl>
	{
		/// <summary>A spline the debug commands build and the camera can follow.</summary>
		public static Spline DebugSplineToFollow = new Spline();
		public static bool UseZoomForDebugSplineToFollow;
		public static bool DrawDebugSplineToFollow;

		public Vector3 DefaultSpeakerCameraOffset = Vector3.zero;
		/// <summary>The near world bounds the camera stays within: origin and the two axes.</summary>
		public Vector3 CamNearWorldBoundsOrigin;
		public Vector3 CamNearWorldBoundsX;
		public Vector3 CamNearWorldBoundsY;

		bool m_playerControl = true;
		Vector3 m_focus;
		Vector3 m_panFrom, m_panTo;
		float m_panTime, m_panElapsed;
		Spline m_spline;
		float m_splineTime, m_splineElapsed;
		float m_shakeTime, m_shakeStrength;
		SyncCameraSettings m_sync;

		public SyncCameraSettings SyncSettings
		{
			get
			{
				if (m_sync == null && Camera.main != null) m_sync = Camera.main.GetComponent<SyncCameraSettings>() ?? Camera.main.gameObject.AddComponent<SyncCameraOrthoSettings>();
				return m_sync;
			}
		}

		bool m_playerScroll = true;

		public void EnablePlayerControl(bool enable) { m_playerControl = enable; }
		public void EnablePlayerScroll(bool enable) { m_playerScroll = enable; }

		/// <summary>Gives the player back full control of the camera, whatever turned it off.</summary>
		public void ForceFullEnablePlayerControl()
		{
			m_playerControl = true;
			m_playerScroll = true;
			m_spline = null;
		}

		public void FocusOnPoint(Vector3 point) { FocusOnPoint(point, 0f); }

		public void FocusOnPoint(Vector3 point, float time) { FocusOnPoint(point, time, -1f); }

		/// <summary>Pans so the point is in the middle of the screen; a zoom of 0 or more also sets the zoom.</summary>
		public void FocusOnPoint(Vector3 point, float time, float zoom)
		{
			m_spline = null;
			m_panFrom = m_focus;
			m_panTo = point;
			m_panTime = Mathf.Max(0f, time);
			m_panElapsed = 0f;
			if (zoom >= 0f && SyncSettings != null) SyncSettings.SetZoomLevel(zoom, false);
			if (m_panTime == 0f) SetFocus(point);
		}

		public void FocusOnObject(GameObject target) { FocusOnObject(target, 0f); }

		public void FocusOnObject(GameObject target, float time)
		{
			if (target != null) FocusOnPoint(target.transform.position, time);
		}

		public void FocusOnObject(GameObject target, float time, Vector3 offset)
		{
			if (target != null) FocusOnPoint(target.transform.position + offset, time);
		}

		public void FocusOnObjectLimited(GameObject target, float time, Vector3 offset, float maxDistance)
		{
			if (target == null) return;
			Vector3 point = target.transform.position + offset;
			if ((point - m_focus).magnitude > maxDistance) FocusOnPoint(point, time);
		}

		public void FocusOnPlayer(float time)
		{
			if (GameState.PlayerCharacter != null) FocusOnObject(GameState.PlayerCharacter.gameObject, time);
		}

		public void FollowSpline(Spline spline, float time, float zoom)
		{
			m_spline = spline;
			m_splineTime = Mathf.Max(0.01f, time);
			m_splineElapsed = 0f;
			if (SyncSettings != null) SyncSettings.SetZoomLevel(zoom, false);
		}

		public void StopFollowSpline() { m_spline = null; }

		public void ScreenShake(float duration, float strength)
		{
			m_shakeTime = duration;
			m_shakeStrength = strength;
		}

		/// <summary>Seconds of shaking for each shake size.</summary>
		public float GetShakeDuration(ScreenShakeType type) { return 0.1f * (int)type; }

		/// <summary>Shake strength, in world units, for each shake size.</summary>
		public float GetShakeStrength(ScreenShakeType type) { return 0.05f * (int)type; }

		/// <summary>Where a point on the screen falls on the ground plane (height 0).</summary>
		public Vector3 ProjectScreenCoordsToGroundPlane(Camera camera, Vector3 screenPoint)
		{
			return GameUtilities.GetPlaneRayIntersectionPosition(new Plane(Vector3.up, 0f), camera.ScreenPointToRay(screenPoint));
		}

		public Vector3 ProjectScreenCenterToGroundPlane(Camera camera)
		{
			return ProjectScreenCoordsToGroundPlane(camera, new Vector3(camera.pixelWidth * 0.5f, camera.pixelHeight * 0.5f, 0f));
		}

		/// <summary>Brings the focus back inside the world bounds.</summary>
		public void ResetAtEdges()
		{
			Vector3 local = m_focus - CamNearWorldBoundsOrigin;
			float x = CamNearWorldBoundsX.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(local, CamNearWorldBoundsX) / CamNearWorldBoundsX.sqrMagnitude) : 0f;
			float y = CamNearWorldBoundsY.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(local, CamNearWorldBoundsY) / CamNearWorldBoundsY.sqrMagnitude) : 0f;
			if (CamNearWorldBoundsX.sqrMagnitude > 0f || CamNearWorldBoundsY.sqrMagnitude > 0f)
				SetFocus(CamNearWorldBoundsOrigin + CamNearWorldBoundsX * x + CamNearWorldBoundsY * y);
		}

		public string GetDebugString()
		{
			return "Focus: " + m_focus + "\nPlayer control: " + m_playerControl + ", scroll: " + m_playerScroll + "\nFollowing spline: " + (m_spline != null) + "\nShake: " + m_shakeTime.ToString("0.00");
		}

		void SetFocus(Vector3 point)
		{
			m_focus = point;
			Camera camera = Camera.main;
			if (camera == null) return;
			Vector3 groundUnderCamera = ProjectScreenCoordsToGroundPlane(camera, new Vector3(camera.pixelWidth * 0.5f, camera.pixelHeight * 0.5f, 0f));
			camera.transform.position += point - groundUnderCamera;
		}

		/// <summary>Moves the camera one step: the pan, the spline and the shake.</summary>
		public void UpdateCamera()
		{
			float dt = Time.unscaledDeltaTime;
			if (m_spline != null && m_spline.points.Count > 0)
			{
				m_splineElapsed += dt;
				float t = Mathf.Clamp01(m_splineElapsed / m_splineTime);
				SetFocus(m_spline.Evaluate(t));
				if (UseZoomForDebugSplineToFollow && SyncSettings != null) SyncSettings.SetZoomLevel(m_spline.EvaluateZoom(t), false);
				if (t >= 1f) m_spline = null;
			}
			else if (m_panElapsed < m_panTime)
			{
				m_panElapsed += dt;
				SetFocus(Vector3.Lerp(m_panFrom, m_panTo, Mathf.Clamp01(m_panElapsed / m_panTime)));
			}
			if (m_shakeTime > 0f)
			{
				m_shakeTime -= dt;
				Camera camera = Camera.main;
				if (camera != null) camera.transform.position += Random.insideUnitSphere * m_shakeStrength;
			}
		}
	}
}
