using UnityEngine;
using Game.GameData;

namespace Onyx
{
	/// <summary>
	/// Manage loading/playing back music.
	/// </summary>
	public class GlobalMusicManager : SingletonBehavior<GlobalMusicManager>
	{
		public Game.GameData.AudioManagerSettingsGameDataReference settingsData = new Game.GameData.AudioManagerSettingsGameDataReference();
		#region Post Music

		/// <summary>
		/// Post the attached music event with a callback
		/// </summary>
		/// <param name="sourceObject">The sound emitter object</param>
		/// <param name="callbackType">The callback objects to listen to</param>
		/// <param name="callback">The callback delegate</param>
		public void PostGlobalMusicEvent(GameObject sourceObject, uint callbackTypes, AkCallbackManager.EventCallback callback)
		{
			AkSoundEngine.PostEvent(settingsData.GlobalMusicEvent, sourceObject,
				callbackTypes, callback, null);
		}
		#endregion

		#region D& D Music
		/// <summary>
		/// Play the music none state (will also stop the music)
		/// </summary>
		public void PlayNone ()
		{
			PlayMusic("None");
		}

		public void PlayMusic(string switchState)
		{
			GlobalAudioManager.Instance.SetState(settingsData.GlobalMusicStateGroup, switchState);
		}
		#endregion
	}
}
