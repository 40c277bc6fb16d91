/*
 * Game data object that exposes the sound bank named by its attached AudioEventListComponent, and
 * loads or unloads banks on a GameObject's AudioSoundBank. AssignComponentLinks must run before
 * SoundBank is read, because SoundBank reads through the linked component.
 */
using Onyx;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.GameData {
	public class AudioEventListGameData : GameDataObject {
		public const string DataTypeID = "4448ee39-9701-407d-b2ac-238c031d8de9";
		public const string BundleName = "audio";

		private static AudioEventListGameData s_empty;

		public AudioEventListGameData() {
		}
		
		public void LoadBank(GameObject gameObject) {
			LoadBank(gameObject, SoundBank);
		}
		
		/// <summary>
		/// A null or empty bank name does nothing. A missing AudioSoundBank only logs a one-time
		/// design warning, while UnloadBank below skips that case without a warning.
		/// </summary>
		public static void LoadBank(GameObject gameObject, string soundBank) {
			if (string.IsNullOrEmpty(soundBank)) {
				return;
			}
			
			AudioSoundBank audioSoundBank = gameObject.GetComponent<AudioSoundBank>();
			
			if (audioSoundBank != null) {
				audioSoundBank.LoadBank(soundBank);
			} else {
				UIDebug.LogOnceOnlyWarning("GameObject '" + gameObject.name + "' is missing the AudioSoundBank component.", gameObject, UIDebug.Department.Design, 10.0f);
			}
		}
		
		public static void UnloadBank(GameObject gameObject, string soundBank) {
			if (string.IsNullOrEmpty(soundBank)) {
				return;
			}
			
			AudioSoundBank audioSoundBank = gameObject.GetComponent<AudioSoundBank>();
			
			if (audioSoundBank != null) {
				audioSoundBank.UnloadBank(soundBank);
			}
		}

		/// <summary>
		/// Created on first access and then shared by every caller.
		/// </summary>
		public static new AudioEventListGameData Empty {
			get {
				if (s_empty == null) {
					s_empty = new AudioEventListGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		// References
		public AudioEventListComponent AudioEventListComponent { get; private set; }

		// Properties
		public string SoundBank {
			get {
				return AudioEventListComponent.SoundBank;
			}
		}

		public override void AssignComponentLinks() {
			base.AssignComponentLinks();

			// Falling back to the shared empty component keeps SoundBank from dereferencing null
			// when the object has no such component.
			AudioEventListComponent = GetComponent(typeof(AudioEventListComponent)) as AudioEventListComponent;
			if (AudioEventListComponent == null) {
				AudioEventListComponent = AudioEventListComponent.Empty;
			}
		}
	}
}
