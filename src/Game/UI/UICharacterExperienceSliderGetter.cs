/*
 * Drives the attached UISlider with the selected character's progress through its current level.
 * The slider is cached in OnyxAwake and set on every selection change. It is full at the level
 * cap, empty with no selection, and otherwise shows the fraction of the current level's experience
 * span already earned.
 */
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Adjusts the attached slider based on the character's progress to the next experience
    /// level.
    /// </summary>
    [RequireComponent(typeof(UISlider))]
    [ClassTooltip("Adjusts the attached slider based on the character's progress to the next experience level.")]
    public class UICharacterExperienceSliderGetter : UIParentSelectorListener<CharacterStats>
    {
        #region Fields
        /// <summary>
        /// The slider attached to the current GameObject.
        /// </summary>
        private UISlider m_slider;
        #endregion


        #region Service Lifetime
        /// <summary>
        /// Called when the attached GameObject wakes for the first time.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_slider = GetComponent<UISlider>();
        }
        #endregion
        

        /// <summary>
        /// Sets the slider to the selected character's progress toward the next level.
        /// </summary>
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            if(ParentSelector.SelectedObject != null)
            {
                // Both thresholds are totals, so their difference is the size of the current
                // level's span.
                int currentLevelExp = CharacterStatsUtility.ExperienceNeededForLevel(ParentSelector.SelectedObject.Level);
                int levelUpExp = CharacterStatsUtility.ExperienceNeededForLevel(ParentSelector.SelectedObject.Level + 1);
                if(ParentSelector.SelectedObject.Level >= CharacterStats.PlayerLevelCap)
                {
                    m_slider.sliderValue = 1f;
                }
                else
                {
                    // For example, with thresholds of 1000 and 3000 and 1500 experience, the value
                    // is (1500-1000)/(3000-1000) = 0.25.
                    m_slider.sliderValue = (ParentSelector.SelectedObject.Experience - currentLevelExp) / (float)(levelUpExp - currentLevelExp);
                }
            }
            else
            {
                // No selection shows an empty bar.
                m_slider.sliderValue = 0f;
            }
        }
    }
}
