/*
 * Serializable settings for one voice-bank clip: the clip name, a range of playback volumes, and
 * how often the line plays for its action. RandomVolume picks a value in the volume range
 * inclusively.
 */
using UnityEngine;

[System.Serializable]
public class VOBankClip {
    /// <summary>
	/// Set which clips come from when playing a vo bank
	/// </summary>
	[ResourcesAudioClipProperty]
	public string clip;

	/// <summary>
	/// The lowest random volume the voice line will play at, the higher of the two is used
	/// </summary>
	[Range(0, 1)]
	public float MinVolume = 1;

	/// <summary>
	/// The highest random volume the voice line will play at, the higher of the two is used
	/// </summary>
	[Range(0, 1)]
	public float MaxVolume = 1;
	/// <summary>
	/// Sets the frequency the clip will play. This makes it posible to randomnize the VO banks so the player does not get to the same lines all the time.
	/// </summary>
	[Range(0, 1)]
	[Tooltip("What percentage of the time will this voice line trigger for the action")]
	public float PlayFrequency = 1;

	public float RandomVolume {
		get {
			// Each read draws a new value, so read once and keep the result when the same volume
			// must be used twice.
			return OEIRandom.RangeInclusive(MinVolume, MaxVolume);
		}
	}
}
