/*
 * Makes an ability's attack be checked against a defense taken from its own game data, by
 * overwriting DefendedBy each time the owner's pre-attack roll is calculated. The game data comes
 * from the base GenericAbilityData, cast to the overrides type through a property. Persistence
 * follows the same pattern as the other ability types: one int and then the base data on save, and
 * only version 1 accepted on load.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;
using System.Text;

namespace Game
{
    [System.Serializable]
    public class GenericAbilityWithPrimaryAttackOverrides : GenericAbility
    {
        /// <summary>
        /// Returned unchanged by GetTypeID.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("c516acd2-38ad-4f17-b171-3a1eb8671866");
        public const int SaveVersion = 1;
        [System.NonSerialized]
        private int m_loadVersion = 0;



        [System.Serializable]
        private class PersistentData
        {
        }

        public GenericAbilityWithPrimaryAttackOverrides()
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

        public override void Save(BinaryWriter writer)
        {
            // Writes the base class's save version, which LoadVersion1 reads back as the version
            // for base.Load.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Any version other than 1 throws instead of reading.
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into GenericAbilityWithPrimaryAttackOverrides.");
            }
        }


        /// <summary>
        /// Consumes nothing from jsonReader and changes no state.
        /// </summary>
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // This is the int Save wrote with base.GetSaveVersion().
            int elementSize = PersistentUtils.ReadInt(reader);
            base.Load(reader, elementSize);
        }

        public GameData.GenericAbilityWithPrimaryAttackOverridesGameData GenericAbilityWithPrimaryAttackOverridesData
        {
            // The as cast yields null when GenericAbilityData is another game data type rather
            // than throwing.
            get { return GenericAbilityData as GameData.GenericAbilityWithPrimaryAttackOverridesGameData; }
        }

        protected override void HandleStatsOnPreAttackRollCalculated(CombatEventArgs args)
        {
            // Runs on every pre-attack roll and replaces whatever DefendedBy was already set;
            // GenericAbilityData must be the overrides type, because the cast result is used
            // without a null check.
            args.Damage.DefendedBy = GenericAbilityWithPrimaryAttackOverridesData.DefendedBy;
        }
    }
}
