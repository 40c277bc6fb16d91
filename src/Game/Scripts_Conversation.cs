/*
 * The scripts that conversation answers call: the player ship's duel actions (the answer's window,
 * UIShipStatusManager, chooses the cannons and the crew's posts first) and the duel's own steps
 * (begin, turns, the opponent's move, surrender, end), the interaction's choice of
 * a party member (the interaction window specifies the one the player picks), the quest step, and
 * the changes of a faction's reputation and of a companion's relationships.
 */
using System;
using Game.GameData;
using Onyx;

namespace Game
{
	public static partial class Scripts
	{
		#region Ship duel
		[Script("Player Ship Action", @"Scripts\Ship Duel")]
		[ScriptParam0("Action", "What the player's ship does this turn.", ShipDuelActionType.Hold)]
		public static void PlayerShipAction(ShipDuelActionType action)
		{
			SingletonBehavior<ShipDuelManager>.Instance.DoAction(ShipDuelParticipant.Player, action);
		}

		[Script("Player Ship Action Fire Cannons", @"Scripts\Ship Duel")]
		public static void PlayerShipActionFireCannons()
		{
			ShipDuelManager duel = SingletonBehavior<ShipDuelManager>.Instance;
			var action = new ShipDuelActionKey(ShipDuelActionType.FireCannons);
			// The cannons of the side that faces the other ship, as the ship status window has them checked.
			action.SetFireCannonsFromUI(ShipDuelManager.GetCannonSlotForBearing(duel.GetShipState(ShipDuelParticipant.Player).BearingToOther));
			duel.DoAction(ShipDuelParticipant.Player, action);
		}

		[Script("Player Ship Action Report", @"Scripts\Ship Duel")]
		public static void PlayerShipActionReport()
		{
			// The crew's new posts are already set in the ship status window.
			SingletonBehavior<ShipDuelManager>.Instance.DoAction(ShipDuelParticipant.Player, ShipDuelActionType.Report);
		}

		[Script("Begin Ship Duel", @"Scripts\Ship Duel")]
		[ScriptParam0("Captain", "The captain whose ship the player fights.", "", BrowserType.GameData)]
		public static void BeginShipDuel(Guid captainGuid)
		{
			SingletonBehavior<ShipDuelManager>.Instance.BeginShipDuel(GetGameDataByGuid<ShipCaptainGameData>(captainGuid));
		}

		[Script("Ship Duel Advance Turn", @"Scripts\Ship Duel")]
		public static void ShipDuelAdvanceTurn()
		{
			SingletonBehavior<ShipDuelManager>.Instance.AdvanceTurn();
		}

		[Script("Ship Duel AI Action", @"Scripts\Ship Duel")]
		public static void ShipDuelAIAction()
		{
			// The opponent's move is chosen on the AI's own thread.
			ShipDuelManager.BlockForAIThread();
			SingletonBehavior<ShipDuelManager>.Instance.DoAction(ShipDuelParticipant.Opponent, ShipDuelManager.AIAction);
		}

		[Script("Ship Duel Continue Ongoing Action", @"Scripts\Ship Duel")]
		[ScriptParam0("Target", "Participant whose action goes on.", ShipDuelParticipant.Player)]
		public static void ShipDuelContinueOngoingAction(ShipDuelParticipant participant)
		{
			SingletonBehavior<ShipDuelManager>.Instance.ContinueOngoingAction(participant);
		}

		[Script("Show Ship SI Image", @"Scripts\Ship Duel")]
		public static void ShowShipSIImage()
		{
			SingletonBehavior<ShipDuelManager>.Instance.ShowShipSIImage();
		}

		[Script("Ship Duel Surrender", @"Scripts\Ship Duel")]
		public static void ShipDuelSurrender()
		{
			SingletonBehavior<ShipDuelManager>.Instance.DeductSurrenderCost();
		}

		[Script("End Ship Duel", @"Scripts\Ship Duel")]
		public static void EndShipDuel()
		{
			SingletonBehavior<ShipDuelManager>.Instance.EndCombatEncounter();
		}
		#endregion

		#region Interaction
		[Script("Interaction Select Party Member", @"Scripts\Interaction")]
		[ScriptParam0("Specify Index", "The index of the oei_specified GUID to store the selected character in.", 0)]
		public static void InteractionSelectPartyMember(int specifyIndex)
		{
			// The window specifies the member the player picked; reached without it, the first member free for the interaction.
			if (InstanceID.GetObjectByID(SpecialCharacterInstanceID.GetSpecialGUID(SpecialCharacterInstanceID.SpecialCharacterInstance.Specified0 + specifyIndex)) != null) return;
			foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
			{
				if (ScriptedInteraction.IsPartyMemberAvailable(ScriptedInteraction.ActiveInteraction, member))
				{
					SpecifyCharacter(InstanceID.GetObjectID(member.gameObject), specifyIndex);
					return;
				}
			}
		}
		#endregion

		#region Quests, reputation and relationships
		[Script("Advance Quest", @"Scripts\Quest")]
		[ScriptParam0("Quest", "The quest to start (when it has not begun) and move on.", "", BrowserType.Quest)]
		public static void AdvanceQuest(Guid questGuid)
		{
			if (QuestManager.Instance != null) QuestManager.Instance.AdvanceQuest(questGuid);
		}

		[Script("Change Reputation", @"Scripts\Faction")]
		[ScriptParam0("Faction", "The faction whose reputation changes.", "", BrowserType.GameData)]
		[ScriptParam1("Axis", "Which side of the reputation grows.", Axis.Positive)]
		[ScriptParam2("Strength", "How much.", "", BrowserType.GameData)]
		public static void ChangeReputation(Guid factionGuid, Axis axis, Guid strengthGuid)
		{
			if (ReputationManager.Instance != null)
				ReputationManager.Instance.AddReputation(GetGameDataByGuid<FactionGameData>(factionGuid), axis, GetGameDataByGuid<ChangeStrengthGameData>(strengthGuid));
		}

		[Script("Change Player Relationship", @"Scripts\Companion")]
		[ScriptParam0("Companion", "The companion whose relationship with the player changes.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Axis", "Which way it moves.", Axis.Positive)]
		[ScriptParam2("Strength", "How much.", "", BrowserType.GameData)]
		public static void ChangePlayerRelationship(Guid companionGuid, Axis axis, Guid strengthGuid)
		{
			CompanionAttitude attitude = PartyManager.Instance.Attitude(CompanionManager.GetCompanionData(companionGuid));
			if (attitude != null) attitude.AddPlayerRelationship(GetGameDataByGuid<ChangeStrengthGameData>(strengthGuid).RelationshipValue, axis);
		}

		[Script("Change Companion Relationship", @"Scripts\Companion")]
		[ScriptParam0("Companion", "The companion whose relationship changes.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Towards", "The companion it is towards.", "", BrowserType.ObjectGuid)]
		[ScriptParam2("Axis", "Which way it moves.", Axis.Positive)]
		[ScriptParam3("Strength", "How much.", "", BrowserType.GameData)]
		public static void ChangeCompanionRelationship(Guid companionGuid, Guid towardsGuid, Axis axis, Guid strengthGuid)
		{
			CompanionAttitude attitude = PartyManager.Instance.Attitude(CompanionManager.GetCompanionData(companionGuid));
			if (attitude != null) attitude.AddRelationship(CompanionManager.GetCompanionData(towardsGuid), GetGameDataByGuid<ChangeStrengthGameData>(strengthGuid).RelationshipValue, axis);
		}
		#endregion
	}
}
