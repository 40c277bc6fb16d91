/*
 * Marks a character as summoned and records who summoned it and what kind of summon it is, saving
 * both with the game. Static helpers take any GameObject and answer through this component whether
 * it is a summon, of which type, and who its summoner is, returning false or null when the
 * component is missing. When the summon is destroyed, it removes itself from its summoner's
 * AIController.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Onyx;
using Game.GameData;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class SummonedCharacter
        : OnyxBehavior
        , Onyx.IPersistentData
        , Onyx.IPersistentDataJson
    {
        public const int SaveVersion = 1;

        public static readonly Guid TypeID = new Guid("bd3dc7e3-65b0-4098-adfe-09ce64c9b7cb");
        public virtual Guid GetTypeID() { return TypeID; }
        public virtual int GetSaveVersion() { return SaveVersion; }

        /// <summary>
        /// Stored as a SavedGameObject so the summoner reference survives saving and loading.
        /// </summary>
        public SavedGameObject Summoner { get { return m_persistentSummonedCharacter.Summoner; } set { m_persistentSummonedCharacter.Summoner = value; } }
        /// <summary>
        /// Defaults to Summoned; IsSummon treats only NotSummoned as not summoned.
        /// </summary>
        public AISummonType SummonType { get { return m_persistentSummonedCharacter.SummonType; } set { m_persistentSummonedCharacter.SummonType = value; } }

        #region PersistentData

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public SavedGameObject Summoner = default(SavedGameObject);

            [NonSerialized]
            public AISummonType SummonType = AISummonType.Summoned;

            /// <summary>
            /// Returns both fields to their defaults so a load starts from a known state.
            /// </summary>
            public void Clear()
            {
                Summoner = default(SavedGameObject);
                SummonType = AISummonType.Summoned;
            }
        }

        [HideInInspector]
        private PersistentData m_persistentSummonedCharacter = new PersistentData();

        #endregion

        public virtual void PreSave()
        {
        }

        public virtual void PostLoad()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        [NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// Writes the summoner's save version before its data and the enum last; LoadVersion1 reads
        /// them in this order.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentSummonedCharacter.Summoner.GetSaveVersion());
            m_persistentSummonedCharacter.Summoner.PreSave();
            m_persistentSummonedCharacter.Summoner.Save(writer);
            PersistentUtils.WriteEnum(writer, m_persistentSummonedCharacter.SummonType);
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            m_persistentSummonedCharacter.Summoner.PreSave();
            m_persistentSummonedCharacter.Summoner.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "SummonType", m_persistentSummonedCharacter.SummonType);
        }

        /// <summary>
        /// Registers with SaveLoadManager before reading; any version other than 1 throws.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 1:
                    {
                        LoadVersion1(reader);
                    }
                    break;

                default:
                    throw new Exception("Invalid version number " + version + " passed into SummonedCharacter.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Clears first so a failed or partial read leaves default values rather than stale ones.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentSummonedCharacter.Clear();

            int objectHandlePtrVersionNumber = PersistentUtils.ReadInt(reader);
            m_persistentSummonedCharacter.Summoner.Load(reader, objectHandlePtrVersionNumber);

            m_persistentSummonedCharacter.SummonType = (AISummonType)PersistentUtils.ReadEnum(reader, typeof(AISummonType));
        }

        public static bool IsSummonOfType(GameObject character, AISummonType type)
        {
            // The answer is false whenever the component is missing, whatever type is asked for.
            SummonedCharacter summonedCharacter = ComponentUtils.GetComponentUnlikely<SummonedCharacter>(character);
            return (summonedCharacter != null && (summonedCharacter.SummonType == type));
        }

        public static bool IsSummon(GameObject character)
        {
            // A null character returns false before any component lookup.
            if (character == null) return false;

            SummonedCharacter summonedCharacter = ComponentUtils.GetComponentUnlikely<SummonedCharacter>(character);
            return (summonedCharacter != null) && (summonedCharacter.SummonType != AISummonType.NotSummoned);
        }

        public static GameObject FindSummoner(GameObject character)
        {
            SummonedCharacter summonedCharacter = ComponentUtils.GetComponentUnlikely<SummonedCharacter>(character);
            if (summonedCharacter != null)
            {
                // The SavedGameObject is returned as a GameObject through its conversion.
                return summonedCharacter.Summoner;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the summoner only for animal companions; other summon types give null.
        /// </summary>
        public static GameObject FindAnimalCompanionSummoner(GameObject character)
        {
            SummonedCharacter summonedCharacter = ComponentUtils.GetComponentUnlikely<SummonedCharacter>(character);
            if ((summonedCharacter != null) &&
                (summonedCharacter.SummonType == AISummonType.AnimalCompanion))
            {
                return summonedCharacter.Summoner;
            }
            else
            {
                return null;
            }
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            // Looks up the summoner's AIController through the saved reference; if none is found,
            // nothing is removed.
            AIController summonerAI = ComponentUtils.GetComponentUnlikely<AIController>(Summoner.GameObject);
            if (summonerAI != null)
            {
                summonerAI.RemoveChildSummon(gameObject);
            }
        }
    }
}
