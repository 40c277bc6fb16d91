/*
 * Applies the ability's status effects after damage is dealt, when the damage is slash, pierce or
 * crush and landed on someone other than the owner. HandleStatsOnPostDamageDealt filters the
 * event, and ApplyStatusEffectsOnHit performs the application. Only base ability data is
 * persisted, behind the base save version.
 */
using UnityEngine;
using System;
using System.IO;
using Onyx;
using Game.GameData;
using System.Text;

namespace Game
{
    /// <summary>
    /// A GenericAbility that covers causing deep wounds when attacking.
    /// </summary>
    [System.Serializable]
    public class DeepWounds : GenericAbility
    {
        //---------------
        // Persistence
        //---------------
        public const int SaveVersion = 1;

        /// <summary>
        /// Set from the version passed to Load and used only to choose the load path.
        /// </summary>
        [System.NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Fixed identity returned by GetTypeID for this ability type.
        /// </summary>
        public static readonly System.Guid TypeID = new Guid("1659415a-d361-4cff-80eb-d5f4943e7705"); // DeepWounds

        //------------------------------------------
        public override Guid GetTypeID()
        {
            return TypeID;
        }

        //------------------------------------------
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        //------------------------
        [System.Serializable]
        private class PersistentData
        {
        }

        //------------------------------------------
        public override void Save(System.IO.BinaryWriter writer)
        {
            // The base save version is written first; LoadVersion1 reads this int before the base
            // data.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        //------------------------------------------
        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        //------------------------------------------
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion: LoadVersion1(reader); break;
                // Only version 1 is readable; any other version aborts the load with an exception.
                default: throw new Exception("Invalid version number " + version + " passed into DeepWounds.");
            }
        }

        //------------------------------------------
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            //EMPTY
        }

        //------------------------------------------
        void LoadVersion1(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, baseVersion);
        }

        //---------------
        
        protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
        {
            // Only IsMiss is tested, so grazes still pass. Damage the owner deals to itself is
            // ignored.
            if (args.Damage.IsMiss || args.Victim == null || Owner == args.Victim)
            {
                return; // Nothing was accomplished
            }

            // Any other damage type leaves the victim untouched. Example: a pierce hit that grazes
            // applies the effects, while a missed slash does not.
            if (args.Damage.Damage.DamageType == DamageType.Slash || args.Damage.Damage.DamageType == DamageType.Pierce || args.Damage.Damage.DamageType == DamageType.Crush)
            {
                ApplyStatusEffectsOnHit(args.Victim);
            }
        }

        public void ApplyStatusEffectsOnHit(GameObject enemy)
        {
            DamageInfo damageInfo = new DamageInfo(enemy, DefenseType.None, this);
            damageInfo.Attacker = Owner;

            ApplyStatusEffectsTo(enemy); // Apply statuseffects instantly.
        }

        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }
    }
} // namespace Game
