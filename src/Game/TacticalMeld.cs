/*
 * Defines a saveable ability that reacts after damage is dealt. On a hit that did not miss and has
 * both an attacker and a victim, it adds each of its configured status effects to the attacker and
 * posts the resulting combat messages. Saving writes the base class's version before the base
 * data, and loading accepts only version 1 and reads them back in that order.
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
    public class TacticalMeld : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("380a3c4b-4c62-4427-a503-9c09272e4711");
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion = 0;

        public TacticalMeld()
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
        /// The base version is written first because LoadVersion1 expects it ahead of the base
        /// data.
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
        /// Any stored version other than 1 throws.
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
                throw new Exception( "Invalid version number " + version.ToString() + " passed into TacticalMeld." );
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

        protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
        {
            // Misses, and hits missing either participant, add nothing and post no messages.
            if (args.Attacker != null && args.Victim != null && !args.Damage.IsMiss )
            {
                // The attacker is passed as target, so the effects land on the attacker, not the
                // victim.
                ApplyStatusEffectsOnHit(args.Attacker, args.Victim);
            }
        }

        public void ApplyStatusEffectsOnHit(GameObject target, GameObject meldTarget)
        {
            List<StatusEffectAddResult> addResults = new List<StatusEffectAddResult>();

            StatusEffectManager effectManager = target.GetComponent<StatusEffectManager>();
            if (effectManager)
            {
                // AddNewEffect is called once for each configured status effect, and each result
                // is kept in list order for the messages below.
                for (int i = 0; i < GenericAbilityData.StatusEffects.Count; ++i)
                {
                    StatusEffectAddResult addResult = effectManager.AddNewEffect(GenericAbilityData.StatusEffects[i], this, Empowered, 1f, false);
                    addResults.Add(addResult);
                }
            }

            // Messages are still posted when the target has no StatusEffectManager; in that case
            // addResults is empty.
            DamageInfo damageInfo = new DamageInfo(target, DefenseType.None, this);
            damageInfo.Attacker = this.Owner;

            AttackBase.PostAttackMessages(damageInfo, addResults, true);
        }

        /// <summary>
        /// Returns true; in this class, effects are applied only through ApplyStatusEffectsOnHit.
        /// </summary>
        protected override bool OverrideEffectApplication
        {
            get
            {
                return true;
            }
        }
    }
}
