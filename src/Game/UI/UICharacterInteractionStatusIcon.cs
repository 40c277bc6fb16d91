/*
 * Sets the attached UISprite and tooltip to flag a party member who is busy in a scripted
 * interaction or out of range of the active one, and hides both otherwise. Reload runs on each
 * selection change and is public, so it can also be called directly. It caches its components on
 * first use and finds the parent selector again before reading the selection.
 */
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Shows whether the selected party member is busy or out of range of the active scripted interaction.
    /// </summary>
    [RequireComponent(typeof(UISprite))]
    public class UICharacterInteractionStatusIcon : UIParentSelectorListener<CharacterStats>
    {

        UISprite m_sprite;

        UIActionBarTooltipTrigger m_tooltip;

        const string AvailableSprite = "SI_Character_Available";
        const string BusySprite = "SI_Character_Busy";
        const string SelectedSprite = "SI_Character_Selected";
        const string UnavailableSprite = "SI_Character_Unavailable";

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            Reload();
        }
        public void Reload()
        {
            if(m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            if(m_tooltip == null)
            {
                m_tooltip = GetComponent<UIActionBarTooltipTrigger>();
            }
            // The tooltip is enabled up front so both visible branches show it; only the hidden
            // branch turns it off.
            m_tooltip.enabled = true;
            // Finding the parent again here keeps a direct Reload call tied to the current
            // selector.
            FindParent();

            PartyMember partyMember = ComponentUtils.GetComponent<PartyMember>(ParentSelector.SelectedObject);

            // Busy takes priority over range, so a busy member gets the busy icon even when out of
            // range.
            if (partyMember != null && partyMember.IsBusyInScriptedInteraction)
            {
                m_sprite.spriteName = BusySprite;
                m_sprite.alpha = 1;
                m_tooltip.SetText(StringTableType.Gui, 1759);
            }
            else if (ScriptedInteraction.ActiveInteraction != null && !ScriptedInteraction.ActiveInteraction.IsPartyMemberInRange(partyMember))
            {
                m_sprite.spriteName = UnavailableSprite;
                m_sprite.alpha = 1;
                m_tooltip.SetText(StringTableType.Gui, 2569);
            }
            else
            {
                // Alpha 0 hides the icon and leaves its sprite name unchanged.
                m_sprite.alpha = 0;
                m_tooltip.enabled = false;
            }
        }
    }
}
