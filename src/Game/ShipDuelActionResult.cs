/*
 * Summarizes one ship duel action: its type, an optional stat breakdown, the movement distance and
 * the damage infos of any attacks it made. The counting methods read the damage info list. The
 * tooltip shows the action's own text and offers each damage info as a child tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;
using Game.UI;

namespace Game
{
	public struct ShipDuelActionResult : IAbilityTooltipContentWithChildren
	{
		public readonly ShipDuelActionType ActionType;
		public readonly StatBreakdown Breakdown;

		public int RemainingTurns;
		public float MovementDistance;

		/// <summary>
		/// Created on the first AddDamageInfo; null means no attacks, and every reader treats it as
		/// empty. Because this is a struct, the list is created on whichever copy is added to, and
		/// copies taken before that keep null.
		/// </summary>
		List<ShipDamageInfo> m_shipDamageInfos;

		public ShipDuelActionResult(ShipDuelActionType actionType)
		{
			ActionType = actionType;
			RemainingTurns = 0;
			Breakdown = null;
			MovementDistance = 0f;

			m_shipDamageInfos = null;
		}

		public ShipDuelActionResult(ShipDuelActionType actionType, StatBreakdown breakdown) : this(actionType)
		{
			Breakdown = breakdown;
		}

		public void AddDamageInfo(ShipDamageInfo info)
		{
			if(m_shipDamageInfos == null)
			{
				// A capacity of 5 is only a sizing hint; the list grows past it.
				m_shipDamageInfos = new List<ShipDamageInfo>( 5 );
			}
			m_shipDamageInfos.Add( info );
		}

		public int GetDamageInfoCount()
		{
			return m_shipDamageInfos != null ? m_shipDamageInfos.Count : 0;
		}

		public int GetDamageInfoHitCount()
		{
			return m_shipDamageInfos == null ? 0 : m_shipDamageInfos.Count( ShipDamageInfo.IsHitLambda );
		}

		public int GetDamageInfoMissCount()
		{
			// Misses are derived: for example, 5 infos with 3 hits give 2 misses.
			return GetDamageInfoCount() - GetDamageInfoHitCount();
		}

		/// <summary>
		/// Misses add nothing because RollDamage leaves their DamageAmount at 0. Example: hull hits
		/// of 5 and 7 plus one miss give 12 for Hull.
		/// </summary>
		public int GetDamageInfoDamageByType(ShipDuelDamageType damageType)
		{
			int result = 0;
			if(m_shipDamageInfos != null)
			{
				foreach(ShipDamageInfo info in m_shipDamageInfos)
				{
					if(info.DamageType == damageType)
					{
						result += info.DamageAmount;
					}
				}
			}
			return result;
		}

		public string GetName( Gender gender )
		{
			return UIShipDuelActionHistoryItem.GetDisplayName( ActionType );
		}

		public SpriteKey GetSpriteIcon()
		{
			return UIShipDuelActionHistoryItem.GetSprite( ActionType );
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			StringBuilder builder = new StringBuilder();
			if(Breakdown != null)
			{
				builder.AppendLine( Breakdown.GetTooltipContent(owner, advancedMode) );
				builder.AppendLine();
			}

			if(MovementDistance != 0)
			{
				builder.Append( '(' );
				// The movement defense bonus is negated before display.
				builder.Append( TextUtils.NumberBonus( -ShipDuelSettingsGameData.Instance.GetMovementDefenseBonus(MovementDistance) ) );
				builder.Append( ' ' );
				builder.Append( GuiStringTable.GetText(GuiStrings.DEFENSE) );
				builder.Append( ')' );
				builder.AppendLine();
			}

			// Only these action types add a line; any other type adds none.
			switch(ActionType)
			{
				case ShipDuelActionType.Hold:
					builder.AppendGuiFormat(GuiStrings.SHIP_DUEL_ACTION_BASE, TextUtils.NumberBonus( ShipDuelSettingsGameData.Instance.HoldAccuracyBonus ) + " " + GuiStringTable.GetText(GuiStrings.ACCURACY) );
					builder.AppendLine();
					break;
				case ShipDuelActionType.TurnStarboard:
				case ShipDuelActionType.TurnPort:
				case ShipDuelActionType.TurnReverse:
					builder.AppendGuiFormat(GuiStrings.SHIP_DUEL_ACTION_BASE, TextUtils.NumberBonus( -ShipDuelSettingsGameData.Instance.TurnDefenseBonus ) + " " + GuiStringTable.GetText(GuiStrings.DEFENSE));
					builder.AppendLine();
					break;
				case ShipDuelActionType.BraceForImpact:
					builder.AppendGuiFormat(GuiStrings.SHIP_DUEL_ACTION_BASE, GuiStringTable.Format(GuiStrings.BRACE_FOR_IMPACT_ACTION_TOOLTIP, TextUtils.RatioAsPercent( ShipDuelSettingsGameData.Instance.BraceForImpactInjuryPreventionChance )) );
					break;
				case ShipDuelActionType.Flee:
					builder.AppendGuiFormat(GuiStrings.SHIP_DUEL_ACTION_BASE, TextUtils.RatioAsPercent( ShipDuelManager.GetFleeChance() ) );
					break;
			}

			return builder.ToString().Trim();
		}

		/// <summary>
		/// Yields each damage info in the order it was added, or nothing when none were added.
		/// </summary>
		public IEnumerable<IAbilityTooltipContent> GetTooltipChildren()
		{
			if(m_shipDamageInfos != null)
			{
				foreach(ShipDamageInfo damageInfo in m_shipDamageInfos)
				{
					yield return damageInfo;
				}
			}
		}
	}
}
