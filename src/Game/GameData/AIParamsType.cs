/*
 * AI parameter kinds with spaced Description labels, numbered independently of AIBehaviorType.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AIParamsType
	{
		None,
		Position,
		[Description("Game Object")]
		GameObject,
		[Description("Position Radius")]
		PositionRadius,
		[Description("Game Object Radius")]
		GameObjectRadius,
		/// <summary>
		/// PreparingToAct is 5 here but 4 in AIBehaviorType, so an integer cast between the two
		/// enums lands on the wrong member; the same holds for other shared names.
		/// </summary>
		[Description("Preparing To Act")]
		PreparingToAct,
		Action,
		Timer,
		[Description("Use Object")]
		UseObject,
		Investigate,
		[Description("Pushed Back")]
		PushedBack,
		[Description("Usable With Party Markers")]
		UsableWithPartyMarkers,
		[Description("Wait For Dialogue To End")]
		WaitForDialogueToEnd,
		[Description("Wait For Clear Path")]
		WaitForClearPath,
		Flee,
		Move,
		Emerge,
		Grabbed,
		[Description("Status Effect")]
		StatusEffect,
		Cower,
		[Description("Townie Schedule")]
		TownieSchedule,
		[Description("Flee Combat")]
		FleeCombat,
		Patrol,
		[Description("Wait Duration")]
		WaitDuration,
		[Description("Follow Schedule")]
		FollowSchedule,
		Jump,
		Terrified,
		Pursue
	}
}
