/*
 * Shows the selected character class's display name through a DatabaseStringLabel, choosing the
 * gendered form from the character the parent selectors expose. A change of class and a change of
 * character both reach ReloadCharacter, which rebuilds the text each time.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Displays the Display Name of the selected Character Class.")]
    [RequireComponent(typeof(DatabaseStringLabel))]
    public class UIClassDisplayNameGetter : UIParentCharacterSelectorListener
    {
        private DatabaseStringLabel m_label;
        private ISelectAnObject<CharacterClassGameData> m_parentClassSelector;

        /// <summary>
        /// The class selector is found and subscribed before the base class searches for the
        /// character selectors.
        /// </summary>
        public override void FindParent()
        {
            UIParentSelectorListener<CharacterClassGameData>.FindAndSubscribe(ref m_parentClassSelector, transform, OnSelectedCharacterClassChanged);

            base.FindParent();
        }

        private void OnSelectedCharacterClassChanged()
        {
            ReloadCharacter();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            if (m_label == null)
            {
                m_label = ResourceManager.GetOrAddComponent<DatabaseStringLabel>(gameObject);
            }

            // A live character is checked before a character-creation one; with neither selected,
            // the neuter form is used.
            Gender gender = Gender.Neuter;
            if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                gender = ParentInstanceSelector.SelectedObject.Gender;
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                gender = (Gender)ParentCreationSelector.SelectedObject.Gender;
            }

            // With no class selected, the label keeps whatever it showed last.
            if (m_parentClassSelector != null && m_parentClassSelector.SelectedObject != null)
            {
                m_label.SetString(m_parentClassSelector.SelectedObject.CharacterClassComponent.DisplayNameStringTable, m_parentClassSelector.SelectedObject.DisplayName, gender);
            }
        }

        /// <summary>
        /// Unsubscribes and clears the reference, so the selector stops calling into this destroyed
        /// component.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (m_parentClassSelector != null)
            {
                m_parentClassSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectedCharacterClassChanged);
                m_parentClassSelector = null;
            }

            base.OnyxDestroy();
        }
    }
}
