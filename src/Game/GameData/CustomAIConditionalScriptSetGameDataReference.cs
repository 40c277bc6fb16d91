/*
 * Resolves a serialized GUID into the conditional script set game data object it names, and
 * exposes that object's component values. The first read of Data or of the component property
 * calls AssignReference, which asks ResourceManager for the object by ID and caches it in m_data;
 * later reads reuse the cache. Every pass-through property reads through the component property,
 * so each one triggers the same lazy lookup.
 */
using System;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    [Serializable]
    public class CustomAIConditionalScriptSetGameDataReference : GameDataReference
    {
        private CustomAIConditionalScriptSetGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new CustomAIConditionalScriptSetGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// The base step runs first, and then any earlier cached object is replaced. Calling this
        /// again after ID changes re-resolves the reference.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast yields null both when nothing is found and when the ID names an object
            // of another type, so both cases fall into the Empty branch below.
            m_data = ResourceManager.GetGameDataObject(ID) as CustomAIConditionalScriptSetGameData;

            if (m_data == null)
            {
                m_data = CustomAIConditionalScriptSetGameData.Empty;

                // A failed ID is cleared to Guid.Empty only while the game is running; in the
                // editor the unresolved ID is kept.
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Routes base-class requests through Data, so they get the same lazily resolved, typed
        /// object.
        /// </summary>
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public CustomAIConditionalScriptSetComponent CustomAIConditionalScriptSetComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.CustomAIConditionalScriptSetComponent;

                AssignReference();
                return m_data.CustomAIConditionalScriptSetComponent;
            }
        }
        public int DisplayName
        {
            get { return CustomAIConditionalScriptSetComponent.DisplayName; }
        }
        public string GetDisplayName()
        {
            return CustomAIConditionalScriptSetComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return CustomAIConditionalScriptSetComponent.GetDisplayName(gender);
        }
        public ConditionalExpression ConditionalScripts
        {
            get { return CustomAIConditionalScriptSetComponent.ConditionalScripts; }
        }
        public CustomAIConditionalScriptType AIConditionalType
        {
            get { return CustomAIConditionalScriptSetComponent.AIConditionalType; }
        }
        public CustomAIConditionalCategoryGameData AIConditionalCategory
        {
            get { return CustomAIConditionalScriptSetComponent.AIConditionalCategory; }
        }
        public Guid AIConditionalCategoryID
        {
            get { return CustomAIConditionalScriptSetComponent.AIConditionalCategoryID; }
        }
        /// <summary>
        /// This one-element array is shared by every call to GetDataTypes.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("bc28c56b-eeb3-4cac-a992-8d97a4954c8b") };
    }
}
