/*
 * Holds the global save-import settings record, whose only value is an array of
 * LegacyGlobalVariableData listing abilities or talents to search for. Besides the usual Empty
 * placeholder, it offers Instance, which asks ResourceManager for the first loaded object of this
 * type and keeps it. AssignComponentLinks attaches the SaveGameImportDataComponent, or its Empty
 * instance if none is found. The reference class resolves by ID with the same lazy caching and
 * Empty fallback.
 */
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class SaveGameImportDataGameData : Onyx.GameDataObject
    {
        new public const string DataTypeID = "21b07a04-fc90-4694-9b17-af3a1fd224ce";
        new public const string BundleName = "global";

        /// <summary>
        /// Placeholder created on the first read of Empty; it is separate from s_instance.
        /// </summary>
        static SaveGameImportDataGameData s_empty;
        /// <summary>
        /// Caches the first loaded record found by Instance; it is never filled from Empty.
        /// </summary>
        static SaveGameImportDataGameData s_instance;

        // Accessors
        public SaveGameImportDataComponent SaveGameImportDataComponent { get; private set; }

        // Properties
        public LegacyGlobalVariableData[] AbilitiesOrTalentsToSearchFor { get { return SaveGameImportDataComponent.AbilitiesOrTalentsToSearchFor; } }

        static public SaveGameImportDataGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SaveGameImportDataGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

		static public SaveGameImportDataGameData Instance
		{
			get
			{
				// If the lookup gives null, the field stays null, so the next read of Instance
				// tries again, and Instance itself can return null.
				if (s_instance == null)
				{
					s_instance = ResourceManager.GetFirstGameDataObject<SaveGameImportDataGameData>();
				}
				return s_instance;
			}
		}

        public SaveGameImportDataGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // The base links are assigned before this; a missing component becomes null here and
            // is replaced below.
            SaveGameImportDataComponent = GetComponent(typeof(SaveGameImportDataComponent)) as SaveGameImportDataComponent;
            if (SaveGameImportDataComponent == null)
            {
                // Keeps AbilitiesOrTalentsToSearchFor reading from a placeholder instead of
                // through null.
                SaveGameImportDataComponent = SaveGameImportDataComponent.Empty;
            }
        }
    }

    [Serializable]
    public class SaveGameImportDataGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(SaveGameImportDataGameData.DataTypeID)};

        private SaveGameImportDataGameData m_data;

        /// <summary>
        /// Caches after the first resolution; a later change to ID is not noticed until
        /// AssignReference is called directly.
        /// </summary>
        public SaveGameImportDataGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public SaveGameImportDataGameDataReference() : base()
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
            // Gives null when no object has this ID or when the object is not save-import data.
            m_data = ResourceManager.GetGameDataObject(ID) as SaveGameImportDataGameData;
            if (m_data == null)
            {
                m_data = SaveGameImportDataGameData.Empty;
                // The ID is cleared to Guid.Empty only in play mode; in the editor it is left in
                // place.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessor
        public SaveGameImportDataComponent SaveGameImportDataComponent { get { if (m_data != null) { return m_data.SaveGameImportDataComponent; } AssignReference(); return m_data.SaveGameImportDataComponent; } }

        // Properties
        public LegacyGlobalVariableData[] AbilitiesOrTalentsToSearchFor { get { return SaveGameImportDataComponent.AbilitiesOrTalentsToSearchFor; } }
    }
}
