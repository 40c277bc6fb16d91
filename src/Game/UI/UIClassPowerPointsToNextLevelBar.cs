/*
 * Scales this object horizontally as a progress bar of the power points earned inside the current
 * power level, for the class picked by a parent class selector and the character from the parent
 * selectors. The point total becomes a power level, the progression data gives that level's lower
 * and upper point bounds, and the bar shows where the points sit between them. An optional divider
 * populator gets one divider per point step inside that range, spaced evenly along FullLength.
 */
using System;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
    [ClassTooltip("Stretches the object as a progress bar for points to the next power level.")]
    [Obsolete("The new multiclassing system does not use power points.")]
    [DesignerObsolete("The new multiclassing system does not use power points.")]
    public class UIClassPowerPointsToNextLevelBar : UIParentCharacterSelectorListener
    {

        /// <summary>
        /// FullLength is both the x scale at full fill and the span over which the dividers are
        /// spread.
        /// </summary>
        [Tooltip("The pixel length of the bar when fully filled.")]
        public int FullLength;
        /// <summary>
        /// Will the Level up prediction for this character affect the indicator?
        /// </summary>
        [Tooltip("If set, will include the predicted gains from the current Level Up class selection.")]
        public bool IncludeLevelUpPrediction;
        /// <summary>
        /// The dividers shown on the bar
        /// </summary>
        [SerializeField]
        private UIBarDividerPopulator m_dividerPopulator;

        private ISelectAnObject<CharacterClassGameData> m_parentClassSelector;

        protected override void OnyxDestroy()
        {
            if (m_parentClassSelector != null)
            {
                m_parentClassSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
            }

            base.OnyxDestroy();
        }

        private void NotifySelectionChanged()
        {
            ReloadCharacter();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            CharacterClassGameData selection = m_parentClassSelector.SelectedObject;
            int classPowerPoints = 0;
            int classPowerPointsWithLevelUpPrediction = 0;

            // Both totals stay 0 with nothing selected, or for a creation character without data
            // for the class, so the bar is computed from 0 points.
            if (DataObject.IsNullOrEmpty(selection))
            {
                // Nothing selected, nothing to update.
            }
            else if (ParentInstanceSelector != null)
            {
                CharacterStats character = ParentInstanceSelector.SelectedObject;
                // Live characters carry no level-up prediction, so both totals get the same value.
                classPowerPointsWithLevelUpPrediction = classPowerPoints = character.GetClassPowerPoints(selection);
            }
            else if (ParentCreationSelector != null)
            {
                CharacterCreationCharacter character = ParentCreationSelector.SelectedObject;
                CharacterClassLevelData classLevelData;
                if (character.AllClassLevelData.TryGetValue(selection, out classLevelData))
                {
                    classPowerPointsWithLevelUpPrediction = classPowerPoints = classLevelData.GetClassPowerPoints();
                    if (IncludeLevelUpPrediction)
                    {
                        classPowerPointsWithLevelUpPrediction = classPowerPoints;
                    }
                }
            }

            // Mathf.Max keeps the level at 0 or above even if the lookup returns a negative value.
            int classPowerLevel = Mathf.Max(0, CharacterProgressionGameData.Instance.GetPowerLevelFromPointCount(classPowerPoints));
            int powerPointsAtLowerLevelBound = CharacterProgressionGameData.Instance.GetMinPowerPointsNeededForLevel(classPowerLevel);
            int powerPointsAtUpperLevelBound = CharacterProgressionGameData.Instance.GetMinPowerPointsNeededForLevel(classPowerLevel + 1);

            // Points needed to climb from this level to the next. Example: if level 2 starts at 10
            // points and level 3 at 16, the range is 6.
            int powerPointRangeInAssociatedLevel = powerPointsAtUpperLevelBound - powerPointsAtLowerLevelBound;

            // Continuing the example, 13 points shows 13 - 10 = 3; totals below the lower bound
            // show 0 and totals past the upper bound cap at 6.
            int pointsToDisplay = Mathf.Clamp(classPowerPointsWithLevelUpPrediction - powerPointsAtLowerLevelBound, 0, powerPointRangeInAssociatedLevel);

            if (m_dividerPopulator)
            {
                // One divider fewer than the range: a range of 6 gives 5 dividers, splitting the
                // bar into 6 segments.
                m_dividerPopulator.Populate(powerPointRangeInAssociatedLevel - 1);

                //Position the dividers along the bar
                int count = 0;
                foreach (GameObject item in m_dividerPopulator.ActiveChildren)
                {
                    // Divider i, counting from 0, sits at fraction (i + 1) / range of FullLength
                    // past this object's x. With FullLength 200 and range 6, the first lands about
                    // 33.3 units along.
                    item.transform.localPosition = new Vector3(transform.localPosition.x + FullLength * ((count + 1f) / (powerPointRangeInAssociatedLevel)), item.transform.localPosition.y, item.transform.localPosition.z);
                    count++;
                }
            }

            // The integer product is cast to float before dividing, so partial fills are kept.
            // Example continued: FullLength 200 with 3 of 6 points gives an x scale of 100.
            transform.localScale = new Vector3((float)((FullLength) * (pointsToDisplay)) / powerPointRangeInAssociatedLevel, transform.localScale.y, transform.localScale.z);
        }

        public override void FindParent()
        {
            UIParentSelectorListener<CharacterClassGameData>.FindAndSubscribe(ref m_parentClassSelector, transform, NotifySelectionChanged);

            base.FindParent();
        }
    }
}
