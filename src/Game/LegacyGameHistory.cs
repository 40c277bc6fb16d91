using System.Collections.Generic;
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game
{
	[Serializable]
	public class LegacyGameHistory : Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		#region Statics
		
		/// <summary>
		/// GUID for this type. It must be unique to be able to save and load this object.
		/// </summary>
		public static readonly System.Guid TypeID = new System.Guid("72617f2c-fc1a-463b-82f1-8d510254881b");
		
		/// <summary>
		/// Current save version number
		/// </summary>
		public const int SaveVersion = 1;
		
		#endregion
		
		#region Variables

		/// <summary>
		/// When was this loaded? Some version handling code may need this later.
		/// </summary>
		[System.NonSerialized]
		private int m_loadVersion = 0;
		
	    [Serializable]
	    private class PersistentData
	    {
            [System.NonSerialized]
            public string Name = string.Empty;
		
            public Dictionary<string, int> LegacyValues = new Dictionary<string, int>();
	    }
        [SerializeField]
	    PersistentData m_persistentLegacyGameHistory = new PersistentData();

		public string FileName;
		public bool CanEdit = true;
		public string DescriptionText = string.Empty;

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return m_persistentLegacyGameHistory.Name;
			}

			set
			{
				m_persistentLegacyGameHistory.Name = value;
			}
		}

		public Dictionary<string, int> LegacyValues
		{
			get
			{
				return m_persistentLegacyGameHistory.LegacyValues;
			}

			set
			{
				m_persistentLegacyGameHistory.LegacyValues = value;
			}
		}

		#endregion

		#region Methods

        #region Serialization

		/// <summary>
		/// Returns the version number of save data saved with this GameSerializableObject
		/// </summary>
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Called just before the serializer serializes this group; useful if you want to post-process this object.
		/// </summary>
		public virtual void PreSave()
		{
		}

		/// <summary>
		/// Called just after the serializer deserializes this group; useful if you want to post-process this object,
		/// similar to OnAwake.
		/// </summary>
		public virtual void PostLoad()
		{
		}
		
		/// <summary>
		/// Overridden function to determine if we should save this object.
		/// </summary>
		/// <returns></returns>
		public virtual bool ShouldSave()
		{
            return true;
		}

		/// <summary>
		/// Save this object.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteString(writer, m_persistentLegacyGameHistory.Name);
            PersistentUtils.WriteInt(writer, m_persistentLegacyGameHistory.LegacyValues.Count);
			foreach( string legacyValue in LegacyValues.Keys )
			{
                PersistentUtils.WriteString(writer, legacyValue);
			}
			foreach( int legacyValue in LegacyValues.Values )
			{
                PersistentUtils.WriteInt(writer, legacyValue);
			}
		}

		public virtual void SaveJson( System.Text.StringBuilder writer )
		{
			PersistentUtils.WriteJsonString(writer, "Name", m_persistentLegacyGameHistory.Name);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonArrayBegin(writer, "LegacyValues");
			bool isFirst = true;
			foreach( string legacyValue in LegacyValues.Keys )
			{
				if( isFirst )
				{
					isFirst = false;
				}
				else
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonKeyValuePair(writer, legacyValue, LegacyValues[legacyValue].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

        public virtual void Load(BinaryReader reader, int version)
        {
		    // Store this so we can do version handling.
		    m_loadVersion = version;

			// Register this object as needing PostLoad() called on it after all loading has been done.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            // version = the version from the file to load from (i.e. the old one!!!)
            switch (m_loadVersion)
            {
            case 1:
                LoadVersion1(reader);
                return;

            default:
                throw new Exception("Invalid version number " + version + " passed into LegacyGameHistory.");
            }
        }
		
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
	        SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
           m_persistentLegacyGameHistory.Name = PersistentUtils.ReadString(reader);

			LegacyValues.Clear();

            int legacyValueCount = PersistentUtils.ReadInt(reader);
			List<string> keys = new List<string>();
			for( int i = 0; i < legacyValueCount; i++ )
			{
                keys.Add(PersistentUtils.ReadString(reader));
			}
			List<int> values = new List<int>();
			for( int i = 0; i < legacyValueCount; i++ )
			{
                values.Add(PersistentUtils.ReadInt(reader));
			}
			for( int i = 0; i < legacyValueCount; i++ )
			{
				LegacyValues.Add(keys[i], values[i]);
			}
		}
		

		public virtual Guid GetTypeID()
		{
			return LegacyGameHistory.TypeID;
		}

        /// <summary>
        /// Delete if file exists
        /// </summary>
        public void Delete()
        {
            if (System.IO.File.Exists(FileName))
            {
                System.IO.File.Delete(FileName);
            }
        }

        #endregion
        
        #endregion
	}
}
