/*
 * AI behaviour states; Description attributes give spaced display labels, so PreparingToAct shows
 * as Preparing To Act.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AIBehaviorType
	{
		/// <summary>
		/// None is value 0 and Inactive is 1; values follow declaration order, so inserting a
		/// member renumbers every state after it.
		/// </summary>
		None,
		Inactive,
		Idle,
		Move,
		[Description("Preparing To Act")]
		PreparingToAct,
		[Description("Queued Action")]
		QueuedAction,
		[Description("Knocked Down")]
		KnockedDown,
		Launched,
		Stunned,
		Paralyzed,
		Terrified,
		[Description("Use Object")]
		UseObject,
		Investigate,
		[Description("Consume Potion")]
		ConsumePotion,
		[Description("Pushed Back")]
		PushedBack,
		[Description("Wait For Scene Transition")]
		WaitForSceneTransition,
		[Description("Wait For Clear Path")]
		WaitForClearPath,
		[Description("Wait For Engagement To End")]
		WaitForEngagementToEnd,
		[Description("Wait For Dialogue To End")]
		WaitForDialogueToEnd,
		Unconscious,
		[Description("Hit React")]
		HitReact,
		Reload,
		Attack,
		Cast,
		Flee,
		Dead,
		Pet,
		Patrol,
		Emerge,
		Grabbed,
		Grapple,
		[Description("Flee Combat")]
		FleeCombat,
		[Description("Cinematic Idle")]
		CinematicIdle,
		[Description("Switch Weapon Set")]
		SwitchWeaponSet,
		Jump,
		Standup,
		Pursue,
		/// <summary>
		/// New states belong after this last member so that existing numbers stay stable.
		/// </summary>
		[Description("Move To Waypoint In Combat")]
		MoveToWaypointInCombat
	}
}
