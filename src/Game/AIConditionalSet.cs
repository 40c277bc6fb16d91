/*
 * Represents one condition of an AI rule: a reference to a conditional script set from game data,
 * plus a flag that tells the owner to invert the script's result. It is created from authored
 * data, from the settings default, or by copying another condition. It persists as the referenced
 * object's ID plus the flag, and loading resolves the ID through ResourceManager, falling back to
 * the Empty script set.
 */
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class AIConditionalSet : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Written ahead of each saved instance by AIConditionalActionSet.Save so that its loader
        /// can instantiate this class again.
        /// </summary>
        public static readonly Guid TypeID = Guid.Parse("4f4ce9ea-8c46-40ac-8f8d-02427d700564");

        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;

        public GameData.CustomAIConditionalScriptSetGameData ConditionalSet
        {
            get { return m_persistentAIConditionalSet.ConditionalSet; }
            set { m_persistentAIConditionalSet.ConditionalSet = value; }
        }

        /// <summary>
        /// When true, AIConditionalActionSet.DoConditionalsPass negates the script result.
        /// </summary>
        public bool ShouldNotConditional
        {
            get { return m_persistentAIConditionalSet.ShouldNotConditional; }
            set { m_persistentAIConditionalSet.ShouldNotConditional = value; }
        }

        [HideInInspector]
        private PersistentData m_persistentAIConditionalSet = new PersistentData();

        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Defaults to Empty rather than null, but the setter accepts null, which is why Save
            /// checks for it.
            /// </summary>
            [NonSerialized]
            public GameData.CustomAIConditionalScriptSetGameData ConditionalSet = GameData.CustomAIConditionalScriptSetGameData.Empty;
            [NonSerialized]
            public bool ShouldNotConditional = false;
        }

        public AIConditionalSet()
        {

        }

        /// <summary>
        /// Copies the script set reference and the flag; the script set object is shared, not
        /// cloned.
        /// </summary>
        public AIConditionalSet(GameData.CustomAIConditionalSet conditionalSet)
        {
            ConditionalSet = conditionalSet.ConditionalSet;
            ShouldNotConditional = conditionalSet.ShouldNotConditional;
        }

        /// <summary>
        /// Uses the global custom AI settings default conditional, not negated;
        /// AIConditionalActionSet.Init calls this for its single starting condition.
        /// </summary>
        public void InitDefault()
        {
            ConditionalSet = Game.GameData.CustomAISettingsGameData.Instance.DefaultConditional;
            ShouldNotConditional = false;
        }

        /// <summary>
        /// The copy refers to the same script set object; only the flag is an independent value.
        /// </summary>
        public AIConditionalSet Duplicate()
        {
            AIConditionalSet mAIConditionalSet = new AIConditionalSet();
            mAIConditionalSet.ConditionalSet = ConditionalSet;
            mAIConditionalSet.ShouldNotConditional = ShouldNotConditional;
            return mAIConditionalSet;
        }

        #region save/load
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public virtual void PreSave()
        {
            // Nothing to do here.
        }

        public virtual void PostLoad()
        {
            // Nothing to do here.
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Saves the script set's ID rather than its content, writing Guid.Empty for a null
        /// reference, and then the flag. LoadVersion1 reads these two values in the same order.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            if(m_persistentAIConditionalSet.ConditionalSet != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentAIConditionalSet.ConditionalSet.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, Guid.Empty);
            }
            PersistentUtils.WriteBool(writer, m_persistentAIConditionalSet.ShouldNotConditional);
        }

        /// <summary>
        /// Writes the same two values as Save under the keys ConditionalSet and
        /// ShouldNotConditional, without braces, which AIConditionalActionSet.SaveJson writes
        /// around it.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            if (m_persistentAIConditionalSet.ConditionalSet != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "ConditionalSet", m_persistentAIConditionalSet.ConditionalSet.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "ConditionalSet", Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "ShouldNotConditional", m_persistentAIConditionalSet.ShouldNotConditional);
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into AIConditionalSet.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // The lookup result is cast with as, so an ID that resolves to nothing or to another
            // game data type gives null, which is replaced by Empty below.
            m_persistentAIConditionalSet.ConditionalSet = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CustomAIConditionalScriptSetGameData;
            if(m_persistentAIConditionalSet.ConditionalSet == null)
            {
                m_persistentAIConditionalSet.ConditionalSet = GameData.CustomAIConditionalScriptSetGameData.Empty;
            }
            m_persistentAIConditionalSet.ShouldNotConditional = PersistentUtils.ReadBool(reader);
        }
        #endregion
    }
}
