/*
 * Shows the selected subclass's display name through a DatabaseStringLabel, picking the gendered
 * form from whichever character the parent selectors expose. FindParent subscribes to the nearest
 * subclass selector before the base class wires up the character selectors. Each subclass change
 * simply reruns ReloadCharacter.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Displays the Display Name of the selected Character Class.")]
    [RequireComponent(typeof(DatabaseStringLabel))]
    public class UICharacterSubclassDisplayNameGetter : UIParentCharacterSelectorListener
    {
        private DatabaseStringLabel m_label;
        private ISelectAnObject<CharacterSubClassGameData> m_parentSubclassSelector;

        /// <summary>
        /// The subclass selector is subscribed first, then the base class finds the character
        /// selectors; both kinds of change end in ReloadCharacter.
        /// </summary>
        public override void FindParent()
        {
            UIParentSelectorListener<CharacterSubClassGameData>.FindAndSubscribe(ref m_parentSubclassSelector, transform, OnSelectedCharacterSubclassChanged);

            base.FindParent();
        }

        private void OnSelectedCharacterSubclassChanged()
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

            // Neuter is the fallback when no character is selected. A live character takes
            // priority over a character-creation one, whose gender needs an explicit cast to
            // Gender.
            Gender gender = Gender.Neuter;
            if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                gender = ParentInstanceSelector.SelectedObject.Gender;
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                gender = (Gender)ParentCreationSelector.SelectedObject.Gender;
            }

            if (m_parentSubclassSelector != null && m_parentSubclassSelector.SelectedObject != null)
            {
                // Nothing is written when no subclass is selected, so the label keeps its previous
                // text.
                m_label.SetString(m_parentSubclassSelector.SelectedObject.CharacterSubClassComponent.DisplayNameStringTable, m_parentSubclassSelector.SelectedObject.DisplayName, gender);
            }
        }

        /// <summary>
        /// Removes the handler added in FindParent and clears the reference before the base
        /// teardown runs.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (m_parentSubclassSelector != null)
            {
                m_parentSubclassSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectedCharacterSubclassChanged);
                m_parentSubclassSelector = null;
            }

            base.OnyxDestroy();
        }
    }
}
