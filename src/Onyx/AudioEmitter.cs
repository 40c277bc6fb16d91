/*
 * Keeps a game object registered with the Wwise sound engine for its lifetime and feeds the engine
 * its position, environment sends and a fog-of-war occlusion level. Awake registers the object and
 * sends its starting position and occlusion. Each update runs only on some frames: it refreshes
 * aux sends, and for non-static objects it resends a changed position and moves occlusion toward a
 * target set by fog visibility. Trigger enter and exit add and remove environments in m_envData,
 * and the next update that does work applies them. Destroy fires destroy-triggered event handlers
 * before unregistering the object.
 */
using UnityEngine;
using Game;

namespace Onyx
{
	[AddComponentMenu("OnyxAudio/Emitter")]
	[ExecuteInEditMode]
	
	// Handles the emitter state for an individual game object
	public class AudioEmitter : OnyxBehavior
	{
		// ===============================================================================
		// Public Data Members
		// ===============================================================================		
		// Bitmask that defines what listener this emittier can send audio to 
		public int listenerMask = 1;
		public bool isEnvironmentAware = false;
		public bool isOcclusionEnabled = true;
		public bool isPanningEnabled = true;
		public bool isPartialOcclusionEnabled = false;
		
		// ===============================================================================
		// Private Data Members
		// ===============================================================================		
		const int MinUpdateTicksDelay = 2;
		const int MaxUpdateTicksDelay = 5;
		/// <summary>
		/// Only the low eight bits of listenerMask reach registration, so a mask of 256 becomes 256
		/// &amp; 255 = 0 and the object registers with no listener.
		/// </summary>
		const int ALL_LISTENER_MASK = 255;
		const int DestroyTriggerId = -358577003;
		AudioEmitterEnvironmentData m_envData = new AudioEmitterEnvironmentData();
		[SerializeField]
		bool isStaticObject = false;
		/// <summary>
		/// Last position, forward and up sent to the engine. It stays null for static objects, so
		/// UpdatePosition must only run when isStaticObject is false.
		/// </summary>
		AkGameObjPositionData m_posData = null;

		// Collision
		Collider m_gameObjCollider = null;
		Bounds m_gameObjColliderBounds;

		/// <summary>
		/// Occlusion currently sent to the engine, from 0 for unoccluded to 1 for fully occluded;
		/// it moves gradually toward its target instead of jumping.
		/// </summary>
		float m_occlusionLevel;
		float m_panningValue;
		/// <summary>
		/// Frames left to skip before the next update does any work.
		/// </summary>
		int m_throttleUpdateTicks;
		/// <summary>
		/// Time accumulated over skipped frames, and the total time covered by the current update.
		/// </summary>
		float m_skippedTime;
		float m_workDeltaTime;

		// ===============================================================================
		// Initialize Methods
		// ===============================================================================
		protected override void OnyxAwake()
		{
			if (!isStaticObject)
			{
				m_posData = new AkGameObjPositionData();
			}
			m_gameObjCollider = GetComponent<Collider>();
			if (m_gameObjCollider != null)
			{
				m_gameObjColliderBounds = m_gameObjCollider.bounds;
			}
			else
			{
				// Without a collider the bounds are a unit box at the object's position, and
				// UpdatePosition keeps their center on the object as it moves.
				m_gameObjColliderBounds = new Bounds(transform.position, Vector3.one);
			}
			
			// Register this game object in the sound engine
			AKRESULT result = AkSoundEngine.RegisterGameObj(gameObject, gameObject.name, (uint)(listenerMask & ALL_LISTENER_MASK));
			// Position, environment and occlusion are only sent when registration succeeded.
			if (result == AKRESULT.AK_Success)
			{
				// Update the game object position
				Vector3 position = transform.position;
				AkSoundEngine.SetObjectPosition(gameObject, position.x, position.y, position.z, 
					transform.forward.x, transform.forward.y, transform.forward.z, transform.up.x, transform.up.y, transform.up.z);

				// Set the initial environment
				if (isEnvironmentAware)
				{
					m_envData.AddAkEnvironment(gameObject, gameObject);
				}
				// Starting at 1 means an occlusion-enabled emitter begins fully occluded and fades
				// in over later updates once the fog reports it visible.
				if (isOcclusionEnabled || isPartialOcclusionEnabled)
				{
					m_occlusionLevel = 1f;
				}
				else
				{
					m_occlusionLevel = 0f;
				}
				AkSoundEngine.SetObjectObstructionAndOcclusion(gameObject, 0, 0f, m_occlusionLevel);
			}
			
			// Trigger awake of all Wwise events
			base.OnyxAwake();
		}
		
