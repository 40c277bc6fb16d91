/*
 * Writes the pending active and passive skill names of the parent-selected character into the
 * attached label, or blanks the label when nothing is selected.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Populates the attached label with the names of the pending character creation skills.")]
    [RequireComponent(typeof(TextMeshPro))]
    public class UICharacterCreationPendingSkillsLabel : UIParentSelectorListener<CharacterCreationCharacter>
    {
        private TextMeshPro m_label;
        
        protected override void NotifySelectionChanged(CharacterCreationCharacter selection)
        {
            base.NotifySelectionChanged(selection);
            
            if (m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }

            if (selection == null)
            {
                m_label.text = string.Empty;
                return;
            }

            // The text is two lines, with the active skill name above the passive one; for
            // example, skills named Slash and Guard show Slash above Guard.
            m_label.text = selection.ActiveSkillSelection.GetDisplayName() + "\n" + selection.PassiveSkillSelection.GetDisplayName();
        }
    }
}
