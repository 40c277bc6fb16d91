/*
 * Wraps one scripted-interaction image record from the gui bundle, which holds an image string and
 * a ScriptedInteractionTextStyle. Both values are forwarded from a
 * ScriptedInteractionImageComponent. AssignComponentLinks attaches that component, or its Empty
 * instance when none is attached. The reference resolves the record by ID on first use and caches
 * it. It substitutes the shared Empty record when resolution fails.
 */
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class ScriptedInteractionImageGameData : Onyx.GameDataObject
    {
        new public const string DataTypeID = "69d974c8-700d-4b73-934f-80f7445472a0";
        new public const string BundleName = "gui";

        /// <summary>
        /// Lazily built placeholder returned by Empty and by references of this type that fail to
        /// resolve.
        /// </summary>
        static ScriptedInteractionImageGameData s_empty;

        // Accessors
        public ScriptedInteractionImageComponent ScriptedInteractionImageComponent { get; private set; }

        // Properties
        public string Image { get { return ScriptedInteractionImageComponent.Image; } }
        /// <summary>
        /// Image and TextStyle both read through the component, so AssignComponentLinks must run
        /// before either is used.
        /// </summary>
        public ScriptedInteractionTextStyle TextStyle { get { return ScriptedInteractionImageComponent.TextStyle; } }

        static public ScriptedInteractionImageGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ScriptedInteractionImageGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ScriptedInteractionImageGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Base links are assigned first; a missing or wrongly typed component comes back as
            // null from the as-cast.
            ScriptedInteractionImageComponent = GetComponent(typeof(ScriptedInteractionImageComponent)) as ScriptedInteractionImageComponent;
            if (ScriptedInteractionImageComponent == null)
            {
                // Fallback so Image and TextStyle read from a placeholder instead of through null.
                ScriptedInteractionImageComponent = ScriptedInteractionImageComponent.Empty;
            }
        }
    }

    [Serializable]
    public class ScriptedInteractionImageGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(ScriptedInteractionImageGameData.DataTypeID)};

        private ScriptedInteractionImageGameData m_data;

        /// <summary>
        /// Resolves only once; after m_data is set, changing ID has no effect until AssignReference
        /// is called again.
        /// </summary>
        public ScriptedInteractionImageGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public ScriptedInteractionImageGameDataReference() : base()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        override protected Onyx.GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as-cast gives null when the ID is unknown or names an object of another type.
            m_data = ResourceManager.GetGameDataObject(ID) as ScriptedInteractionImageGameData;
            if (m_data == null)
            {
                m_data = ScriptedInteractionImageGameData.Empty;
                // Only in play mode is the unresolved ID cleared to Guid.Empty; in the editor the
                // ID stays as authored.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessor
        public ScriptedInteractionImageComponent ScriptedInteractionImageComponent { get { if (m_data != null) { return m_data.ScriptedInteractionImageComponent; } AssignReference(); return m_data.ScriptedInteractionImageComponent; } }

        // Properties
        public string Image { get { return ScriptedInteractionImageComponent.Image; } }
        public ScriptedInteractionTextStyle TextStyle { get { return ScriptedInteractionImageComponent.TextStyle; } }
    }
}
