/*
 * Moves the preview camera and the character between a default pose and per-body-type zoom poses.
 * OnyxAwake snapshots every pose into m_zoomTransforms, with slot 0 for the default camera and
 * slot i+1 for ZoomSettings[i]. Each update picks a target slot from the paperdoll's zoom flag and
 * the active character's body type. A change of target restarts a timed blend from wherever the
 * camera and character currently sit. UpdateLerp applies the blend, and FinishLerp jumps straight
 * to its end.
 */
using UnityEngine;
using Game;
using Onyx;

public class PaperdollSettings : OnyxBehavior
{
	[System.Serializable]
	public class PaperdollZoomSettings
	{
		public Game.GameData.Race RacialBodyType;
		public Transform CameraTransform;
	}
	
	private class ZoomOrientation
	{
		public Vector3 position;
		public Quaternion rotation;
	}
	
	public Transform CharacterParent;
	public Transform DefaultCamera;
	public Vector3 CharacterZoomOffset;
	private Vector3 m_characterDefaultOffset = new Vector3();
	
	public PaperdollZoomSettings[] ZoomSettings = new PaperdollZoomSettings[1];
	
	public float MoveSpeedTime = 1.0f;
	
	private float m_t = 0.0f;
	private bool m_moving = false;
	
	private ZoomOrientation m_previousZoom = new ZoomOrientation();
	private ZoomOrientation[] m_zoomTransforms;
	private Vector3 m_previousCharacterPosition = new Vector3();
	
	private int m_desiredZoom = 0;
	
	protected override void OnyxAwake()
	{
		base.OnyxAwake();
		m_characterDefaultOffset = CharacterParent.transform.localPosition;
		m_previousCharacterPosition = m_characterDefaultOffset;
		// One extra slot so that index 0 holds the default pose and index i+1 mirrors
		// ZoomSettings[i].
		m_zoomTransforms = new ZoomOrientation[ZoomSettings.Length + 1];
		if(DefaultCamera != null)
		{
			m_zoomTransforms[0] = new ZoomOrientation();
			m_zoomTransforms[0].position = DefaultCamera.position;
			m_zoomTransforms[0].rotation = DefaultCamera.rotation;
		}
		for(int i = 1; i < m_zoomTransforms.Length; ++i)
		{
			m_zoomTransforms[i] = new ZoomOrientation();
			// Poses are copied once here, so moving a CameraTransform later does not change the
			// target.
			m_zoomTransforms[i].position = ZoomSettings[i-1].CameraTransform.position;
			m_zoomTransforms[i].rotation = ZoomSettings[i-1].CameraTransform.rotation;
		}
		m_desiredZoom = 0;
		m_previousZoom.position = DefaultCamera.position;
		m_previousZoom.rotation = DefaultCamera.rotation;
	}
	
	protected override void OnyxEnable()
	{
		base.OnyxEnable();
		FinishLerp();
	}
	
	protected override void OnyxUpdate()
	{
		base.OnyxUpdate();
		
		if (DefaultCamera == null)
		{
			return;
		}
		
		UpdateDesiredZoom();
		
		if(m_t < MoveSpeedTime && m_moving)
		{
			// Unscaled time keeps the blend running when game time is slowed or paused.
			m_t += Game.TimeController.UnscaledDeltaTime;
			if(m_t >= MoveSpeedTime)
			{
				m_t = MoveSpeedTime;
				m_moving = false;
			}
			UpdateLerp();
		}
	}
	
	private void UpdateDesiredZoom()
	{
		int desired = GetDesiredZoomTransform();
		if (desired != m_desiredZoom)
		{
			m_moving = true;
			m_t = 0.0f;
			// The blend starts from the current camera pose, so retargeting mid-blend continues
			// from where the camera is instead of jumping.
			m_previousZoom.position = DefaultCamera.position;
			m_previousZoom.rotation = DefaultCamera.rotation;
			m_desiredZoom = desired;
			m_previousCharacterPosition = CharacterParent.transform.localPosition;
		}
	}
	
	public void FinishLerp()
	{
		UpdateDesiredZoom();
		m_t = MoveSpeedTime;
		m_moving = false;
		UpdateLerp();
	}
	
	private void UpdateLerp()
	{
		// SmoothStep eases in and out; with MoveSpeedTime 1 and m_t 0.25 the blend factor is
		// 0.15625 rather than 0.25.
		float t = Mathf.SmoothStep(0.0f, 1.0f, m_t/MoveSpeedTime);
		DefaultCamera.transform.rotation = Quaternion.Slerp(m_previousZoom.rotation, m_zoomTransforms[m_desiredZoom].rotation, t);
		DefaultCamera.transform.position = Vector3.Lerp(m_previousZoom.position, m_zoomTransforms[m_desiredZoom].position, t);
		if(Paperdoll.Instance.ZoomIn)
		{
			CharacterParent.transform.localPosition = Vector3.Lerp(m_previousCharacterPosition, CharacterZoomOffset, t);
		}
		else
		{
			CharacterParent.transform.localPosition = Vector3.Lerp(m_previousCharacterPosition, m_characterDefaultOffset, t);
		}
	}
	
	private int GetDesiredZoomTransform()
	{
		if(Paperdoll.Instance.ZoomIn)
		{
			NPCAppearance npcAppearance = Paperdoll.ActivePaperdollCharacter.GetComponent<NPCAppearance>();
			for(int i = 0; i < ZoomSettings.Length; ++i)
			{
				if(ZoomSettings[i].RacialBodyType == npcAppearance.RacialBodyType)
				{
					// The first ZoomSettings entry matching the body type wins, and i+1 skips the
					// default slot; zoomed out or with no match the result is 0.
					return i+1;
				}
			}
		}
		return 0;
	}

}
