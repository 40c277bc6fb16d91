/*
 * Holds the sound category for the puck slider required on this object.
 */
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UIPuckSlider))]
	public class UIOptionsVolumeSlider : MonoBehaviour
	{
		public GameAudioManager.SoundCategory Category;
	}
}
