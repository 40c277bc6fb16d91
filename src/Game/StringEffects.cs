/*
 * Holds stat-block effect text grouped by target label, plus lists that record which attacks and
 * status effects have already been added.
 */
namespace Game
{
    using Game.GameData;
    using System;
    using System.Collections.Generic;

    public class StringEffects
    {
        /// <summary>
        /// Plain lists: the Mark methods allow duplicates, and the Is checks search linearly.
        /// </summary>
        private List<AttackBaseGameData> m_processedAttacks = new List<AttackBaseGameData>();
        private List<StatusEffectGameData> m_processedStatusEffects = new List<StatusEffectGameData>();
        public Dictionary<string, List<StringEffect>> Effects;

        public StringEffects()
        {
            this.Effects = new Dictionary<string, List<StringEffect>>();
        }

        /// <summary>
        /// Counts targets, including those whose lists are empty.
        /// </summary>
        public int Count =>
            this.Effects.Count;

        /// <summary>
        /// Returns the same dictionary instance, not a copy.
        /// </summary>
        public static implicit operator Dictionary<string, List<StringEffect>>(StringEffects other) => 
            other.Effects;

        public void MarkAttackIncluded(AttackBaseGameData attack)
        {
            this.m_processedAttacks.Add(attack);
        }

        public bool IsAttackIncluded(AttackBaseGameData attack) => 
            this.m_processedAttacks.Contains(attack);

        public void MarkStatusEffectIncluded(StatusEffectGameData se)
        {
            this.m_processedStatusEffects.Add(se);
        }

        public bool IsStatusEffectIncluded(StatusEffectGameData se) => 
            this.m_processedStatusEffects.Contains(se);

        public List<StringEffect> this[string key]
        {
            // Throws KeyNotFoundException for an absent target; the setter replaces the whole
            // list.
            get => 
                this.Effects[key];
            set
            {
                this.Effects[key] = value;
            }
        }
    }
}
