using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.GameData;

namespace Onyx 
{
	/// <summary>
	/// Manage Wise Audio Engine
	/// </summary>
	public class GlobalAudioManager : SingletonBehavior<GlobalAudioManager> 
	{
		#region Fields
        
		/// <summary>
		/// Audio Listener for all global audio sources
		/// </summary>
		[SerializeField] private GlobalAudioListener m_globalListener;

		/// <summary>
		/// Game Object for global audio emitter
		/// </summary>
		[SerializeField] private GameObject m_globalAudioEmitter;

		/// <summary>
		/// Game object for global music emitter.
		/// </summary>
		[SerializeField] private GameObject m_musicAudioEmitter;
        
		/// <summary>
		/// Game Object for emitters that are triggered on command.
		/// </summary>
		[SerializeField] private GameObject m_positionalAudioEmitterTemplate;
		private GameObjectPool m_positionalAudioEmitters = new GameObjectPool();
		private AkCallbackManager.EventCallback m_positionalAudioEmitterEventCallback;

        
		/// <summary>
		/// Game Object for emitters that play at the global position.
		/// </summary>
		[SerializeField] private GameObject m_globalAudioEmitterTemplate;
		private GameObject m_globalAudioEmittersParent;
		private GameObjectPool m_globalAudioEmitters = new GameObjectPool();
		private Dictionary<string, GameObject> m_activeGlobalAudioEmitters = new Dictionary<string, GameObject>();
		private AkCallbackManager.EventCallback m_globalAudioEmitterEventCallback;
		private bool m_isAudioSuspended;
		#endregion

		/// <summary>
		/// Keep track of the delayed audio events.
		/// </summary>
		private List<DelayedAudioEvent> m_delayedEvents = new List<DelayedAudioEvent>();
		
        
		public string GlobalEnvironment {
			get;
			private set;
		}

		/// <summary>
		/// The game object for the music emitter.
		/// </summary>
		public GameObject MusicAudioEmitter 
		{ 
			get { return m_musicAudioEmitter; } 
		}
        
		/// <summary>
		/// The game object for emitters that play at the global position.
		/// </summary>
		public GameObject GlobalAudioEmitter 
		{ 
			get { return m_globalAudioEmitter; } 
		}

		#region Monobehavior functions
        
		/// <summary>
		/// Initialize fields 
		/// </summary>
		protected override void InitializeDefaultValues() {
			base.InitializeDefaultValues();

			m_positionalAudioEmitterEventCallback = HandlePositionalAudioEmitterEventCallback;

			GameObject poolObj = new GameObject("Positional Audio Emitters Pool");
			poolObj.transform.parent = transform;
			m_positionalAudioEmitters.Initialize(40, poolObj.transform, m_positionalAudioEmitterTemplate);

			// Global audio
			m_globalAudioEmitterEventCallback = HandleGlobalAudioEmitterEventCallback;
			m_globalAudioEmittersParent = new GameObject("Global Audio Emitters Pool");
			m_globalAudioEmittersParent.transform.parent = transform;
			m_globalAudioEmitters.Initialize(10, m_globalAudioEmittersParent.transform, m_globalAudioEmitterTemplate);
		}


		/// <summary>
		/// On update determine if we need to play or stop delayed events.
		/// </summary>
		protected override void OnyxUpdate() 
		{
			UpdateDelayedEvents();
		}
        
        public void OnApplicationFocus(bool hasFocus)
        {
            if (Application.isEditor)
            {
                // This doesn't work properly in the editor.  Pause and focus events occur when the game is started.  
                return;
            }
            if (hasFocus)
            {
                if (m_isAudioSuspended)
                {
                    AkSoundEngine.WakeupFromSuspend();
                    AkSoundEngine.RenderAudio();
                    m_isAudioSuspended = false;
                }
            }
            else
            {
                if (!m_isAudioSuspended)
                {
                    AkSoundEngine.Suspend(true);
                    m_isAudioSuspended = true;
                }
            }
        }
		#endregion

		#region Public functions
        
