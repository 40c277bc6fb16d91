/*
 * Shows the selected character's initiative in the attached TextMeshPro, but only while tactical
 * mode is on. The selection is stored when it changes and polled every frame from OnyxUpdate.
 * UpdateText hides the label outside tactical mode. It rewrites the text only when the initiative
 * differs from the last value written or the label is empty.
 */
using TMPro;
using UnityEngine;
namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UICharacterGetInitiative : UIParentSelectorListener<CharacterStats>
    {
        TextMeshPro m_Label;
        CharacterStats m_selectedStats;
        /// <summary>
        /// Last initiative value written to the label, used to skip rewriting unchanged text each
        /// frame.
        /// </summary>
        float m_LastKnownInitative = 0;
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            UpdateText(false);

        }
        void UpdateText(bool force)
        {
            if (m_Label == null)
            {
                m_Label = GetComponent<TextMeshPro>();
            }
            // Only show the label while tactical mode is enabled
            m_Label.alpha = !TacticalModeManager.IsTacticalModeEnabled?0 :1;
            // A hidden label returns before the initiative is calculated.
            if(m_Label.alpha <= 0)
            {
                return;
            }

            if (m_selectedStats == null)
            {
                return;
            }

            float Initiative = m_selectedStats.CalculateInitiative(null);

            bool numbersAllowedToBeDisplayed = true;

            // An empty label always gets written, so the first value appears even when it equals
            // the starting value of 0.
            if (!force && Initiative == m_LastKnownInitative && !string.IsNullOrEmpty(m_Label.text))
            {
                return;
            }
            string textAsString;

            if (numbersAllowedToBeDisplayed)
            {
                textAsString = Initiative.ToStringObfuscate("#0.#");
            }
            else
            {
                textAsString = GuiStringTable.GetText(1980);
            }


            m_Label.text = textAsString;
            m_LastKnownInitative = Initiative;

        }
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            // Stores the selection for the per-frame poll. Passing false keeps the existing text
            // if the value is unchanged.
            m_selectedStats = selection;
            UpdateText(false);
        }
    }

}
