/*
 * Clears the attached database string label when the parent selector has no character selected.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Populates the attached label with the name of the pending character creation class.")]
    [RequireComponent(typeof(DatabaseStringLabel))]
    public class UICharacterCreationPendingClassLabel : UIParentSelectorListener<CharacterCreationCharacter>
    {
        private DatabaseStringLabel m_label;
        
        protected override void NotifySelectionChanged(CharacterCreationCharacter selection)
        {
            base.NotifySelectionChanged(selection);

            // The label is looked up on the first notification rather than at startup.
            // RequireComponent makes sure the component is present on this object.
            if (m_label == null)
            {
                m_label = GetComponent<DatabaseStringLabel>();
            }

            if (selection == null)
            {
                m_label.Clear();
                return;
            }
        }
    }
}
