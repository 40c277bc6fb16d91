/*
 * When achievements are checked; OnValueChange is zero and the default.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AchievementCheckFlag
	{
		[Description("On Value Change")]
		OnValueChange,
		[Description("End Game Only")]
		EndGameOnly
	}
}
