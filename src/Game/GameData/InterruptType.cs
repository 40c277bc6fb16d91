/*
 * Two playback modes: Interrupt (0, the default) or PlaySimultaneously, labelled "Play
 * Simultaneously".
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum InterruptType
	{
		Interrupt,
		[Description("Play Simultaneously")]
		PlaySimultaneously
	}
}