		// ===============================================================================
		// Unity Events
		// ===============================================================================
		protected override void OnyxEnable()
		{
			// Static emitters switch themselves off here; their position, sent once in awake, is
			// not refreshed after that.
			enabled = !isStaticObject;
			base.OnyxEnable();
		}
		
		protected override void OnyxDestroy()
		{
			// Destroy the Wwise events
			AkUnityEventHandler[] akHandlers = GetComponents<AkUnityEventHandler>();
			foreach (AkUnityEventHandler akHandler in akHandlers)
			{
				// Only handlers whose trigger list holds DestroyTriggerId run their destroy
				// behaviour, and they do so while the object is still registered.
				if (akHandler.triggerList.Contains(DestroyTriggerId))
				{
					akHandler.DoDestroy();
				}
			}
			
			// Unregister this game object from the sound engine
			if (AkSoundEngine.IsInitialized())
			{
				AkSoundEngine.UnregisterGameObj(gameObject);
			}
			
			// Trigger destroy of all Wwise events
			base.OnyxDestroy();
		}
		
		protected override void OnyxUpdate()
		{
			// Both early returns below also skip base.OnyxUpdate for that frame.
			if(m_throttleUpdateTicks > 0)
			{
				--m_throttleUpdateTicks;
				m_skippedTime += Time.deltaTime;
				return;
			}
			// Random.Range with ints excludes the maximum, so 2, 3 or 4 frames are skipped and the
			// work runs every third to fifth frame; emitters that wake together therefore drift
			// onto different frames.
			m_throttleUpdateTicks = Random.Range(MinUpdateTicksDelay, MaxUpdateTicksDelay);
			m_workDeltaTime = m_skippedTime + Time.deltaTime;
			m_skippedTime = 0f;

			// Update auxiliary send values
			if (m_envData != null)
			{
				m_envData.UpdateAuxSend(gameObject, transform.position);
			}
			
			// Static emitters stop after the aux send refresh, which is why m_posData may be null
			// for them.
			if (isStaticObject)
			{
				return;
			}
			
			UpdatePosition();

			if (isOcclusionEnabled || isPartialOcclusionEnabled)
			{
				UpdateOcclusion();
			}
			
			// Trigger update of all Wwise events
			base.OnyxUpdate();
		}
		
		// ===============================================================================
		// Audio Settings
		// ===============================================================================
		static float s_occlusionFadeInRate					{ get { return GameAudioManager.Instance.settingsData.PositionalAudioComponent.OcclusionFadeInRate; } }
		static float s_occlusionFadeOutRate					{ get { return GameAudioManager.Instance.settingsData.PositionalAudioComponent.OcclusionFadeOutRate; } }
		static string s_panningParam						{ get { return GameAudioManager.Instance.settingsData.PositionalAudioComponent.PanningParam; } }
		
		// ===============================================================================
		// Exposed Methods
		// ===============================================================================		
		public void SetGlobalEnvironment()
		{
			// If the global environment was set for this level, set the emitters global environment with it
			if (GlobalAudioManager.Instance != null)
			{
				string globalEnvironment = GlobalAudioManager.Instance.GlobalEnvironment;
				// A null or empty global environment leaves the emitter's environment data
				// untouched.
				if (!string.IsNullOrEmpty(globalEnvironment))
				{
					m_envData.SetGlobalEnvironment(globalEnvironment);
				}
			}
		}
		
		// ===============================================================================
		// Helper Methods
		// ===============================================================================
		void CheckStaticStatus()
		{
		}
		
