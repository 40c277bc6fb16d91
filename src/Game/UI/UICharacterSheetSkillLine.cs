/*
 * Draws one character sheet row with a skill's name and, for the selected character, a bonus line.
 * The row listens to the parent CharacterStats selector and is also a mutable selector of its own
 * SkillGameData. Assigning SelectedObject stores the skill, fires OnSelectedObjectChanged and then
 * refreshes against the parent's current character. Refresh builds the name with an optional
 * tinted sprite icon and takes the bonus text from GetBonusTextLine.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using TMPro;
    using UnityEngine;

    public class UICharacterSheetSkillLine : UIParentSelectorListener<CharacterStats>, ISelectAnObjectMutable<SkillGameData>, ISelectAnObject<SkillGameData>
    {
        public TextMeshPro Name;
        public TextMeshPro Bonus;
        public SkillGameDataReference Skill = new SkillGameDataReference();
        [SerializeField]
        private bool m_showSkillIcon;
        [SerializeField]
        private Color m_iconColor = Color.black;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        /// <summary>
        /// Returns an empty string for every skill except the mechanics skill, and for that skill
        /// only when the value is positive, so a value of 0 gives an empty line. The formatted line
        /// receives the value twice, plus the trap accuracy bonus derived from it.
        /// </summary>
        public static string GetBonusTextLine(SkillGameData skill, int skillValue)
        {
            string str = string.Empty;
            if ((skillValue > 0) && (skill == SkillManager.MechanicsSkill))
            {
                str = GuiStringTable.FormatWithLinks(0x67a, new object[] { skillValue.ToStringObfuscate(), skillValue.ToStringObfuscate(), TextUtils.NumberBonus(CharacterStatsUtility.GetStatTrapAccuracyBonus(skillValue)) });
            }
            return str;
        }

        protected override void NotifySelectionChanged(CharacterStats stats)
        {
            this.Refresh();
        }

        private void Refresh()
        {
            CharacterStats selected = base.ParentSelector.SelectedObject;
            // With no selected character the bonus is cleared, but the name below is still
            // written.
            this.Bonus.text = (selected != null) ? GetBonusTextLine(this.Skill.Data, selected.CalculateSkill(this.Skill.Data, null)) : string.Empty;
            // The icon tag and a trailing space are prepended only when the option is set and the
            // skill data is non-empty.
            this.Name.text = (((this.m_showSkillIcon && !DataObject.IsNullOrEmpty(this.Skill.Data)) ? (TextTagging.CreateSpriteTag(this.Skill.Data.GetSpriteIcon().SpriteName, this.m_iconColor) + " ") : string.Empty) + this.Skill.GetDisplayName());
        }

        public SkillGameData SelectedObject
        {
            get
            {
                return this.Skill.Data;
            }
            set
            {
                this.Skill.Assign(value);
                // The event fires before the refresh, so listeners run while the labels still show
                // the previous skill.
                this.m_onSelectedObjectChanged.Trigger();
                this.NotifySelectionChanged(base.ParentSelector.SelectedObject);
            }
        }

        OnyxEvent ISelectAnObject<SkillGameData>.OnSelectedObjectChanged
        {
            get
            {
                return this.m_onSelectedObjectChanged;
            }
        }
    }
}
