/*
 * Flanking: the owner's attacks count as sneak attacks against an enemy that suffers one of the
 * sneak attack afflictions the combat settings list (flanked, blinded and the like).
 */
using System;
using System.IO;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class FlankingAbility : GenericAbility
    {
        public static new readonly Guid TypeID = new Guid("5a0d9c3e-7b21-4e84-a6f3-1d8c2b7e9f40");

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return 1; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void Load(BinaryReader reader, int version) { base.Load(reader, PersistentUtils.ReadInt(reader)); }

        /// <summary>True if the target suffers a sneak attack affliction with at least minTimeLeft seconds to go.</summary>
        public static bool HasSneakAttackAffliction(GameObject target, float minTimeLeft)
        {
            CharacterStats stats = target != null ? target.GetComponent<CharacterStats>() : null;
            if (stats == null || GlobalGameSettingsGameData.Instance == null) return false;
            foreach (StatusEffectInstance effect in stats.StatusEffectManager.StatusEffects)
            {
                if (effect == null || effect.AfflictionType == null) continue;
                if (!GlobalGameSettingsGameData.Instance.CombatSettingsComponent.SneakAttackAfflictionTypes.Contains(effect.AfflictionType)) continue;
                if (effect.DurationType == StatusEffectDurationType.Infinite || effect.DurationLeft >= minTimeLeft) return true;
            }
            return false;
        }

        public bool CanSneakAttackEnemy(GameObject enemy, AttackBase attack)
        {
            return attack != null && HasSneakAttackAffliction(enemy, 0f);
        }
    }
}
