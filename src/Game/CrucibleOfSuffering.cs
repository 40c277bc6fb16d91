/*
 * Casts the ability on its owner each time the owner's status effect manager reports that a
 * hostile status effect was cleared. HookupEvents subscribes to OnClearStatusEffect and
 * DetachEvents removes the same handler, so the two must stay paired. Only base ability data is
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
    /// A GenericAbility that casts itself on its owner whenever
    /// a hostile status effect is cleared from the owner.
    /// </summary>
    [System.Serializable]
    public class CrucibleOfSuffering : GenericAbility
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
        public static readonly System.Guid TypeID = new Guid("d255250d-ae0a-47d0-adf0-e3c0312ac60d"); // CrucibleOfSuffering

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
                default: throw new Exception("Invalid version number " + version + " passed into CrucibleOfSuffering.");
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
        protected override void HookupEvents()
        {
            base.HookupEvents();
            // No subscription is made when the owner has no stats, which matches the guard in
            // DetachEvents.
            if (OwnerStats != null)
            {
                OwnerStats.StatusEffectManager.OnClearStatusEffect += OnClearStatusEffect;
            }
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();
            if (OwnerStats != null)
            {
                // Removes the handler that HookupEvents added, so a detached ability stops
                // casting. A second subscription without this removal would give two casts per
                // cleared effect.
                OwnerStats.StatusEffectManager.OnClearStatusEffect -= OnClearStatusEffect;
            }
        }

        private void OnClearStatusEffect(StatusEffectManager sender, StatusEffectInstance effect)
        {
            // Cleared effects that are not hostile are ignored. Each event for a hostile effect
            // gives one immediate cast, so clearing two hostile effects gives two casts.
            if (effect.GameData.IsHostile)
            {
                CastImmediately(Owner);
            }
        }

        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }
    }
} // namespace Game
