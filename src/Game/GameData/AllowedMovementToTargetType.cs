/*
 * Movement allowed toward a target; MoveWithinRange is zero and so the default.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AllowedMovementToTargetType
	{
		[Description("Move Within Range")]
		MoveWithinRange,
		[Description("Will Not Move")]
		WillNotMove,
		[Description("Break Engagement")]
		BreakEngagement
	}
}