		// ===============================================================================
		// Collision
		// ===============================================================================
		void OnTriggerEnter(Collider other)
		{
			// Adds the environment of the trigger that was entered; the aux send values change on
			// the next update that does work.
			if (isEnvironmentAware)
			{
				m_envData.AddAkEnvironment(other.gameObject, gameObject);
			}
		}
		
		void OnTriggerExit(Collider other)
		{
			if (isEnvironmentAware && m_envData != null)
			{
				// Remove the environment without need of updating aux send values because the emitter is going to be updated
				// afterwards when the aux send values will be updated
				m_envData.RemoveAkEnvironment(other.gameObject, gameObject, m_gameObjCollider);
			}
		}
		
		// ===============================================================================
		// Update
		// ===============================================================================
		void UpdateOcclusion()
		{
			// Without a fog-of-war instance occlusion keeps its last level, which starts as the
			// value set in awake.
			if (FogOfWar.Instance == null)
			{
				return;
			}
			
			float targetOcclusionLevel = 0f;
			// Partial mode is stricter: anything short of fully visible targets full occlusion.
			// Otherwise only a point that is neither fully nor partially visible is occluded.
			if (isPartialOcclusionEnabled)
			{
				if (!FogOfWar.Instance.PointFullyVisible(transform.position))
				{
					targetOcclusionLevel = 1f;
				}
			}
			else
			{
				if (!FogOfWar.Instance.PointFullyOrPartiallyVisible(transform.position))
				{
					targetOcclusionLevel = 1f;
				}
			}
			// The engine is only called while the level still differs from the target.
			if (m_occlusionLevel != targetOcclusionLevel)
			{
				// Rising occlusion fades the sound out, so it uses the fade-out rate, and falling
				// occlusion uses the fade-in rate. Example: level 1, target 0, fade-in rate 2 and
				// 0.016 s since the last update give 1 - 0.032 = 0.968; MoveTowards never overshoots the target.
				if (targetOcclusionLevel > m_occlusionLevel)
				{
					m_occlusionLevel = Mathf.MoveTowards(m_occlusionLevel, targetOcclusionLevel, s_occlusionFadeOutRate * m_workDeltaTime);
				}
				else
				{
					m_occlusionLevel = Mathf.MoveTowards(m_occlusionLevel, targetOcclusionLevel, s_occlusionFadeInRate * m_workDeltaTime);
				}
				AkSoundEngine.SetObjectObstructionAndOcclusion(gameObject, 0, 0.0f, m_occlusionLevel);
			}
		}
		
		void UpdatePosition()
		{
			Vector3 position = transform.position;

			// Check for changes to position, forwards, and up. If none, return
			if (m_posData.position == position &&
			    m_posData.forward == transform.forward &&
			    m_posData.up == transform.up)
			{
				return;
			}

			// Update the collider bounds if there is no collider. Assume AudioEmitter is a point.
			if (m_gameObjCollider == null)
			{
				m_gameObjColliderBounds.center = position;
			}

			// The cache is written along with the engine call, so the next update compares against
			// what was last sent.
			m_posData.position = position;
			m_posData.forward = transform.forward;
			m_posData.up = transform.up;
			AkSoundEngine.SetObjectPosition(gameObject, position.x, position.y, position.z, 
				transform.forward.x, transform.forward.y, transform.forward.z, transform.up.x, transform.up.y, transform.up.z);
		}

		void UpdateListenerPanning()
		{
			Camera mainCamera = OnyxMainCamera.MainCamera;
			Vector3 screenPoint = mainCamera ? mainCamera.WorldToViewportPoint(transform.position) : Vector3.zero;
			float newPanningValue = Mathf.Clamp((2f * screenPoint.x - 1f) * 100f, -100f, 100f);
			if(!Mathf.Approximately(newPanningValue, m_panningValue))
			{
				m_panningValue = newPanningValue;
				GlobalAudioManager.Instance.SetParameter(s_panningParam, m_panningValue, this.gameObject);
			}
		}
    }
}
