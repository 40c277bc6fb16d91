/*
 * Writes the selected character's current experience and the experience needed for the next level
 * into the attached TextMeshPro label. The label is cached in OnyxAwake, so NotifySelectionChanged
 * depends on awake having run first. At the level cap, a fixed GUI string replaces the next-level
 * target.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Populates the attached label with a textual description of the character's progress
    /// to the next level.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    [ClassTooltip("Populates the attached label with a textual description of the character's progress to the next level.")]
    public class UICharacterExperienceLabel : UIParentSelectorListener<CharacterStats>
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private TextMeshPro m_label;
        #endregion


        #region Service Lifetime
        /// <summary>
        /// Called when the attached GameObject wakes for the first time.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_label = GetComponent<TextMeshPro>();
        }
        #endregion
        

        /// <summary>
        /// Shows the selected character's experience toward the next level.
        /// </summary>
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            // Reads the parent selector rather than the selection argument. A missing selection
            // clears the label.
            if(ParentSelector.SelectedObject)
            {
                // At or above PlayerLevelCap there is no next level, so the current experience is
                // paired with a GUI table string instead of a target.
                if(ParentSelector.SelectedObject.Level >= CharacterStats.PlayerLevelCap)
                {
                    m_label.text = IntUtils.ToStringObfuscate(ParentSelector.SelectedObject.Experience) + " - " + GuiStringTable.GetText(1934);
                }
                else
                {
                    // The target is the total experience for Level + 1. For example, a level 3
                    // character shows its experience against the threshold for level 4.
                    int levelUpExp = CharacterStatsUtility.ExperienceNeededForLevel(ParentSelector.SelectedObject.Level + 1);
                    m_label.text = GuiStringTable.Format(451, IntUtils.ToStringObfuscate(ParentSelector.SelectedObject.Experience), IntUtils.ToStringObfuscate(levelUpExp));
                }
            }
            else
            {
                m_label.text = string.Empty;
            }
        }
    }
}
