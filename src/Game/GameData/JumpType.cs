/*
 * Jump setting where Default (0) has no label, while CanJump and CantJump read "Yes" and "No".
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum JumpType
	{
		Default,
		[Description("Yes")]
		CanJump,
		[Description("No")]
		CantJump
	}
}
