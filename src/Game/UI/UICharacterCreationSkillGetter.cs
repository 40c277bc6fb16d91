/*
 * Writes the value of one skill into a TextMeshPro label. The skill comes from the nearest skill
 * selector above this object and the character from the parent character selector. A change from
 * either parent triggers ReloadCharacter. That method shows two dashes when no skill is set. In
 * level-up mode it shows the stored skill points plus the pending pick; otherwise it shows the
 * character's calculated skill.
 */
using System;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationSkillGetter : UIParentCharacterSelectorListener
    {
        #region Private Storage
        private TextMeshPro m_label;

        private ISelectAnObject<SkillGameData> m_skillParent;
        #endregion // Private Storage

        public override void FindParent()
        {
            // The skill parent is subscribed before the base character lookup, so changes from
            // either source reload the label.
            UIParentSelectorListener<SkillGameData>.FindAndSubscribe(ref m_skillParent, transform, OnSelectedSkillChanged, false);
            base.FindParent();
        }

        private void OnSelectedSkillChanged()
        {
            ReloadCharacter();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();

            CheckFindParent();

            if(!m_label)
            {
                m_label = GetComponent<TextMeshPro>();
            }
            
            // A missing skill parent or an empty skill shows two dashes rather than a number.
            if(m_skillParent == null || DataObject.IsNullOrEmpty(m_skillParent.SelectedObject))
            {
                m_label.text = "--";
            }
            else if(UISingletonHudWindow<UICharacterCreationManager>.Instance.CreationType == UICharacterCreationManager.CharacterCreationType.LevelUp)
            {
                //This is handled differently if we are in level up mode, because in that mode we cannot expect the source of the skill (total)
                //to actually match up with the calculated skill (there's no race in level up mode)

                //If the active character is null, we're running into an edge case you can get yourself into by 
                //clicking the wrong button out of the character selection screen and then coming back into the 
                //character creation view

                if (UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter != null)
                {
                    CharacterCreationCharacter character = UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter;

                    // Example: a stored value of 2 for a skill that is also the pending active or
                    // passive pick shows a bold 3; an unpicked value of 0 shows a plain 0. With no
                    // active character the label keeps its previous text.
                    int skillLevel = character.SkillValues[m_skillParent.SelectedObject];
                    if(character.ActiveSkillSelection.Equals(m_skillParent.SelectedObject) || character.PassiveSkillSelection.Equals(m_skillParent.SelectedObject))
                    {
                        skillLevel++;
                    }

                    if (skillLevel > 0)
                    {
                        // Values above zero are bolded with TextMeshPro rich-text tags.
                        m_label.text = "<b>" + IntUtils.ToStringLocal(skillLevel) + "</b>";
                    }
                    else
                    {
                        m_label.text = IntUtils.ToStringLocal(skillLevel);
                    }
                }   
            }
            else if(ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                // Outside level-up mode the value comes from the character's own CalculateSkill.
                // With no selected character the label is left as it was.
                m_label.text = IntUtils.ToStringLocal(ParentInstanceSelector.SelectedObject.CalculateSkill(m_skillParent.SelectedObject));
            }
        }
    }
}
