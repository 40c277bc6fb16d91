/*
 * Before an attack roll is calculated, checks whether the victim carries at least two of the
 * affliction types listed in the ability's TriggeringStatusEffects. If it does, the damage is
 * tagged with this ability's display name as an attack effect and the ability's status effects are
 * applied. CanDeathblowEnemy does the counting and stops at the second match. Only the base
 * ability data is persisted, behind the base save version.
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
    /// A GenericAbility specializing in attack boosts.
    /// </summary>
    [System.Serializable]
    public class Deathblows : GenericAbility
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
        public static readonly System.Guid TypeID = new Guid("aeee6d6a-2d0e-4b5a-bf0c-61b7a334d41a"); // Deathblows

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
                default: throw new Exception("Invalid version number " + version + " passed into Deathblows.");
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
        //-----------------------------

        public DeathblowsGameData DeathblowsData { get { return GenericAbilityData as DeathblowsGameData; } }

        /// <summary>
        /// Checks if we are able to Deathblow our enemy if applicable.
        /// </summary>
        /// <param name="creature">Enemy to check for Deathblow application.</param>
        protected bool CanDeathblowEnemy(GameObject creature)
        {
            // Counts the entries of TriggeringStatusEffects that the enemy has. Example: with
            // entries A, B and C and an enemy afflicted by B and C, the count stays 0 after A,
            // becomes 1 at B and reaches 2 at C, which returns true. An enemy with only one of
            // them returns false.
            int conditionsMetCount = 0; 

            CharacterStats enemyStats = ComponentUtils.GetComponent<CharacterStats>(creature);
            // A creature without CharacterStats can never qualify.
            if (enemyStats != null)
            {
                for (int i = 0; i < DeathblowsData.TriggeringStatusEffects.Count; i++)
                {
                    if (enemyStats.StatusEffectManager.HasStatusEffectWithAfflictionType(DeathblowsData.TriggeringStatusEffects[i]))
                    {
                        conditionsMetCount++;

                        // Returns as soon as two matches are found; the remaining entries are not
                        // checked.
                        if (conditionsMetCount >= 2)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //---------------

        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }

        protected override void HandleStatsOnPreAttackRollCalculated(CombatEventArgs args)
        {
            // The victim's afflictions are the only condition tested before applying.
            if (CanDeathblowEnemy(args.Victim))
            {
                // The display name is added to the damage's attack effects before the status
                // effects are applied.
                args.Damage.AddAttackEffect(IDisplayNameUtilities.GetName(this));
                ApplyStatusEffects();
            }
        }
    }
} // namespace Game
