/*
 * Shows a skill's description in the current controller's description window when the pointer
 * moves over this object. The skill comes from the parent selector through NotifySelectionChanged,
 * and the hover handler is attached through NGUI's UIEventListener at start.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Describes a skill upon hover
    /// </summary>
    public class UICharacterCreationSkillDescPopulator : UIParentSelectorListener<SkillGameData>
    {
        private SkillGameDataReference m_skill = new SkillGameDataReference();

        protected override void OnyxStart()
        {
            base.OnyxStart();
            UIEventListener.Get(gameObject).onHover += OnHoverOver;             
        }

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

        protected override void NotifySelectionChanged(SkillGameData skill)
        {
            m_skill.Assign(skill);
        }

        private void OnHoverOver(GameObject go, bool over)
        {
            // Hover-out is ignored, so the description stays until something else replaces it.
            if(over)
            {
                UISingletonHudWindow<UICharacterCreationManager>.Instance.GetCurrentController().DescriptionWindow.Set(Skill);
            }
        }
    }
}
