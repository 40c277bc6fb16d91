/*
 * Shows the active and maximum crew counts of the ship picked by the nearest parent ship selector
 * as a ticking number label.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UIShipCrewCountGetter : UITickerNumber
    {
        // Members
        private ISelectAnObject<ShipConfiguration> m_parentSelector = null;
        /// <summary>
        /// Updated to the max each time the text renders; starting at -1 differs from the 0
        /// reported with no ship selected, so the first update renders then too.
        /// </summary>
        private float m_lastMaxCrew = -1;

        // Permit toggling "MaxSupply"
        [Tooltip( "Include the maximum value?" )]
        public bool IncludeMax = true;

        [Tooltip( "Set to true if there should be a line break between the current and max supply." )]
        public bool LineBreak;

        public override float CurrentValue
        {
            get
            {
                // Both values read 0 while the selector has no ship; the selector is looked up
                // once in OnyxAwake.
                return ( m_parentSelector.SelectedObject == null ) ? 0 : m_parentSelector.SelectedObject.GetActiveCrewCount();
            }
        }

        public float MaxValue
        {
            get
            {
                return ( m_parentSelector.SelectedObject == null ) ? 0 : m_parentSelector.SelectedObject.GetMaxCrewCount();
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_parentSelector = UIWindowManager.FindParentISelectAnObject<ShipConfiguration>(this.transform);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // Re-renders when capacity alone changes, since the max is only captured inside
            // UpdateText.
            if (m_lastMaxCrew != this.MaxValue)
            {
                this.UpdateText();
            }
        }

        protected override void UpdateText()
        {
            m_lastMaxCrew = MaxValue;
            
            if( IncludeMax )
            {
                // With LineBreak set, the newline is prepended to the max argument of string 451,
                // not to the current value.
                m_label.text = GuiStringTable.Format( 451, DisplayedValue.ToStringObfuscate( "#0" ), ( LineBreak ? "\n" : string.Empty ) + m_lastMaxCrew.ToStringObfuscate( "#0" ) );
            }
            else
            {
                m_label.text = DisplayedValue.ToStringObfuscate( "#0" );
            }
        }
    }
}
