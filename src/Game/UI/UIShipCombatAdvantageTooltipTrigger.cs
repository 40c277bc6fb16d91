/*
 * Supplies the hover tooltip that explains duel advantage. The tooltip shows each captain's
 * advantage value with its breakdown, followed by the Advantage glossary text. On enable the
 * trigger installs a content object built from the serialized glossary reference. That content
 * rebuilds its text from ShipDuelManager's current state each time the tooltip asks for it. Name
 * and icon come straight from the glossary entry.
 */
using Game.GameData;
using Onyx;
using System.Text;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip( "Shows an advantage breakdown tooltip when hovered." )]
	public class UIShipCombatAdvantageTooltipTrigger : UITooltipContentTrigger
	{
		private class AdvantageTooltipContent : IAbilityTooltipContent
		{
			private readonly GlossaryEntryGameData AdvantageGlossary;
			/// <summary>
			/// Reused across calls and cleared at the start of each build.
			/// </summary>
			private StringBuilder m_stringBuilder = new StringBuilder();

			public AdvantageTooltipContent( GlossaryEntryGameData advantageGlossary )
			{
				AdvantageGlossary = advantageGlossary;
			}

			public string GetName( Gender gender )
			{
				return AdvantageGlossary.GetName( gender );
			}

			public SpriteKey GetSpriteIcon()
			{
				return AdvantageGlossary.GetSpriteIcon();
			}

			public string GetTooltipContent( GameObject owner, bool advancedMode )
			{
				m_stringBuilder.Clear();
				ShipDuelState state = ShipDuelManager.Instance.CurrentState;

				// The breakdown is passed into GetAdvantageValue, and the returned total is stored
				// on it before it is formatted.
				StatBreakdown playerBreakdown = new StatBreakdown( StringTableType.Gui, 3229 );
				playerBreakdown.OverrideBaseValueString = GuiStringTable.GetText( 426 );
				playerBreakdown.Total = state.Player.GetAdvantageValue( playerBreakdown );
				m_stringBuilder.Append( state.Player.Configuration.GetCaptainName() );
				m_stringBuilder.Append( ": " );
				// Each participant gets one line in the form "Captain: breakdown", with the player
				// first and the opponent second.
				m_stringBuilder.AppendLine( playerBreakdown.GetString( GuiStringTable.Comma(), true ) );

				StatBreakdown opponentBreakdown = new StatBreakdown( StringTableType.Gui, 3229 );
				opponentBreakdown.OverrideBaseValueString = GuiStringTable.GetText( 426 );
				opponentBreakdown.Total = state.Opponent.GetAdvantageValue( opponentBreakdown );
				m_stringBuilder.Append( state.Opponent.Configuration.GetCaptainName() );
				m_stringBuilder.Append( ": " );
				m_stringBuilder.AppendLine( opponentBreakdown.GetString( GuiStringTable.Comma(), true ) );
				// A blank line separates the two captain lines from the glossary description.
				m_stringBuilder.AppendLine();
				m_stringBuilder.Append( AdvantageGlossary.GetTooltipContent( owner, advancedMode ) );

				return m_stringBuilder.ToString();
			}
		}

		[Tooltip( "The glossary entry for Advantage." )]
		[SerializeField]
		private GlossaryEntryGameDataReference m_advantageGlossary = new GlossaryEntryGameDataReference();

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// A fresh content object is installed on every enable, reading the glossary data as it
			// stands at that moment.
			SetTooltipContent( new AdvantageTooltipContent( m_advantageGlossary.Data ) );
		}
	}
}
