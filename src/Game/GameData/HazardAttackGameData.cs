/*
 * A hazard attack: it places a trap (its prefab, or a plain spawned hazard) that holds the attack's
 * effects on the ground; the hazard lasts as long as the longest of its status effects.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class HazardAttackGameData : AttackBaseGameData
    {
        public new const string DataTypeID = "84332dc5-cf4d-4e44-8641-4837c5795043";

        private static HazardAttackGameData s_empty;

        public static new HazardAttackGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new HazardAttackGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public HazardAttackComponent HazardAttackComponent { get; private set; }

        public string TrapPrefab { get { return HazardAttackComponent.TrapPrefab; } }

        /// <summary>Seconds the placed hazard lasts: the longest duration among its status effects.</summary>
        public int GetHazardMaximumDuration(AttackBase instance)
        {
            float longest = 0f;
            foreach (StatusEffectGameData effect in StatusEffects)
                if (effect != null) longest = Mathf.Max(longest, effect.BaseDuration);
            return Mathf.CeilToInt(longest);
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            HazardAttackComponent = GetComponent(typeof(HazardAttackComponent)) as HazardAttackComponent ?? HazardAttackComponent.Empty;
        }
    }
}
