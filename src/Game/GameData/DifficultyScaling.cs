/*
 * Difficulty scalers: content tagged with a scaler (ScaledContent) grows harder while the player has
 * that scaler on (kept in the game state, toggled from the console). Each scaler has its scale data:
 * a bonus to creatures' attributes and a multiplier on skill checks. Several active scalers add their
 * bonuses and multiply their multipliers. The factors of each scaler are chosen values (see below).
 */
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    public class DifficultyScaling
    {
        public class ScaleData
        {
            public int CreatureAttributeBonus;
            public float SkillCheckMult = 1f;
        }

        public static DifficultyScaling Instance { get; } = new DifficultyScaling();

        /// <summary>The scale data of each scaler. No file of the game holds these factors: the values
        /// (+2 to creatures' attributes, skill checks x1.25) are chosen here.</summary>
        private readonly Dictionary<DifficultyScaler, ScaleData> m_scaleData = new Dictionary<DifficultyScaler, ScaleData>
        {
            { DifficultyScaler.PX1_HIGH_LEVEL, new ScaleData { CreatureAttributeBonus = 2, SkillCheckMult = 1.25f } },
            { DifficultyScaler.ACT4_HIGH_LEVEL, new ScaleData { CreatureAttributeBonus = 2, SkillCheckMult = 1.25f } },
        };

        private static DifficultyScaler ActiveScalers
        {
            get { return GameState.Instance ? GameState.Instance.m_activeScalers : DifficultyScaler.NONE; }
            set { if (GameState.Instance) GameState.Instance.m_activeScalers = value; }
        }

        public void ToggleScaler(DifficultyScaler scaler)
        {
            ActiveScalers ^= scaler;
        }

        public bool IsAnyScalerActive(DifficultyScaler scalers)
        {
            return (ActiveScalers & scalers) != DifficultyScaler.NONE;
        }

        /// <summary>The selected bonus summed over the given scalers that are active (shown in the breakdown as "Difficulty Scaling").</summary>
        public int GetScaleAdditive(DifficultyScaler scalers, Func<ScaleData, int> selector, StatBreakdown breakdown = null)
        {
            int total = 0;
            foreach (ScaleData data in GetActive(scalers))
            {
                total += selector(data);
            }
            return total == 0 ? 0 : StatBreakdown.AddAdditiveBonus(breakdown, total, "Difficulty Scaling");
        }

        /// <summary>The product of the selected multiplier over the given scalers that are active (1 when none is).</summary>
        public float GetScaleMultiplicative(DifficultyScaler scalers, Func<ScaleData, float> selector)
        {
            float product = 1f;
            foreach (ScaleData data in GetActive(scalers))
            {
                product *= selector(data);
            }
            return product;
        }

        private IEnumerable<ScaleData> GetActive(DifficultyScaler scalers)
        {
            foreach (KeyValuePair<DifficultyScaler, ScaleData> pair in m_scaleData)
            {
                if ((scalers & pair.Key) != DifficultyScaler.NONE && IsAnyScalerActive(pair.Key))
                {
                    yield return pair.Value;
                }
            }
        }
    }
}