		/// <summary>
		/// Load a bank asynchronously.
		/// </summary>
		public void LoadBank(string bankName, bool loadAsynchronous = false)
		{
			if(string.IsNullOrEmpty(bankName))
				return;

			if(loadAsynchronous)
				AkBankManager.LoadBankAsync( bankName, null );
			else
				AkBankManager.LoadBank( bankName, false, false );
		}

		public void UnloadBank(string bankName)
		{
			if(string.IsNullOrEmpty(bankName))
				return;

			AkBankManager.UnloadBank( bankName );
		}

		public void DelayedUnloadBank(string bankName, int delay)
		{
			StartCoroutine( RunDelayedUnloadBank( bankName, delay ) );
		}

		/// <summary>
		/// Delays unloading a bank so we don't strip things out while they are playing.
		/// </summary>
		/// <returns>The delayed unload bank.</returns>
		/// <param name="bankName">Bank name.</param>
		/// <param name="delay">Delay.</param>
		private IEnumerator RunDelayedUnloadBank(string bankName, int delay)
		{
			yield return new WaitForSeconds(delay * 0.001f );
            

			UnloadBank( bankName );
		}
		#endregion

		#region Event functions

		/// <summary>
		/// Play an audio event on a specific game object.
		/// </summary>
		public void PlayEvent(string audioEvent, GameObject sourceObject = null)
		{
			if(sourceObject == null)
				sourceObject = m_globalAudioEmitter;


			if(string.IsNullOrEmpty(audioEvent))
				return;
			
			AkSoundEngine.PostEvent(audioEvent, sourceObject);
		}

		public void PlayEvent(string audioEvent, float delay, bool ignorePause = false, GameObject sourceObject = null)
		{
			if(delay == 0)
				PlayEvent(audioEvent, sourceObject);
			else if(!string.IsNullOrEmpty(audioEvent))
				m_delayedEvents.Add(new DelayedAudioEvent( audioEvent, DelayedAudioEventType.Play, delay, 0, ignorePause, sourceObject));
		}

		public void PlayEvent(string audioEvent, float delay, bool ignorePause, Vector3 sourcePosition)
		{
			if(delay == 0)
				PlayEvent(audioEvent, sourcePosition);
			else if(!string.IsNullOrEmpty(audioEvent))
				m_delayedEvents.Add(new DelayedAudioEvent( audioEvent, DelayedAudioEventType.Play, delay, 0, ignorePause,  sourcePosition));
		}

		/// <summary>
		/// Play an event on a global positional audio source with the specified ID. This will allow you to stop the audio event at any time based on the ID.
		/// </summary>
		/// <param name="audioEvent"></param>
		public void PlayEventWithID(string audioEvent, string id, float delay, bool ignorePause)
		{
			if(delay == 0)
				PlayEventWithID(audioEvent, id);
			else if(!string.IsNullOrEmpty(audioEvent) && !string.IsNullOrEmpty(id))
				m_delayedEvents.Add(new DelayedAudioEvent( audioEvent, id, DelayedAudioEventType.Play, delay, 0, ignorePause));
		}

		/// <summary>
		/// Play an event on a global positional audio source with the specified ID. This will allow you to stop the audio event at any time based on the ID.
		/// </summary>
		/// <param name="audioEvent"></param>
		public void PlayEventWithID(string audioEvent, string id)
		{
			if(string.IsNullOrEmpty(audioEvent) || string.IsNullOrEmpty(id))
				return;

			var monoName = id + "_" + audioEvent;

			if(m_activeGlobalAudioEmitters.ContainsKey(monoName))
				Game.UIDebug.LogOnceOnlyWarning("Attempting to play audio event with ID " + monoName + ", but there is already an active audio event with the same ID.", UIDebug.Department.Design, 10.0f);

			// Retrive and keep track of an unused emitter
			var emitter = m_globalAudioEmitters.Allocate(Vector3.zero, Quaternion.identity);

			var eventID = AkSoundEngine.PostEvent(audioEvent, emitter, (uint)AkCallbackType.AK_EndOfEvent, m_globalAudioEmitterEventCallback, emitter);

			// Nothing was played
			if(eventID == 0)
			{
				m_globalAudioEmitters.Free(emitter);
			}
			// Play event succeded
			else
			{
				emitter.name = monoName;
				m_activeGlobalAudioEmitters[monoName] = emitter;
			}
		}

