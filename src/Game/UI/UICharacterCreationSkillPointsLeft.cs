/*
 * Shows how many skill picks remain, as 1 or 0, and refreshes only on signals carrying the Skill
 * flag.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Indicates the skill points remaining in the skill selection pane.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    public class UICharacterCreationSkillPointsLeft : UICharacterCreationElement
    {
        private TextMeshPro m_label;
        public bool ShowPassive;
        public bool ShowActive = true;

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            if ((type & CharacterCreationValueType.Skill) == 0)
            {
                return;
            }
              
            if(!m_label)
            {
                m_label = GetComponent<TextMeshPro>();
            }

            // ShowActive and ShowPassive choose which slots count. Example: with only ShowActive
            // set and no active skill chosen, the label reads 1. Choosing any active skill makes
            // it 0, whatever the passive slot holds.
            bool hasSkill = (!Owner.SelectedObject.ActiveSkillSelection.IsEmpty() && ShowActive)
                    || (!Owner.SelectedObject.PassiveSkillSelection.IsEmpty() && ShowPassive);

            m_label.text = hasSkill == false ? "1" : "0";
        }
    }
}
