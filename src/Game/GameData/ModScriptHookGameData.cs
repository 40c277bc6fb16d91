/*
 * Holds the data for a script hook: a ConditionalScript with RunOnlyOnce and SucceedOnlyOnce
 * flags, read from a ModScriptHookComponent that falls back to its Empty when absent. The
 * reference type resolves the object lazily by ID and substitutes ModScriptHookGameData.Empty on
 * failure, clearing the ID during play. Unlike several of the reference types in this document it
 * defines no implicit conversion, so callers go through Data or the forwarded properties.
 */
using System;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class ModScriptHookGameData : GameDataObject
    {
        public const string DataTypeID = "3ec1a607-dfce-4cba-bdd8-15297ffe592d";
        public const string BundleName = "global";

        private static ModScriptHookGameData s_empty;

        public static ModScriptHookGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ModScriptHookGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ModScriptHookComponent ModScriptHookComponent { get; private set; }

        /// <summary>
        /// Both flags are only forwarded; nothing in this type tracks runs or successes.
        /// </summary>
        public bool RunOnlyOnce => ModScriptHookComponent.RunOnlyOnce;

        public bool SucceedOnlyOnce => ModScriptHookComponent.SucceedOnlyOnce;

        public ConditionalScript Script => ModScriptHookComponent.Script;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            ModScriptHookComponent = GetComponent(typeof(ModScriptHookComponent)) as ModScriptHookComponent;
            if (ModScriptHookComponent == null)
                ModScriptHookComponent = ModScriptHookComponent.Empty;
        }
    }

    [Serializable]
    public class ModScriptHookGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(ModScriptHookGameData.DataTypeID) };

        private ModScriptHookGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public ModScriptHookGameData Data
        {
            get
            {
                // AssignReference leaves m_data non-null even on failure, so after the first read
                // the lookup does not run again unless AssignReference is called directly.
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as ModScriptHookGameData;
            if (m_data == null)
            {
                m_data = ModScriptHookGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Every forwarded property below goes through Data, so reading any of them first triggers
        /// resolution and, on failure, returns the Empty fallback's values.
        /// </summary>
        public ModScriptHookComponent ModScriptHookComponent => Data.ModScriptHookComponent;

        public bool RunOnlyOnce => ModScriptHookComponent.RunOnlyOnce;

        public bool SucceedOnlyOnce => ModScriptHookComponent.SucceedOnlyOnce;

        public ConditionalScript Script => ModScriptHookComponent.Script;
    }
}
