/*
 * Scales a stat by character level. AdjustValue adds a flat amount per completed level increment,
 * while AdjustPercentValue applies a multiplier per increment through step conversion. Both count
 * the levels above the scaling's BaseLevel, capped at MaxLevel, and can record the bonus in a
 * breakdown labelled with the class name or a generic text.
 */
using Game.GameData;
using Onyx;
using UnityEngine;


namespace Game
{
    public static class LevelScaling
    {
        public delegate AdjustedValue AdjustmentDelegate(AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null);

        public static bool IsNullOrEmpty(ILevelScalingData scaling)
        {
            return scaling == null || scaling.IsEmpty;
        }


        public static AdjustedValue AdjustPercentValue(ILevelScalingData scaling, AdjustedValue baseValue, float adjustmentValue, int currentLevel, CharacterClassGameData classOfLevel, StatBreakdown breakdown = null)
        {
            // A multiplier of 1 changes nothing, so the base value is returned unchanged.
            if(adjustmentValue == 1.0f)
            {
                return baseValue;
            }

            // An increment below 1 is treated as 1, which avoids dividing by zero.
            int increment = Mathf.Max(1, scaling.LevelIncrement);

            int maxLevel = scaling.MaxLevel;
            // A MaxLevel of 0 means no cap.
            if (maxLevel == 0) { maxLevel = int.MaxValue; }

            int levelsGained = Mathf.Min(currentLevel, maxLevel) - scaling.BaseLevel;
            // Integer division truncates toward zero, so partial increments don't count, and
            // levels below BaseLevel give negative steps. Example: BaseLevel 1, increment 2, level
            // 6: 5 levels gained, 2 steps.
            int steps = levelsGained / increment;

            if (Mathf.Abs(steps) < 1)
            {
                return baseValue;
            }
            else   // steps != 0
            {
                // The per-increment multiplier is converted to a step count, multiplied by steps
                // (negative below BaseLevel), and converted back into one multiplier.
                float finalValue = Math.StepsToMultiplier(Math.MultiplierToSteps(adjustmentValue) * steps);

                if (breakdown != null)
                {
                    // The label is GUI string 373 when no class is given; otherwise it is string
                    // 3131 formatted with the class display name.
                    string classOfLevelName = DataObject.IsNullOrEmpty(classOfLevel) ? GuiStringTable.GetText(373) : GuiStringTable.Format(3131, classOfLevel.GetDisplayName());
                    return baseValue.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, finalValue, classOfLevelName));
                }
                else
                {
                    return baseValue.Multiply(finalValue);
                }
            }
        }


        public static AdjustedValue AdjustValue(ILevelScalingData scaling, AdjustedValue baseValue, float adjustmentValue, int currentLevel, CharacterClassGameData classOfLevel, StatBreakdown breakdown = null)
        {
            if(adjustmentValue == 0.0f)
            {
                return baseValue;
            }

            int increment = Mathf.Max(1, scaling.LevelIncrement);

            int maxLevel = scaling.MaxLevel;
            if (maxLevel == 0) { maxLevel = int.MaxValue; }

            int levelsGained = Mathf.Min(currentLevel, maxLevel) - scaling.BaseLevel;
            // Example: adjustment 2.5, BaseLevel 1, increment 3, level 8 gives 7 levels gained, 2
            // increments and +5. Unlike the percent version there is no early return, so zero
            // increments still record a 0 bonus in the breakdown.
            float finalValue = adjustmentValue * (levelsGained / increment);

            if (breakdown != null)
            {
                string classOfLevelName = DataObject.IsNullOrEmpty(classOfLevel) ? GuiStringTable.GetText(373) : GuiStringTable.Format(3131, classOfLevel.GetDisplayName());
                return baseValue.Add(StatBreakdown.AddAdditiveBonus(breakdown, finalValue, classOfLevelName));
            }
            else
            {
                return baseValue.Add(finalValue);
            }
        }
    }
}
