/*
 * Persists a list of SavedGameObject entries for the save system, as binary data that can be read
 * back and as JSON that is only written. Save writes the entry count, then for each entry its own
 * save version followed by its data (after calling PreSave), and LoadVersion1 reads that same
 * layout back. Load dispatches on the container version, and both load paths register this object
 * with SaveLoadManager. LoadJson reads nothing from its reader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
	[Serializable]
	public class GameObjectList : IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("215abe91-4301-449c-b128-58d6ace7c092");

		public const int SaveVersion = 1;

		[NonSerialized]
		int m_loadVersion = 0;

		[Serializable]
		class PersistentData
		{
			/// <summary>
			/// Marked NonSerialized so .NET serialization skips the list; its contents are
			/// persisted only through Save and Load.
			/// </summary>
			[NonSerialized]
			public List<SavedGameObject> GameObjects = new List<SavedGameObject>();
		};
		[HideInInspector]
		PersistentData m_persistentGameObjectList = new PersistentData();

		#region IPersistentData

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		public List<SavedGameObject> GameObjects
		{
			get { return m_persistentGameObjectList.GameObjects; }
			set { m_persistentGameObjectList.GameObjects = value; }
		}

		public virtual void PreSave()
		{ }

		public virtual void PostLoad()
		{ }

		public virtual bool ShouldSave()
		{
			return true;
		}

		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentGameObjectList.GameObjects.Count);
			for (int i = 0; i < m_persistentGameObjectList.GameObjects.Count; ++i)
			{
				PersistentUtils.WriteInt(writer, m_persistentGameObjectList.GameObjects[i].GetSaveVersion());
				var gameObject = m_persistentGameObjectList.GameObjects[i];
				gameObject.PreSave();
				// Storing the entry back keeps any changes PreSave made to the local copy if
				// SavedGameObject is a value type.
				m_persistentGameObjectList.GameObjects[i] = gameObject;
				m_persistentGameObjectList.GameObjects[i].Save(writer);
			}
		}

		public virtual void SaveJson(System.Text.StringBuilder writer)
		{
			PersistentUtils.WriteJsonArrayBegin(writer, "GameObjects");
			for (int i = 0; i < m_persistentGameObjectList.GameObjects.Count; ++i)
			{
				// A comma goes before every element except the first, so there is no trailing
				// comma; an empty list yields an empty array.
				if (i != 0)
					PersistentUtils.WriteJsonComma(writer);
				PersistentUtils.WriteJsonObjectBegin(writer);
				var gameObject = m_persistentGameObjectList.GameObjects[i];
				gameObject.PreSave();
				m_persistentGameObjectList.GameObjects[i] = gameObject;
				m_persistentGameObjectList.GameObjects[i].SaveJson(writer);
				PersistentUtils.WriteJsonObjectEnd(writer);
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			// Only version 1 is accepted; any other value throws, after the object has already
			// been registered with SaveLoadManager.
			switch (m_loadVersion)
			{
				case SaveVersion:
					{
						LoadVersion1(reader);
						break;
					}
				default:
					throw new Exception("Invalid version number " + version + " passed into GameObjectList.");
			}
		}

		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}

		void LoadVersion1(BinaryReader reader)
		{
			// Clearing first makes loading replace existing entries rather than append to them.
			GameObjects.Clear();
			int gameObjectsCount = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < gameObjectsCount; ++i)
			{
				// Each entry's own version comes before its data, matching the order Save writes.
				int saveVersion = PersistentUtils.ReadInt(reader);
				var gameObject = new SavedGameObject();
				gameObject.Load(reader, saveVersion);
				m_persistentGameObjectList.GameObjects.Add(gameObject);
			}
		}
		#endregion //IPersistentData
	}
};
