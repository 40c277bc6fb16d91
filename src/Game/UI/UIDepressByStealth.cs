/*
 * Each update keeps this object's button pressed exactly while Stealth reports every selected
 * party member in stealth mode.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [ClassTooltip ("Forces the attached button down when all selected party members are in stealth mode.")]
    public class UIDepressByStealth : OnyxBehavior
    {
        private UIMultiSpriteImageButton m_button;

        protected override void OnyxStart ()
        {
            base.OnyxStart ();
            m_button = GetComponent<UIMultiSpriteImageButton> ();
        }

        protected override void OnyxUpdate ()
        {
            base.OnyxUpdate ();
            // There is no player check here, so Stealth alone decides the result when nobody is
            // selected.
            m_button.SetOverridePressed (Stealth.AllSelectedPartyMembersInStealthMode (), false);
        }
    }
}