		/// <summary>
		/// Stop an audio event on a currently playing audio event based on the id and event
		/// </summary>
		/// <param name="audioEvent"></param>
		/// <param name="id"></param>
		/// <param name="fadeTime"></param>
		public void StopEventWithID(string audioEvent, string id, float delay, float fadeTime, bool ignorePause)
		{
			if(delay == 0)
				StopEventWithID(audioEvent, id, fadeTime);
			else if(!string.IsNullOrEmpty(audioEvent) && !string.IsNullOrEmpty(id))
				m_delayedEvents.Add(new DelayedAudioEvent( audioEvent, id, DelayedAudioEventType.Stop, delay, fadeTime, ignorePause));

		}

		/// <summary>
		/// Stop an audio event on a currently playing audio event based on the id and event
		/// </summary>
		/// <param name="audioEvent"></param>
		/// <param name="id"></param>
		/// <param name="fadeTime"></param>
		public void StopEventWithID(string audioEvent, string id, float fadeTime) 
		{
			if(string.IsNullOrEmpty(audioEvent) || string.IsNullOrEmpty(id))
				return;

			var monoName = id + "_" + audioEvent;


			GameObject gameObject;
			if(m_activeGlobalAudioEmitters.TryGetValue(monoName, out gameObject))
			{
				// Stop the event that will eventually release the emitter.
				StopEvent(audioEvent, fadeTime, gameObject);
			}
			// Cancel an event that would start looping before the event starts.
			else 
			{
				for(int i = m_delayedEvents.Count - 1; i >= 0; --i)
				{
					var active = m_delayedEvents[i];
					if(active.Matches(audioEvent, DelayedAudioEventType.Play, id))
						m_delayedEvents.RemoveAt(i);
				}
			}
		}

		public void PlayEvent(string audioEvent, Vector3 sourcePosition)
		{
			if(string.IsNullOrEmpty(audioEvent))
				return;

			// Retrive and keep track of an unused emitter
			GameObject emitter = m_positionalAudioEmitters.Allocate(sourcePosition, Quaternion.identity);

			var eventID = AkSoundEngine.PostEvent(audioEvent, emitter, (uint)AkCallbackType.AK_EndOfEvent, m_positionalAudioEmitterEventCallback, emitter);

			// Nothing was played
			if(eventID == 0)
			{ 
				m_positionalAudioEmitters.Free(emitter);
			}
		}	
        
		/// <summary>
		/// Called with the positional audio events happen.
		/// </summary>
		private void HandlePositionalAudioEmitterEventCallback(object cookie, AkCallbackType type, object info )
		{
			if(type == AkCallbackType.AK_EndOfEvent)                
			{
				var gameObject = (GameObject)cookie;
				m_positionalAudioEmitters.Free(gameObject);
			}
		}
		/// <summary>
		/// Called when the global audio events happen.
		/// </summary>
		private void HandleGlobalAudioEmitterEventCallback(object cookie, AkCallbackType type, object info )
		{
			if(type == AkCallbackType.AK_EndOfEvent)                
			{
				var gameObject = (GameObject)cookie;

				// Free the emitter object if it's still being stored on the map.
				if(m_activeGlobalAudioEmitters.ContainsValue(gameObject))
				{
					foreach(var emitter in m_activeGlobalAudioEmitters)
					{
						if(emitter.Value == gameObject)
						{
							m_activeGlobalAudioEmitters.Remove(emitter.Key);
							break;
						}
					}
				}

				m_globalAudioEmitters.Free(gameObject);
				gameObject.name = "Inactive";
			}
		}

