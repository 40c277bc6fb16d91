/*
 * A plus or minus button for one skill that works as a single-choice picker. The character holds
 * one active and one passive skill selection: a positive Adjustment fills the matching slot with
 * this skill, and a negative one clears it. The skill arrives from the parent selector through
 * NotifySelectionChanged. SignalValueChanged enables the button only when its action is allowed. A
 * click writes the selection, signals a Skill change through the manager and shows the skill in
 * the current description window.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Similar to UICharacterCreationAdjuster, but adjusts skills.
    /// </summary>
    public class UICharacterCreationSkillAdjustment : UIParentSelectorListener<SkillGameData>
    {
        #region Public References
        /// <summary>
        /// Only the sign matters: above zero increments and below zero decrements. Zero leaves the
        /// button disabled, and a click then counts as a decrement attempt.
        /// </summary>
        public int Adjustment = 1;
        #endregion // Public References

        #region Private References
        private UIMultiSpriteImageButton m_button;
        #endregion // Private References

        #region Private Storage
        private SkillGameDataReference m_skill = new SkillGameDataReference();
        #endregion // Private Storage

        public SkillGameData Skill
        {
            get
            {
                return (m_skill != null) ? m_skill.Data : SkillGameData.Empty;
            }
            set
            {
                m_skill.Assign(value);
            }
        }

        public override void CacheComponents()
        {
            base.CacheComponents();

            if(m_button == null)
            {
                m_button = GetComponent<UIMultiSpriteImageButton>();
            }
        }

        protected override void NotifySelectionChanged(SkillGameData skill)
        {
            m_skill.Assign(skill);
        }

        /// <summary>
        /// Receives NGUI's click message. The Skill signal and the description update follow
        /// whichever branch runs, even when neither action was allowed.
        /// </summary>
        private void OnClick()
        {
            bool inc = Adjustment > 0;

            if (inc && IncAllowed())
            {
                if(m_skill.ActiveSkill)
                {
                    UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.ActiveSkillSelection = this.Skill;
                }
                else if(!m_skill.ActiveSkill)
                {
                    UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.PassiveSkillSelection = this.Skill;
                }
            }
            else if(!inc && DecAllowed())
            {
                //Treat this as a radio selection instead, by setting this skill back to empty.
                if (this.Skill.ActiveSkill)
                {
                    UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.ActiveSkillSelection = SkillGameData.Empty;
                }
                else if (!this.Skill.ActiveSkill)
                {
                    UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.PassiveSkillSelection = SkillGameData.Empty;
                }
            }

            UISingletonHudWindow<UICharacterCreationManager>.Instance.SignalValueChanged(CharacterCreationValueType.Skill);
            UISingletonHudWindow<UICharacterCreationManager>.Instance.GetCurrentController().DescriptionWindow.Set(Skill);
        }

        public void SignalValueChanged()
        {
            // Runs before m_button is read, so the button is found even if nothing else has cached
            // components yet.
            CacheComponents();

            // Example: with Adjustment 1 on an active skill and the active slot empty, the button
            // is enabled. Once any active skill is chosen, this button is disabled and the minus
            // button of the chosen skill becomes enabled.
            bool enabled = (Adjustment > 0 && IncAllowed()) || (Adjustment < 0 && DecAllowed());
            m_button.SetEnabled(enabled);
        }

        private bool IncAllowed()
        {
            // An increment is allowed only while the slot for this skill's kind is empty, so a
            // second active skill can be chosen only after the first is cleared.
            if(UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.ActiveSkillSelection.IsEmpty()
                && this.Skill.ActiveSkill)
            {
                return true;
            }

            if(UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.PassiveSkillSelection.IsEmpty()
                && !this.Skill.ActiveSkill)
            {
                return true;
            }

            return false;
        }

        private bool DecAllowed()
        {
            // A decrement is allowed only when this exact skill occupies the slot for its kind.
            if(this.Skill.ActiveSkill
                && UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.ActiveSkillSelection == Skill)
            {
                return true;
            }

            if(!this.Skill.ActiveSkill
                && UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.PassiveSkillSelection == Skill)
            {
                return true;
            }

            return false;
        }
    }
}
