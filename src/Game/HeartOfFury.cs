/*
 * Defines an ability whose hit frame applies its status effects first. Then, if the owner wields a
 * melee attack in either equipment slot, it resolves a copy of that attack immediately against
 * every hostile creature within the ability data's FuryAoeRadius. Saving writes the base ability's
 * version ahead of the base data, and loading reads that inner version back before handing the
 * reader to GenericAbility.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game
{
    [Serializable]
    public class HeartOfFury : GenericAbility
    {
        [System.NonSerialized] private int m_loadVersion = 0;
        public static readonly System.Guid TypeID = new System.Guid("b4ae5ac6-bfd7-43aa-b345-74c361df6367");
        public const int SaveVersion = 1;

        #region SAVING/LOADING

        [System.Serializable]
        private class PersistentData
        {
        }
        public HeartOfFury()
        {
        }

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(System.IO.BinaryWriter writer)
        {
            // Writes GenericAbility's version, not this class's SaveVersion; LoadVersion1 reads
            // this int back and passes it to base.Load, so the two must stay in step.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }
        public override void SaveJson(System.Text.StringBuilder writer)
        {
            base.SaveJson(writer);
        }
        public override void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into HeartOfFury.");
            }
        }

        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            int abilityVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, abilityVersion);
        }

        #endregion

        /// <summary>
        /// Downcasts the shared ability data with as, so this is null when the data is of another
        /// type.
        /// </summary>
        public GameData.HeartOfFuryAbilityGameData HeartyOfFuryAbilityData { get { return GenericAbilityData as GameData.HeartOfFuryAbilityGameData; } }
        private bool m_attackingEnemies = false;
        protected override void HitFrameImpl()
        {
            // Re-entry guard: if resolving a cloned attack calls back into this hit frame during
            // the loop below, the nested call returns at once instead of starting a second sweep.
            if (m_attackingEnemies)
            {
                return;
            }

            var equipment = Owner.GetComponent<Equipment>();
            if (equipment == null)
            {
                return;
            }

            ApplyStatusEffects();

            var primaryAttack = equipment.PrimaryAttack;
            var secondaryAttack = equipment.SecondaryAttack;

            bool usesPrimaryMelee = primaryAttack != null && primaryAttack is AttackMelee;
            bool usesSecondaryMelee = secondaryAttack != null && secondaryAttack is AttackMelee;
            // Status effects were already applied above, so an owner with no melee attack still
            // receives them but strikes no one.
            if (!usesPrimaryMelee && !usesSecondaryMelee)
            {
                return;
            }

            var enemies = new List<GameObject>();
            GameUtilities.GetCreaturesInRange(enemies, CreaturesInRangeParams.HostilesInRange(Owner, HeartyOfFuryAbilityData.FuryAoeRadius));

            m_attackingEnemies = true;
            foreach (var enemy in enemies)
            {
                if (usesPrimaryMelee)
                {
                    // With melee attacks in both slots, each enemy is struck twice, primary first.
                    primaryAttack.CloneAndResolveImmediately(enemy);
                }

                if (usesSecondaryMelee)
                {
                    secondaryAttack.CloneAndResolveImmediately(enemy);
                }
            }
            m_attackingEnemies = false;
        }

        /// <summary>
        /// Reports true to GenericAbility; this class's HitFrameImpl applies effects itself through
        /// ApplyStatusEffects and never calls base.HitFrameImpl.
        /// </summary>
        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }
    }
}