		/// <summary>
		/// Stop playing an audio event on a specific game object.
		/// </summary>
		public void StopEvent(string audioEvent, float fadeTime = 0f, GameObject sourceObject = null)
		{
			// Bad parameter so stop the function
			if(string.IsNullOrEmpty(audioEvent))
				return;

			if(sourceObject == null)
				sourceObject = m_globalAudioEmitter;

			// Cancel the delayed event just in case it hasn't been played yet.
			CancelDelayedEvent(audioEvent, sourceObject);

			// If the source object for the event is not listening to the event
			// Wwise will not do anything.

			// Fade time of 0 means don't fade at all and release quickly instead
			if(fadeTime == 0)
			{
				AkSoundEngine.ExecuteActionOnEvent(audioEvent, AkActionOnEventType.AkActionOnEventType_Stop,sourceObject);
			} 
			else
			{
				// Convert to ms
				int intFadeTime = (int)(fadeTime * 1000);
				AkSoundEngine.ExecuteActionOnEvent(audioEvent, AkActionOnEventType.AkActionOnEventType_Stop,sourceObject, intFadeTime);
			}
		}
		public void StopEvent(string audioEvent, float delay, float fadeTime, bool ignorePause, GameObject sourceObject = null)
		{
			if(delay == 0)
				StopEvent(audioEvent, fadeTime, sourceObject);
			else if(!string.IsNullOrEmpty(audioEvent))
				m_delayedEvents.Add(new DelayedAudioEvent(audioEvent, DelayedAudioEventType.Stop, delay, fadeTime, ignorePause,sourceObject));

		}

		/// <summary>
		/// Goes through and removes any pending events that match the audio event and game object.
		/// </summary>
		/// <param name="audioEvent">Audio event.</param>
		/// <param name="soureObject">Soure object.</param>
		public void CancelDelayedEvent(string audioEvent, GameObject sourceObject)
		{
			// Bad parameter so stop the function
			if(string.IsNullOrEmpty(audioEvent))
				return;

			if(sourceObject == null)
				sourceObject = m_globalAudioEmitter;

			for(int i = m_delayedEvents.Count - 1; i >= 0; --i)
			{
				var active = m_delayedEvents[i];
				if(active.Matches(audioEvent, DelayedAudioEventType.Play, sourceObject))
					m_delayedEvents.RemoveAt(i);
			}
		}

		/// <summary>
		/// Play a single game data single event.
		/// </summary>
		/// <param name="delayedAudioEvent">Delayed audio event.</param>
		/// <param name="sourceObject">Source object.</param>
		public void PlayGameDataEvent(DelayedSoundEvent delayedAudioEvent, GameObject sourceObject)
		{
			if(delayedAudioEvent == null)
				return;
			
			PlayEvent( delayedAudioEvent.AudioEvent, delayedAudioEvent.Delay, false, sourceObject);
		}

		/// <summary>
		/// Play a single game data delayed event.
		/// </summary>
		/// <param name="delayedAudioEvent">Delayed audio event.</param>
		/// <param name="sourceObject">Source object.</param>
		public void PlayGameDataEvent(DelayedSoundEvent delayedAudioEvent, Vector3 sourcePosition)
		{
			if(delayedAudioEvent == null)
				return;

			PlayEvent( delayedAudioEvent.AudioEvent, delayedAudioEvent.Delay, false, sourcePosition);
		}

		public void PlayGameDataEvent(LoopingSoundEvent loopingAudioEvent, GameObject sourceObject)
		{
			if(loopingAudioEvent == null)
				return;

			PlayEvent(loopingAudioEvent.AudioEvent, loopingAudioEvent.Delay, false, sourceObject);
		}

