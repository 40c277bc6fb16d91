/*
 * The scripts that the UseObject behaviour's chart calls for the character using a usable (the
 * behaviour's UseObjectParams, which the conditionals of Conditionals\AI\UseObject read): where to
 * stand and how near counts as in range, taken from the usable, each time counting an attempt to get
 * there; the use marked allowed; and the use itself.
 */
using System;
using Game.AI;

namespace Game
{
	public static partial class Scripts
	{
		#region AI use object
		[Script("Set Use Interaction Point", @"Scripts\AI\UseObject")]
		[ScriptParam0("Character", "The character using the usable.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
		public static void SetUseInteractionPoint(Guid objectGuid)
		{
			AIController character = TryGetComponentByGuid<AIController>(objectGuid);
			UseObjectParams useParams = GetCurrentAIParams(objectGuid) as UseObjectParams;
			if (character == null || useParams == null || useParams.Usable == null) return;
			Usable usable = useParams.Usable;
			useParams.SetPosition(usable.GetClosestInteractionPoint(character.transform.position, usable.ArrivalRadius, character.gameObject));
			useParams.SetUsableRadius(usable.UsableRadius);
			useParams.SetRadius(usable.ArrivalRadius);
			useParams.AttemptsToGetInRange++;
		}

		[Script("Set Allowed To Use", @"Scripts\AI\UseObject")]
		[ScriptParam0("Character", "The character using the usable.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
		public static void SetAllowedToUse(Guid objectGuid)
		{
			UseObjectParams useParams = GetCurrentAIParams(objectGuid) as UseObjectParams;
			if (useParams != null) useParams.IsAllowedToUse = true;
		}

		[Script("Use Usable", @"Scripts\AI\UseObject")]
		[ScriptParam0("Character", "The character using the usable.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
		public static void UseUsable(Guid objectGuid)
		{
			UseObjectParams useParams = GetCurrentAIParams(objectGuid) as UseObjectParams;
			if (useParams != null && useParams.Usable != null) useParams.Usable.Use(GetObjectByGuid(objectGuid));
		}
		#endregion
	}
}
