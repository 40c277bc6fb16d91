/*
 * Defines a saveable ability that, when its owner's attack begins, looks on the victim for
 * MarkedPrey status effects placed by the owner or the owner's summoner and, if one is found,
 * applies this ability's own status effects once. Saving writes the base class's version and then
 * the base data. Loading accepts only version 1 and reads them back in that same order.
 */
using UnityEngine;
using System.IO;
using System;
using Onyx;
using System.Collections.Generic;
using Game.GameData;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class SwornEnemyTrait : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("d797a787-c39b-4a7c-a7a7-346b2fb81d30");
        public const int SaveVersion = 1;
        
        [NonSerialized]
        private int m_loadVersion = 0; 

        public SwornEnemyTrait()
            : base()
        {
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// The base version must come before the base data, because LoadVersion1 reads it first and
        /// hands it to base.Load.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(System.Text.StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        /// <summary>
        /// Only SaveVersion 1 is accepted; any other stored version, such as 2, throws instead of
        /// reading the stream.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch( m_loadVersion )
            {
            case SaveVersion:
                LoadVersion1(reader);
                break;
            default:
                throw new Exception( "Invalid version number " + version.ToString() + " passed into SwornEnemyTrait." );
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }


        private void LoadVersion1(BinaryReader reader)
        {
            int baseSaveVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseSaveVersion);

            return;
        }

        [Serializable]
        private class PersistentData
        {
        }
        
        protected override void HandleStatsOnAttackEnter(GameObject source, CombatEventArgs args)
        {
            base.HandleStatsOnAttackEnter(source, args);

            // A victim without CharacterStats gets no check and no effects.
            CharacterStats victimStats = ComponentUtils.GetComponent<CharacterStats>(args.Victim);
            if (victimStats)
            {
                // The list is cleared before and after use because it is static and shared by
                // every instance, so it must not carry stale entries from another lookup.
                s_statusEffectInstances.Clear();
                victimStats.StatusEffectManager.FindStatusEffectsByType(GameData.StatusEffectType.MarkedPrey, s_statusEffectInstances);
                // The count is read once into i, before the loop starts.
                for (int i = s_statusEffectInstances.Count, outerIndex = 0; outerIndex < i; outerIndex++)
                {
                    StatusEffectInstance statuses = s_statusEffectInstances[outerIndex];
                    // A mark counts if it was placed by this trait's owner or by the character
                    // that summoned the owner.
                    if (statuses.Origin.GetStatusEffectOriginGameObjectOwner() == this.Owner || statuses.Origin.GetStatusEffectOriginGameObjectOwner() == SummonedCharacter.FindSummoner(this.Owner))
                    {
                        ApplyStatusEffects();
                        // The loop stops at the first match, so several matching marks still apply
                        // the effects only once.
                        break;
                    }
                }
                s_statusEffectInstances.Clear();
            }
        }

        /// <summary>
        /// Returns true; in this class, effects are applied only through ApplyStatusEffects in
        /// HandleStatsOnAttackEnter.
        /// </summary>
        protected override bool OverrideEffectApplication
        {
            get
            {
                return true;
            }
        }

        static List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>(20);
    }
}