		public enum MultiSoundEventType {
			Begin,
			EndEarly,
			End
		}
		public void PlayGameDataEvent(MultiSoundEvent multiAudioEvent, MultiSoundEventType type, GameObject sourceObject = null)
		{
			if(multiAudioEvent == null)
				return;

			switch(type)
			{
				case MultiSoundEventType.Begin:
					PlayGameDataEvent(multiAudioEvent.ActivateAudioEvent, sourceObject);
					PlayGameDataEvent(multiAudioEvent.ActiveAudioEvent, sourceObject);
					break;
				case MultiSoundEventType.EndEarly:
					StopGameDataEvent(multiAudioEvent.ActiveAudioEvent, sourceObject);
					break;
				case MultiSoundEventType.End:
					PlayGameDataEvent(multiAudioEvent.DeactivateAudioEvent, sourceObject);
					StopGameDataEvent(multiAudioEvent.ActiveAudioEvent, sourceObject);
					break;
			}
		}

		public void PlayGameDataEvents(DelayedSoundEvent[] delayedAudioEvents, GameObject sourceObject)
		{
			if(delayedAudioEvents == null || delayedAudioEvents.Length == 0)
				return;
			
			for(int i = 0, count = delayedAudioEvents.Length; i < count; ++i)
				PlayGameDataEvent(delayedAudioEvents[i], sourceObject);
		}

		public void PlayGameDataEvents(LoopingSoundEvent[] loopingAudioEvents, GameObject sourceObject)
		{
			if(loopingAudioEvents == null || loopingAudioEvents.Length == 0)
				return;
			
			for(int i = 0, count = loopingAudioEvents.Length; i < count; ++i)
				PlayGameDataEvent(loopingAudioEvents[i], sourceObject);
		}
		public void PlayGameDataEvents(DelayedSoundEvent[] delayedAudioEvents, Vector3 sourcePosition)
		{         
			if(delayedAudioEvents == null || delayedAudioEvents.Length == 0)
				return;

			for(int i = 0, count = delayedAudioEvents.Length; i < count; ++i)
				PlayGameDataEvent(delayedAudioEvents[i], sourcePosition);
		}

		public void StopGameDataEvent(LoopingSoundEvent loopingAudioEvent, GameObject sourceObject)
		{
			if(loopingAudioEvent == null)
				return;

			StopEvent(loopingAudioEvent.AudioEvent, loopingAudioEvent.FadeTime, sourceObject);
		}

		public void StopGameDataEvents(LoopingSoundEvent[] loopingAudioEvents, GameObject sourceObject)
		{
			if(loopingAudioEvents == null || loopingAudioEvents.Length == 0)
				return;

			for(int i = 0, count = loopingAudioEvents.Length; i < count; ++i)
				StopGameDataEvent(loopingAudioEvents[i], sourceObject);
		}
		public void SetParameter(string parameterName, float value)
		{
			AkSoundEngine.SetRTPCValue(parameterName, value);
		}
		public void SetParameter(string parameterName, float value, GameObject sourceObject)
		{
			AkSoundEngine.SetRTPCValue(parameterName, value, sourceObject);
		}
		public void SetParameterInstant(string parameterName, float value)
		{
			AkSoundEngine.SetRTPCValue(parameterName, value, null, 0, AkCurveInterpolation.AkCurveInterpolation_Linear, true);
		}
		public void SetParameterInstant(string parameterName, float value, GameObject sourceObject)
		{
			AkSoundEngine.SetRTPCValue(parameterName, value, sourceObject, 0, AkCurveInterpolation.AkCurveInterpolation_Linear, true);
		}
		public float GetParameterValue(string parameterName)
		{
			float value;
			int type = (int)AkQueryRTPCValue.RTPCValue_Global;
			AkSoundEngine.GetRTPCValue(parameterName, null, 0, out value, ref type);

			return value;
		}
		public float GetParameterValue(string parameterName, GameObject sourceObject)
		{
			float value;
			int type = (int)AkQueryRTPCValue.RTPCValue_GameObject;
			AkSoundEngine.GetRTPCValue(parameterName, sourceObject, 0, out value, ref type);
			
			return value;
		}
		#endregion


