/*
 * Explains why a ship duel action is unavailable. It reads the participant and the action type,
 * finds that participant's ship in the current duel state, and maps the ship's cannon or movement
 * blocking reason to a GUI string. An empty tag means no known reason, and GetShowIfUnqualified
 * uses this to decide whether an unqualified option is still shown.
 */
using System;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ShipDuelActionAttribute : ConditionalDisplayAttribute
	{
		public readonly string ParamParticipantName;

		public readonly string ParamActionName;

		public ShipDuelActionAttribute(string participantParamName, string actionParamName)
		{
			this.ParamParticipantName = participantParamName;
			this.ParamActionName = actionParamName;
		}

		public override bool GetShowIfUnqualified(ConditionalCall call)
		{
			// Builds the whole tag only to test it, so an unqualified option shows only when a
			// blocking reason can be named.
			return !string.IsNullOrEmpty(this.GetTag(call));
		}

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			ShipDuelParticipant participant = this.GetParameterValue<ShipDuelParticipant>(call, this.ParamParticipantName);
			GameData.ShipDuelActionType actionType = this.GetParameterValue<GameData.ShipDuelActionType>(call, this.ParamActionName);
			// Reads the live duel state from the ShipDuelManager singleton, so the tag reflects
			// the ship's condition at the moment it is asked for.
			ShipState ship = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(participant);
			switch (actionType)
			{
            case GameData.ShipDuelActionType.FireCannons:
				// Cannon reasons other than the three listed fall through to an empty tag.
				switch (ship.GetMinimumCannonNotReadyReason())
				{
				case CannonNotReadyReason.Reloading:
					return GuiStringTable.GetText(4555);
				case CannonNotReadyReason.NoCannoneer:
					return GuiStringTable.GetText(4556);
				case CannonNotReadyReason.InsufficientAmmo:
					return GuiStringTable.GetText(4557);
				}
				return string.Empty;
            case GameData.ShipDuelActionType.SailFull:
            case GameData.ShipDuelActionType.SailHalf:
            case GameData.ShipDuelActionType.TurnStarboard:
            case GameData.ShipDuelActionType.TurnPort:
            case GameData.ShipDuelActionType.TurnReverse:
				// The five sail and turn actions share one reason lookup, which is given the
				// action type; reasons other than these three give an empty tag.
				switch (ship.GetWhyCannotMoveReason(actionType))
				{
				case ShipCannotMoveReason.NoDeckhand:
					return GuiStringTable.GetText(4559);
				case ShipCannotMoveReason.NoHelmsman:
					return GuiStringTable.GetText(4560);
				case ShipCannotMoveReason.SailsDestroyed:
					return GuiStringTable.GetText(4561);
				}
				return string.Empty;
			}
			return string.Empty;
		}

		public override Conversation.PlayerResponseDisplayStyle GetResponseTextDisplayStyle()
		{
			return Conversation.PlayerResponseDisplayStyle.WithQualifiersShowText;
		}
	}
}
