/*
 * Draws one background row of the ability tree for a single power level. The label shows the level
 * as a Roman numeral, and the reached, current, unreached and locked states choose the visible
 * backgrounds and marker, the label colour, the stripe colour and the tooltip text.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
	public class UICharacterCreationAbilityTreeBackgroundRow : OnyxBehavior
	{
		public UnityEngine.Color ColorA;
		public UnityEngine.Color ColorB;
		public UnityEngine.Color CurrentPowerLevelColor;
		public UnityEngine.Color DisabledColorA;
		public UnityEngine.Color DisabledColorB;
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Cached once and may be null, so every colour change checks it first.
			m_labelColor = m_label.GetComponent< UIFetchColor >();
		}
		
		public void Set( int powerLevel, int currentPowerLevel, bool newPowerLevel, bool powerLevelLocked, bool isMulticlassed, int classLevel )
		{
			m_label.text = RomanNumeral.Convert( powerLevel );

			UIActionBarTooltipTrigger tooltipTrigger = m_newPowerLevel.GetComponent< UIActionBarTooltipTrigger >();
			// Every marker and background is hidden first, so a reused row keeps nothing from an
			// earlier call and at most one state background ends up shown.
			tooltipTrigger.enabled = false;
			m_newPowerLevel.gameObject.SetActive( false );
			m_powerLevelBackground.gameObject.SetActive( false );
			m_newPowerLevelBackground.gameObject.SetActive( false );
			m_unreachedPowerLevelBackground.gameObject.SetActive( false );
			m_lockedBackground.gameObject.SetActive( false );
			m_powerLevelLocked.gameObject.SetActive( false );

			if( powerLevel == currentPowerLevel )
			{
				if( newPowerLevel )
				{
					// The tooltip on the new-level marker works only when the level was just
					// gained, but the marker shows either way.
					tooltipTrigger.enabled = true;
				}
				
				if( m_labelColor != null )
				{
					m_labelColor.SetColor( PresetColor.Dark );
				}
				m_newPowerLevel.gameObject.SetActive( true );
				m_newPowerLevelBackground.gameObject.SetActive( true );
			}
			else if( powerLevel > currentPowerLevel )
			{
				if( m_labelColor != null )
				{
					m_labelColor.SetColor( PresetColor.ParchmentGreenFill );
				}
				m_unreachedPowerLevelBackground.gameObject.SetActive( true );
			}
			else if( powerLevel > 0 )
			{
				// Reached rows above 0 land here, while row 0 below the current level gets no
				// label colour and no state background.
				if( m_labelColor != null )
				{
					m_labelColor.SetColor( PresetColor.Cream );
				}
				m_powerLevelBackground.gameObject.SetActive( true );
			}

			// Odd and even rows alternate, and the disabled pair is used above the current level:
			// with current level 3, row 3 gets ColorA and row 4 gets DisabledColorB.
			if( (powerLevel % 2) == 1 )
			{
				m_background.color = powerLevel <= currentPowerLevel ? ColorA : DisabledColorA;
			}
			else
			{
				m_background.color = powerLevel <= currentPowerLevel ? ColorB : DisabledColorB;
			}

			if( powerLevelLocked )
			{
				m_lockedBackground.gameObject.SetActive( true );
				m_powerLevelLocked.gameObject.SetActive( true );
			}

			// Row 0 and rows with no tooltip assigned keep their text unchanged. Locked multiclass
			// rows get a fixed text, and the others get a format filled with the numeral and the
			// character level that reaches it.
			if ( (powerLevel > 0) && (bool) m_powerLevelTooltip )
			{
				if ( isMulticlassed )
				{
					if ( powerLevelLocked )
					{
						m_powerLevelTooltip.SetText( GuiStringTable.GetText( 4276 ) );
					}
					else
					{
						m_powerLevelTooltip.SetText( string.Format( GuiStringTable.GetText( 4705 ), RomanNumeral.Convert( powerLevel ), classLevel ) );
					}
				}
				else
				{
					m_powerLevelTooltip.SetText( string.Format( GuiStringTable.GetText( 4701 ), RomanNumeral.Convert( powerLevel ), classLevel ) );
				}
			}
		}

		[UnityEngine.SerializeField] TMPro.TextMeshPro m_label = null;
		[UnityEngine.SerializeField] UIWidget m_background = null;
		[UnityEngine.SerializeField] UIWidget m_newPowerLevel = null;
		[UnityEngine.SerializeField] UIWidget m_powerLevelLocked = null;
		[UnityEngine.SerializeField] UIWidget m_lockedBackground = null;
		[UnityEngine.SerializeField] UIWidget m_powerLevelBackground = null;
		[UnityEngine.SerializeField] UIWidget m_newPowerLevelBackground = null;
		[UnityEngine.SerializeField] UIWidget m_unreachedPowerLevelBackground = null;
		[UnityEngine.SerializeField] UIActionBarTooltipTrigger m_powerLevelTooltip = null;

		UIFetchColor m_labelColor = null;
	}
}