		/// <summary>
		/// Play events after the specified delay from the time it has been added
		/// </summary>
		private void UpdateDelayedEvents()
		{
			var events = m_delayedEvents.ToArray();
			for(int i = events.Length - 1; i >= 0; --i)
			{
				var active = events[i];
				if(!m_delayedEvents.Contains(active))
					continue;

				active.Update();

				int index = m_delayedEvents.IndexOf(events[i]);
				if(index < 0)
					continue;

				if(active.IsComplete)
					m_delayedEvents.RemoveAt(index);
				else
					m_delayedEvents[index] = active;
			}
		}

		private enum DelayedAudioEventType {
			Play,
			Stop
		}

		struct DelayedAudioEvent {
			private String m_eventName;
			private string m_id;
			private DelayedAudioEventType m_eventType;
			private float m_delay;
			private float m_fadeTime;
			private bool m_ignorePause;
			private GameObject m_gameObj;
			private Vector3 m_position;
            
			public DelayedAudioEvent(string eventName, string id, DelayedAudioEventType eventType, float delay, float fadeTime, bool ignorePause)
				: this(eventName,eventType,delay, fadeTime, ignorePause, Vector3.zero)
			{
				m_id = id;
			}

			public DelayedAudioEvent(string eventName, DelayedAudioEventType eventType, float delay, float fadeTime, bool ignorePause, Vector3 position)
			{
				m_eventName = eventName;
				m_id = string.Empty;
				m_eventType = eventType;
				m_delay = delay;
				m_fadeTime = fadeTime;
				m_ignorePause = ignorePause;
				m_gameObj = null;
				m_position = position;
			}

			public DelayedAudioEvent(string eventName, DelayedAudioEventType eventType, float delay, float fadeTime, bool ignorePause, GameObject gameObj)
			{
				m_eventName = eventName;
				m_id = string.Empty;
				m_eventType = eventType;
				m_delay = delay;
				m_fadeTime = fadeTime;
				m_ignorePause = ignorePause;
				if(gameObj == null)
					gameObj = SingletonBehavior<GlobalAudioManager>.Instance.m_globalAudioEmitter;

				m_gameObj = gameObj;
				m_position = gameObj.transform.position;
			}

			public bool IsComplete
			{
				get { return m_delay <= 0; }
			}

			public void Update()
			{
				float deltaTime = Time.deltaTime;

				if(m_ignorePause)
					deltaTime = TimeController.UnscaledDeltaTime;

				m_delay -= deltaTime;

				if(m_delay <= 0)
				{
					if(m_eventType == DelayedAudioEventType.Play)
					{
						if(!string.IsNullOrEmpty(m_id))
							SingletonBehavior<GlobalAudioManager>.Instance.PlayEventWithID(m_eventName, m_id);
						else if(m_gameObj != null)
							SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(m_eventName, m_gameObj);
						else
							SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent(m_eventName, m_position);
					}
					else
					{
						if(!string.IsNullOrEmpty(m_id))
							SingletonBehavior<GlobalAudioManager>.Instance.StopEventWithID(m_eventName, m_id, m_fadeTime);
						else if(m_gameObj != null)
							SingletonBehavior<GlobalAudioManager>.Instance.StopEvent(m_eventName, m_fadeTime, m_gameObj);
					}
				}
			}



			public bool Matches(string eventName, DelayedAudioEventType eventType, string id)
			{
				return m_eventType == eventType && !string.IsNullOrEmpty( m_id ) && StringUtility.CompareOrdinal(m_id, id, true) == 0 && StringUtility.CompareOrdinal(m_eventName, eventName, true) == 0;
			}

			public bool Matches(string eventName, DelayedAudioEventType eventType, GameObject gameObject)
			{
				return m_gameObj == gameObject && m_eventType == eventType && StringUtility.CompareOrdinal(m_eventName, eventName, true) == 0;
			}
		}

		public enum ActionType {
			Stop = 0x0000,
			Pause = 0x0001,
			Resume = 0x0002,
			Break = 0x0003,
			ReleaseEnvelope = 0x0004,
		}


