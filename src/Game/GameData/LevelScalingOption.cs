/*
 * Level scaling modes: None (0), CritPath labelled "Crit Path", and All.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum LevelScalingOption
	{
		None,
		[Description("Crit Path")]
		CritPath,
		All
	}
}
