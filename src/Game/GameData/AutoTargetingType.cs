/*
 * Auto-targeting choices; Count equals 4, the number of real choices.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AutoTargetingType
	{
		Hostile,
		[Description("Ally Not Self")]
		AllyNotSelf,
		Self,
		Ally,
		Count
	}
}
