/*
 * Toggles two optional GameObjects according to whether the parent-selected character has a Player
 * component, showing one and hiding the other.
 */
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Switches GameObjects on or off based on whether the player is the parent selection.")]
    public class UIEnableIfPlayer : UIParentSelectorListener<CharacterStats>
    {
        [SerializeField] private GameObject m_playerContent;
        [SerializeField] private GameObject m_nonPlayerContent;

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
                
            // Unity's object-to-bool conversion turns a missing Player component into false.
            bool isPlayer = ComponentUtils.GetComponent<Player>(selection);
            if (m_playerContent)
            {
                m_playerContent.SetActive(isPlayer);
            }
            if (m_nonPlayerContent)
            {
                m_nonPlayerContent.SetActive(!isPlayer);
            }
        }
    }
}
