/*
 * Plays weather and lightning sounds and drives their shared audio parameters through
 * GlobalAudioManager. InitializeDefaultValues must run once first: it sets Instance and maps each
 * weather type to the strength parameter it drives, and maps wind also to a direction parameter.
 * Level changes swap the scene's WeatherAudioGameData and its bank and refill the map from type to
 * event that ExecuteEvent reads. OnLevelUnloaded clears that map before OnLevelLoaded adds to it
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game;
using Game.GameData;

public class WeatherAudioManager {
	// Types to be used when tracking existing weather events
	public enum EventType { Rain, Hail, Snow, DepthFog, VolumeFog, Dust, Ash, Wind }

	// Actions that can be happened with the event system
	public enum EventAction { Activate, Deactivate }

	// Reference to the audio settings
	private WeatherAudioGameData m_audioData;

	// Dictionary that contains a list of all avalible events
	private Dictionary<EventType, string> m_audioEvents = DictionaryHelper.CreateWithEnumKey<EventType, string>();
	private Dictionary<EventType, string> m_audioEventsStrengthParam = DictionaryHelper.CreateWithEnumKey<EventType, string>();
	private Dictionary<EventType, string> m_audioEventsDirectionParam = DictionaryHelper.CreateWithEnumKey<EventType, string>();

	public WeatherAudioManager() {
	}

	public static WeatherAudioManager Instance {
		get;
		private set;
	}

	public void InitializeDefaultValues() {
		Instance = this;

		// Several types share a parameter, so Rain, Hail and Snow all write precipitation_strength
		// and the latest update wins. A second call would throw, because Dictionary.Add rejects
		// keys that are already present.
		m_audioEventsStrengthParam.Add(EventType.Rain, "precipitation_strength");
		m_audioEventsStrengthParam.Add(EventType.Hail, "precipitation_strength");
		m_audioEventsStrengthParam.Add(EventType.Snow, "precipitation_strength");
		m_audioEventsStrengthParam.Add(EventType.DepthFog, "air_condition_strength");
		m_audioEventsStrengthParam.Add(EventType.VolumeFog, "air_condition_strength");
		m_audioEventsStrengthParam.Add(EventType.Dust, "air_condition_strength");
		m_audioEventsStrengthParam.Add(EventType.Ash, "air_condition_strength");
		m_audioEventsStrengthParam.Add(EventType.Wind, "wind_strength");
		
		m_audioEventsDirectionParam.Add(EventType.Wind, "wind_direction");
	}

	public void Update() {
		if (m_audioData.IsNullOrEmpty()) {
			return;
		}
	}

	/// <summary>
	/// The first level with audio data loads its bank here. On later levels the previous bank is
	/// unloaded and the data replaced, since the next bank was already loaded by OnLevelUnloaded. A
	/// null argument clears the data.
	/// </summary>
	public void OnLevelLoaded(AudioSceneGameData currentSceneAudioData) {
		if (m_audioData == null && currentSceneAudioData != null) {
			m_audioData = currentSceneAudioData.WeatherAudio;
			GlobalAudioManager.Instance.LoadBank(m_audioData.SoundBank, false);
		}
		else if (currentSceneAudioData != null) {
			GlobalAudioManager.Instance.UnloadBank(m_audioData.SoundBank);
			m_audioData = currentSceneAudioData.WeatherAudio;
		}
		else {
			m_audioData = null;
		}

		if (m_audioData.IsNullOrEmpty()) {
			return;
		}

		// Add throws on a key that is already present, so this relies on OnLevelUnloaded having
		// cleared the map since it was last filled.
		m_audioEvents.Add(EventType.Rain, m_audioData.RainSoundEvent);
		m_audioEvents.Add(EventType.Hail, m_audioData.HailSoundEvent);
		m_audioEvents.Add(EventType.Snow, m_audioData.SnowSoundEvent);
		m_audioEvents.Add(EventType.DepthFog, m_audioData.DepthFogSoundEvent);
		m_audioEvents.Add(EventType.VolumeFog, m_audioData.VolumeFogSoundEvent);
		m_audioEvents.Add(EventType.Dust, m_audioData.DustSoundEvent);
		m_audioEvents.Add(EventType.Ash, m_audioData.AshSoundEvent);
		m_audioEvents.Add(EventType.Wind, m_audioData.WindSoundEvent);
	}

	public void OnLevelUnloaded(AudioSceneGameData nextSceneAudioData) {
		m_audioEvents.Clear();
		GlobalAudioManager.Instance.LoadBank(nextSceneAudioData.WeatherAudio.SoundBank, false);
	}

	public void ExecuteEvent(EventType type, EventAction action) {
		string audioEvent;

		// Start the audio event
		if (m_audioEvents.TryGetValue(type, out audioEvent)) {
			ExecuteEvent(audioEvent, action);
		}
	}

	public void UpdateEventStrength(EventType type, float strength) {
		string parameter;

		// Update the event strength parameter and associated event
		if (m_audioEventsStrengthParam.TryGetValue(type, out parameter)) {
			UpdateEventParameter(parameter, strength);
		}
	}

	public void UpdateEventDirection(EventType type, float angle) {
		string parameter;

		// Update the event eirection parameter and associated event
		if (m_audioEventsDirectionParam.TryGetValue(type, out parameter)) {
			// Maps the angle in radians to 100 times cos(angle minus pi/2). An angle of 0 gives 0,
			// pi/2 gives 100 and 3pi/2 gives -100, so the value stays between -100 and 100.
			UpdateEventParameter(parameter, 100.0f * Mathf.Cos(angle - (Mathf.PI / 2.0f)));
		}
	}

	/// <summary>
	/// Deactivate stops the event with the same name that Activate played.
	/// </summary>
	private void ExecuteEvent(string audioEvent, EventAction action) {
		// Start the audio event
		if (action == EventAction.Activate) {
			GlobalAudioManager.Instance.PlayEvent(audioEvent);
		}

		// Stop the audio event
		if (action == EventAction.Deactivate) {
			GlobalAudioManager.Instance.StopEvent(audioEvent);
		}
	}

	private void UpdateEventParameter(string param, float value) {
		GlobalAudioManager.Instance.SetParameter(param, value);
	}

	public void PlayLightningStrike(Vector3 strikePosition) {
		GlobalAudioManager.Instance.PlayEvent(m_audioData.LightningStrikeSoundEvent, strikePosition);
	}

	public void PlayLightningFlash(float delay, bool isPrimaryFlash) {
		// The primary flash and later flashes use separate events, and each is passed the given
		// delay.
		string soundEvent = isPrimaryFlash ? m_audioData.PrimaryLightningFlashSoundEvent : m_audioData.SecondaryLightningFlashSoundEvent;
		GlobalAudioManager.Instance.PlayEvent(soundEvent, delay);
	}
}