		public void PlayExternalSource(string audioEvent, GameObject sourceObject, string audioVoice, string fileName, AkCallbackManager.EventCallback callback)
		{
			if(!FileExists(fileName))
			{
				Debug.Log( "Missing external source at " + fileName);
				return;
			}

			if(sourceObject == null)
				sourceObject = m_globalAudioEmitter;

			AkExternalSourceInfo[] sourceInfo = new AkExternalSourceInfo[1];
			sourceInfo[0] = new AkExternalSourceInfo();
			sourceInfo[0].iExternalSrcCookie = AkSoundEngine.GetIDFromString(audioVoice);
			sourceInfo[0].szFile = fileName;
			sourceInfo[0].idCodec = (uint)AudioCodec.Vorbis;
            
			AkSoundEngine.PostEvent(
				audioEvent,
				sourceObject,
				(uint)AkCallbackType.AK_Duration,
				callback,
				audioEvent,
				1,
				sourceInfo[0]
			);
		}
		/// <summary>
		/// Returns whether or not the specified file exists in our audio bank directory
		/// </summary>
		/// <returns><c>true</c>, if exists was fileed, <c>false</c> otherwise.</returns>
		/// <param name="filePath">File path.</param>
		public static bool FileExists(string filePath)
		{
			var fullDir = FileUtility.CombinePath(AkBasePathGetter.GetPlatformBasePath(), filePath);

			return System.IO.File.Exists(fullDir);
		}

		/// <summary>
		/// Sets the listener position and rotation - automatically moves the global audio emitter to the same position.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		public void SetListenerTransform(Vector3 position, Quaternion rotation)
		{
			m_globalListener.transform.position = position;
			m_globalListener.transform.rotation = rotation;
			m_globalListener.UpdateTransform();

			m_globalAudioEmitter.transform.position = position;
			m_globalAudioEmittersParent.transform.position = position;
			m_musicAudioEmitter.transform.position = position;
		}

		public Vector3 GetListenerPosition()
		{
			return m_globalListener.transform.position;
		}
        
		public Quaternion GetListenerRotation()
		{
			return m_globalListener.transform.rotation;
		}

		/// <summary>
		/// Set wwise state based on the groupName and state name.
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="state">State.</param>
		public void SetState(string group, string state)
		{
			if(string.IsNullOrEmpty(group)||string.IsNullOrEmpty(state))
				return;
            
			AkSoundEngine.SetState (group, state);
		}

		/// <summary>
		/// Gets the maximum delay between several sound events.
		/// </summary>
		/// <returns>The maximum delay.</returns>
		/// <param name="events">Events.</param>
		public float GetMaximumDelay(DelayedSoundEvent[] events)
		{
			float ret = 0;
			for(int i = 0; i < events.Length; ++i)
			{
				if(events[i].Delay > ret)
					ret = events[i].Delay;
			}
			
			return ret;
		}
		/// <summary>
		/// Gets the maximum delay between several sound events.
		/// </summary>
		/// <returns>The maximum delay.</returns>
		/// <param name="events">Events.</param>
		public float GetMaximumDelay(LoopingSoundEvent[] events)
		{
			float ret = 0;
			for(int i = 0; i < events.Length; ++i)
			{
				if(events[i].Delay > ret)
					ret = events[i].Delay;
			}
			
			return ret;
		}

		

		private void HandleExternalEventDurationCallback(object cookie, AkCallbackType type, object info )
		{
			if(type == AkCallbackType.AK_Duration)
			{
			}
		}

        public void SetGlobalEnvironment(string environment)
        {
            if (!string.IsNullOrEmpty(environment))
            {
                GlobalEnvironment = environment;

                var sceneEmitters = GameObject.FindObjectsOfType<AudioEmitter>();
                foreach (var emitter in sceneEmitters)
                {
                    emitter.SetGlobalEnvironment();
                }
            }
        }

		private enum AudioCodec : uint {
			Bank,
			PCM,
			ADPCM,
			XMA,
			Vorbis,
			WiiADPCM,
			PCMEX,
			ExternalSource,
			xWma,
			AAC,
			FilePackage,
			ATRAC9,
			VAG,
			ProfilerCapture,
			AnalysisFile,
			MIDI,
		}
	}
}
