using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Onyx;
using Game.GameData;

using Newtonsoft.Json;
using Game.UI;

namespace Game
{
	// STOP STOP!!!! This object is not supposed to get more complicated. If you want to store persistent data add it to the WorldMapGlobal object.
	// What this script contains should get simpler with time as it gets more refactored 

	[Serializable]
	public class WorldMap : SingletonBehavior<WorldMap>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("f444e594-9bfb-42bf-9e72-4264a5e763d1");
		public const int SaveVersion = 5;

		public static readonly OnyxEvent<WorldMapLocationGameData, MapVisibilityType> OnMapVisibilityChanged = new OnyxEvent<WorldMapLocationGameData, MapVisibilityType>();
		public static readonly OnyxEvent<WorldMapLocationGameData, bool> OnMapAcknowledgedChanged = new OnyxEvent<WorldMapLocationGameData, bool>();
		public static readonly OnyxEvent<MapGameData, AreaRestType> OnAreaAbleToRestChanged = new OnyxEvent<MapGameData, AreaRestType>();

		[NonSerialized]
		private int m_loadVersion;

		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public Dictionary<WorldMapLocationGameData, MapVisibilityType> VisibilityOverrides = new Dictionary<WorldMapLocationGameData, MapVisibilityType>();
			[NonSerialized]
			public List<WorldMapLocationGameData> VisitedMaps = new List<WorldMapLocationGameData>();
			[NonSerialized]
			public List<WorldMapLocationGameData> FogVisitedMaps = new List<WorldMapLocationGameData>();
			[NonSerialized]
			public List<WorldMapLocationGameData> UiAcknowledgedMaps = new List<WorldMapLocationGameData>();
			[NonSerialized]
			public bool EmbarkEnabled = true;
			[NonSerialized]
			public Dictionary<MapGameData, AreaRestType> RestOverrides = new Dictionary<MapGameData, AreaRestType>();
			[NonSerialized]
			public Dictionary<MapGameData, bool> WaitOverrides = new Dictionary<MapGameData, bool>();
			[NonSerialized]
			public Dictionary<MapGameData, bool> CanCampOverrides = new Dictionary<MapGameData, bool>();
		}

		[HideInInspector]
		private PersistentData m_persistentWorldMap = new PersistentData();
		private Dictionary<WorldMapLocationGameData, MapVisibilityType> VisibilityOverrides { get { return m_persistentWorldMap.VisibilityOverrides; } set { m_persistentWorldMap.VisibilityOverrides = value; } }
		private List<WorldMapLocationGameData> VisitedMaps { get { return m_persistentWorldMap.VisitedMaps; } set { m_persistentWorldMap.VisitedMaps = value; } }
		private List<WorldMapLocationGameData> FogVisitedMaps { get { return m_persistentWorldMap.FogVisitedMaps; } set { m_persistentWorldMap.FogVisitedMaps = value; } }
		private List<WorldMapLocationGameData> UiAcknowledgedMaps { get { return m_persistentWorldMap.UiAcknowledgedMaps; } set { m_persistentWorldMap.UiAcknowledgedMaps = value; } }
		public bool EmbarkEnabled { get { return m_persistentWorldMap.EmbarkEnabled; } set { m_persistentWorldMap.EmbarkEnabled = value; } }
		private Dictionary<MapGameData, AreaRestType> RestOverrides { get { return m_persistentWorldMap.RestOverrides; } set { m_persistentWorldMap.RestOverrides = value; } }
		private Dictionary<MapGameData, bool> WaitOverrides { get { return m_persistentWorldMap.WaitOverrides; } set { m_persistentWorldMap.WaitOverrides = value; } }
		private Dictionary<MapGameData, bool> CanCampOverrides { get { return m_persistentWorldMap.CanCampOverrides; } set { m_persistentWorldMap.CanCampOverrides = value; } }


		[SerializeField]
		private MapGameDataReference WorldMapGameData = new MapGameDataReference();

		[SerializeField]
		private MapGameDataReference WorldMapBackerBetaGameData = new MapGameDataReference();

		private static Dictionary<int, MapGameData> s_maps = new Dictionary<int, MapGameData>();
		private static List<CityMapZoneGameData> s_cityMapZones;
		private static ReadOnlyCollection<CityMapZoneGameData> s_cityMapZonesReadOnly;
		private static bool s_initialized = false;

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
		}


		public virtual void PostLoad()
		{
		}


		public virtual bool ShouldSave()
		{
			return true;
		}


		public virtual void Save(BinaryWriter writer)
		{
			// Save VisibilityOverrides
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.VisibilityOverrides.Count);
			foreach (var pair in VisibilityOverrides)
			{
				PersistentUtils.WriteGuid(writer, pair.Key.ID);
			}
			foreach (var pair in VisibilityOverrides)
			{
				PersistentUtils.WriteEnum(writer, pair.Value);
			}

			// Save VisitedMaps
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.VisitedMaps.Count);
			for (int i = 0; i < m_persistentWorldMap.VisitedMaps.Count; i++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentWorldMap.VisitedMaps[i].ID);
			}

			// Save FogVisitedMaps
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.FogVisitedMaps.Count);
			for (int i = 0; i < m_persistentWorldMap.FogVisitedMaps.Count; i++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentWorldMap.FogVisitedMaps[i].ID);
			}

			// Save UiAcknowledgedMaps
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.UiAcknowledgedMaps.Count);
			for (int i = 0; i < m_persistentWorldMap.UiAcknowledgedMaps.Count; i++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentWorldMap.UiAcknowledgedMaps[i].ID);
			}

			// Save EmbarkEnabled
			PersistentUtils.WriteBool(writer, m_persistentWorldMap.EmbarkEnabled);

			// Save RestOverrides
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.RestOverrides.Count);
			foreach (var pair in RestOverrides)
			{
				PersistentUtils.WriteGuid(writer, pair.Key.ID);
			}
			foreach (var pair in RestOverrides)
			{
				PersistentUtils.WriteEnum(writer, pair.Value);
			}

			// Save WaitOverrides
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.WaitOverrides.Count);
			foreach (var pair in WaitOverrides)
			{
				PersistentUtils.WriteGuid(writer, pair.Key.ID);
			}
			foreach (var pair in WaitOverrides)
			{
				PersistentUtils.WriteBool(writer, pair.Value);
			}

			// Save CanCampOverrides
			PersistentUtils.WriteInt(writer, m_persistentWorldMap.CanCampOverrides.Count);
			foreach (var pair in CanCampOverrides)
			{
				PersistentUtils.WriteGuid(writer, pair.Key.ID);
			}
			foreach (var pair in CanCampOverrides)
			{
				PersistentUtils.WriteBool(writer, pair.Value);
			}
		}

		public virtual void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonArrayBegin(writer, "VisibilityOverrides");
			bool firstMap = true;
			foreach (var pair in VisibilityOverrides)
			{
				if (firstMap)
				{
					firstMap = false;
				}
				else
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonKeyValuePair(writer, pair.Key.ID, VisibilityOverrides[pair.Key].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			// Visited Maps
			PersistentUtils.WriteJsonArrayBegin(writer, "VisitedMaps");
			for (int i = 0; i < m_persistentWorldMap.VisitedMaps.Count; i++)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentWorldMap.VisitedMaps[i].ID.ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			// Fog Visited Maps
			PersistentUtils.WriteJsonArrayBegin(writer, "FogVisitedMaps");
			for (int i = 0; i < m_persistentWorldMap.FogVisitedMaps.Count; i++)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentWorldMap.FogVisitedMaps[i].ID.ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			// UI Acknowledged Maps
			PersistentUtils.WriteJsonArrayBegin(writer, "UiAcknowledgedMaps");
			for (int i = 0; i < m_persistentWorldMap.UiAcknowledgedMaps.Count; i++)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentWorldMap.UiAcknowledgedMaps[i].ID.ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonBool(writer, "EmbarkEnabled", m_persistentWorldMap.EmbarkEnabled);
			PersistentUtils.WriteJsonComma(writer);

			// Rest Overrides
			PersistentUtils.WriteJsonArrayBegin(writer, "RestOverrides");
			{
				bool first = true;
				foreach (var pair in RestOverrides)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						PersistentUtils.WriteJsonComma(writer);
					}
					PersistentUtils.WriteJsonKeyValuePair(writer, pair.Key.ID, RestOverrides[pair.Key].ToString());
				}
				PersistentUtils.WriteJsonArrayEnd(writer);
				PersistentUtils.WriteJsonComma(writer);
			}

			// Wait Overrides
			PersistentUtils.WriteJsonArrayBegin(writer, "WaitOverrides");
			{
				bool first = true;
				foreach (var pair in WaitOverrides)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						PersistentUtils.WriteJsonComma(writer);
					}
					PersistentUtils.WriteJsonKeyValuePair(writer, pair.Key.ID, WaitOverrides[pair.Key].ToString());
				}
				PersistentUtils.WriteJsonArrayEnd(writer);
				PersistentUtils.WriteJsonComma(writer);
			}

			// Can Camp Overrides
			PersistentUtils.WriteJsonArrayBegin(writer, "CanCampOverrides");
			{
				bool first = true;
				foreach (var pair in CanCampOverrides)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						PersistentUtils.WriteJsonComma(writer);
					}

					PersistentUtils.WriteJsonKeyValuePair(writer, pair.Key.ID, CanCampOverrides[pair.Key].ToString());
				}
				PersistentUtils.WriteJsonArrayEnd(writer);
			}
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
				case SaveVersion: // SaveVersion
				LoadVersion5(reader);
					break;
				case 4:
					LoadVersion4(reader);
					break;
				case 3:
					LoadVersion3(reader);
					break;
				case 2:
					LoadVersion2(reader);
					break;
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into WorldMap.");
			}
		}

		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}

		private void LoadVersion5(BinaryReader reader)
		{
			// NOTE: Make sure that these changes match OnyxMenu.UpdateFogOfWarState()
			// Load VisibilityOverrides
			VisibilityOverrides.Clear();
			int numMaps = PersistentUtils.ReadInt(reader);
			var maps = new List<WorldMapLocationGameData>();
			for (int i = 0; i < numMaps; i++)
			{
				maps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				// just in case old save contains outdated guids
				// bad references will end up as empty game data
				// defaulting to hidden on the world map
				if (maps[i] == null)
				{
					maps[i] = WorldMapLocationGameData.Empty;
				}
			}
			var visibilities = new List<MapVisibilityType>();
			for (int i = 0; i < numMaps; i++)
			{
				visibilities.Add((MapVisibilityType)PersistentUtils.ReadEnum(reader, typeof(MapVisibilityType)));
			}
			for (int i = 0; i < numMaps; i++)
			{
				VisibilityOverrides[maps[i]] = visibilities[i];
			}

			// Load VisitedMaps
			VisitedMaps.Clear();
			int numVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numVisitedMaps; i++)
			{
				m_persistentWorldMap.VisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.VisitedMaps[i] == null)
				{
					m_persistentWorldMap.VisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load FogVisitedMaps
			FogVisitedMaps.Clear();
			int numFogVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numFogVisitedMaps; i++)
			{
				m_persistentWorldMap.FogVisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.FogVisitedMaps[i] == null)
				{
					m_persistentWorldMap.FogVisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load UiAcknowledgedMaps
			UiAcknowledgedMaps.Clear();
			int numUiAcknowledgedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numUiAcknowledgedMaps; i++)
			{
				m_persistentWorldMap.UiAcknowledgedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.UiAcknowledgedMaps[i] == null)
				{
					m_persistentWorldMap.UiAcknowledgedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load EmbarkEnabled
			m_persistentWorldMap.EmbarkEnabled = PersistentUtils.ReadBool(reader);


			// Load RestOverrides
			RestOverrides.Clear();
			int numRestMaps = PersistentUtils.ReadInt(reader);
			var restMaps = new List<MapGameData>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (restMaps[i] == null)
				{
					restMaps[i] = MapGameData.Empty;
				}
			}
			var restTypes = new List<AreaRestType>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restTypes.Add((AreaRestType)PersistentUtils.ReadEnum(reader, typeof(AreaRestType)));
			}
			for (int i = 0; i < numRestMaps; i++)
			{
				RestOverrides[restMaps[i]] = restTypes[i];
			}

			// Load Wait Overrides
			WaitOverrides.Clear();
			int numWaitOverrides = PersistentUtils.ReadInt(reader);
			var waitMaps = new List<MapGameData>();
			for (int i = 0; i < numWaitOverrides; i++)
			{
				waitMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (waitMaps[i] == null)
				{
					waitMaps[i] = MapGameData.Empty;
				}
			}
			var waitTypes = new List<bool>();
			for (int i = 0; i < numWaitOverrides; i++)
			{
				waitTypes.Add(PersistentUtils.ReadBool(reader));
			}
			for (int i = 0; i < numWaitOverrides; i++)
			{
				WaitOverrides[waitMaps[i]] = waitTypes[i];
			}

			// Load CanCampOverrides
			CanCampOverrides.Clear();
			int numCanCampMaps = PersistentUtils.ReadInt(reader);
			var canCampMaps = new List<MapGameData>();
			for (int i = 0; i < numCanCampMaps; i++)
			{
				canCampMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (canCampMaps[i] == null)
				{
					canCampMaps[i] = MapGameData.Empty;
				}
			}
			var canCampTypes = new List<bool>();
			for (int i = 0; i < numCanCampMaps; i++)
			{
				canCampTypes.Add(PersistentUtils.ReadBool(reader));
			}
			for (int i = 0; i < numCanCampMaps; i++)
			{
				CanCampOverrides[canCampMaps[i]] = canCampTypes[i];
			}
		}

		// Version 4 parsing of load data
		private void LoadVersion4(BinaryReader reader)
		{
			// NOTE: Make sure that these changes match OnyxMenu.UpdateFogOfWarState()
			// Load VisibilityOverrides
			VisibilityOverrides.Clear();
			int numMaps = PersistentUtils.ReadInt(reader);
			var maps = new List<WorldMapLocationGameData>();
			for (int i = 0; i < numMaps; i++)
			{
				maps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);

				// just in case old save contains outdated guids
				// bad references will end up as empty game data
				// defaulting to hidden on the world map
				if (maps[i] == null)
				{
					maps[i] = WorldMapLocationGameData.Empty;
				}
			}
			var visibilities = new List<MapVisibilityType>();
			for (int i = 0; i < numMaps; i++)
			{
				visibilities.Add((MapVisibilityType)PersistentUtils.ReadEnum(reader, typeof(MapVisibilityType)));
			}
			for (int i = 0; i < numMaps; i++)
			{
				VisibilityOverrides[maps[i]] = visibilities[i];
			}

			// Load VisitedMaps
			VisitedMaps.Clear();
			int numVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numVisitedMaps; i++)
			{
				m_persistentWorldMap.VisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.VisitedMaps[i] == null)
				{
					m_persistentWorldMap.VisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load FogVisitedMaps
			FogVisitedMaps.Clear();
			int numFogVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numFogVisitedMaps; i++)
			{
				m_persistentWorldMap.FogVisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.FogVisitedMaps[i] == null)
				{
					m_persistentWorldMap.FogVisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load UiAcknowledgedMaps
			UiAcknowledgedMaps.Clear();
			int numUiAcknowledgedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numUiAcknowledgedMaps; i++)
			{
				m_persistentWorldMap.UiAcknowledgedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.UiAcknowledgedMaps[i] == null)
				{
					m_persistentWorldMap.UiAcknowledgedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load EmbarkEnabled
			m_persistentWorldMap.EmbarkEnabled = PersistentUtils.ReadBool(reader);


			// Load RestOverrides
			RestOverrides.Clear();
			int numRestMaps = PersistentUtils.ReadInt(reader);
			var restMaps = new List<MapGameData>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (restMaps[i] == null)
				{
					restMaps[i] = MapGameData.Empty;
				}
			}
			var restTypes = new List<AreaRestType>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restTypes.Add((AreaRestType)PersistentUtils.ReadEnum(reader, typeof(AreaRestType)));
			}
			for (int i = 0; i < numRestMaps; i++)
			{
				RestOverrides[restMaps[i]] = restTypes[i];
			}

			// Load Wait Overrides
			WaitOverrides.Clear();
			int numWaitOverrides = PersistentUtils.ReadInt(reader);
			var waitMaps = new List<MapGameData>();
			for (int i = 0; i < numWaitOverrides; i++)
			{
				waitMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (waitMaps[i] == null)
				{
					waitMaps[i] = MapGameData.Empty;
				}
			}
			var waitTypes = new List<bool>();
			for (int i = 0; i < numWaitOverrides; i++)
			{
				waitTypes.Add(PersistentUtils.ReadBool(reader));
			}
			for (int i = 0; i < numWaitOverrides; i++)
			{
				WaitOverrides[waitMaps[i]] = waitTypes[i];
			}
		}

		// Version 3 parsing of load data
		private void LoadVersion3(BinaryReader reader)
		{
			// NOTE: Make sure that these changes match OnyxMenu.UpdateFogOfWarState()
			// Load VisibilityOverrides
			VisibilityOverrides.Clear();
			int numMaps = PersistentUtils.ReadInt(reader);
			var maps = new List<WorldMapLocationGameData>();
			for (int i = 0; i < numMaps; i++)
			{
				maps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);

				// just in case old save contains outdated guids
				// bad references will end up as empty game data
				// defaulting to hidden on the world map
				if (maps[i] == null)
				{
					maps[i] = WorldMapLocationGameData.Empty;
				}
			}
			var visibilities = new List<MapVisibilityType>();
			for (int i = 0; i < numMaps; i++)
			{
				visibilities.Add((MapVisibilityType)PersistentUtils.ReadEnum(reader, typeof(MapVisibilityType)));
			}
			for (int i = 0; i < numMaps; i++)
			{
				VisibilityOverrides[maps[i]] = visibilities[i];
			}

			// Load VisitedMaps
			VisitedMaps.Clear();
			int numVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numVisitedMaps; i++)
			{
				m_persistentWorldMap.VisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.VisitedMaps[i] == null)
				{
					m_persistentWorldMap.VisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load FogVisitedMaps
			FogVisitedMaps.Clear();
			int numFogVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numFogVisitedMaps; i++)
			{
				m_persistentWorldMap.FogVisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.FogVisitedMaps[i] == null)
				{
					m_persistentWorldMap.FogVisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load EmbarkEnabled
			m_persistentWorldMap.EmbarkEnabled = PersistentUtils.ReadBool(reader);


			// Load RestOverrides
			RestOverrides.Clear();
			int numRestMaps = PersistentUtils.ReadInt(reader);
			var restMaps = new List<MapGameData>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (restMaps[i] == null)
				{
					restMaps[i] = MapGameData.Empty;
				}
			}
			var restTypes = new List<AreaRestType>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restTypes.Add((AreaRestType)PersistentUtils.ReadEnum(reader, typeof(AreaRestType)));
			}
			for (int i = 0; i < numRestMaps; i++)
			{
				RestOverrides[restMaps[i]] = restTypes[i];
			}

			// Load Wait Overrides
			WaitOverrides.Clear();
			int numWaitOverrides = PersistentUtils.ReadInt(reader);
			var waitMaps = new List<MapGameData>();
			for (int i = 0; i < numWaitOverrides; i++)
			{
				waitMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (waitMaps[i] == null)
				{
					waitMaps[i] = MapGameData.Empty;
				}
			}
			var waitTypes = new List<bool>();
			for (int i = 0; i < numWaitOverrides; i++)
			{
				waitTypes.Add(PersistentUtils.ReadBool(reader));
			}
			for (int i = 0; i < numWaitOverrides; i++)
			{
				WaitOverrides[waitMaps[i]] = waitTypes[i];
			}
		}

		// Version 2 parsing of load data
		private void LoadVersion2(BinaryReader reader)
		{
			// NOTE: Make sure that these changes match OnyxMenu.UpdateFogOfWarState()
			// Load VisibilityOverrides
			VisibilityOverrides.Clear();
			int numMaps = PersistentUtils.ReadInt(reader);
			var maps = new List<WorldMapLocationGameData>();
			for (int i = 0; i < numMaps; i++)
			{
				maps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);

				// just in case old save contains outdated guids
				// bad references will end up as empty game data
				// defaulting to hidden on the world map
				if (maps[i] == null)
				{
					maps[i] = WorldMapLocationGameData.Empty;
				}
			}
			var visibilities = new List<MapVisibilityType>();
			for (int i = 0; i < numMaps; i++)
			{
				visibilities.Add((MapVisibilityType)PersistentUtils.ReadEnum(reader, typeof(MapVisibilityType)));
			}
			for (int i = 0; i < numMaps; i++)
			{
				VisibilityOverrides[maps[i]] = visibilities[i];
			}

			// Load VisitedMaps
			VisitedMaps.Clear();
			int numVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numVisitedMaps; i++)
			{
				m_persistentWorldMap.VisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.VisitedMaps[i] == null)
				{
					m_persistentWorldMap.VisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load FogVisitedMaps
			FogVisitedMaps.Clear();
			int numFogVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numFogVisitedMaps; i++)
			{
				m_persistentWorldMap.FogVisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.FogVisitedMaps[i] == null)
				{
					m_persistentWorldMap.FogVisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load EmbarkEnabled
			m_persistentWorldMap.EmbarkEnabled = PersistentUtils.ReadBool(reader);


			// Load RestOverrides
			RestOverrides.Clear();
			int numRestMaps = PersistentUtils.ReadInt(reader);
			var restMaps = new List<MapGameData>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData);
				if (restMaps[i] == null)
				{
					restMaps[i] = MapGameData.Empty;
				}
			}
			var restTypes = new List<AreaRestType>();
			for (int i = 0; i < numRestMaps; i++)
			{
				restTypes.Add((AreaRestType)PersistentUtils.ReadEnum(reader, typeof(AreaRestType)));
			}
			for (int i = 0; i < numRestMaps; i++)
			{
				RestOverrides[restMaps[i]] = restTypes[i];
			}
		}

		// Version 1 parsing of load data
		private void LoadVersion1(BinaryReader reader)
		{
			// NOTE: Make sure that these changes match OnyxMenu.UpdateFogOfWarState()
			// Load VisibilityOverrides
			VisibilityOverrides.Clear();
			int numMaps = PersistentUtils.ReadInt(reader);
			var maps = new List<WorldMapLocationGameData>();
			for (int i = 0; i < numMaps; i++)
			{
				maps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);

				// just in case old save contains outdated guids
				// bad references will end up as empty game data
				// defaulting to hidden on the world map
				if (maps[i] == null)
				{
					maps[i] = WorldMapLocationGameData.Empty;
				}
			}
			var visibilities = new List<MapVisibilityType>();
			for (int i = 0; i < numMaps; i++)
			{
				visibilities.Add((MapVisibilityType)PersistentUtils.ReadEnum(reader, typeof(MapVisibilityType)));
			}
			for (int i = 0; i < numMaps; i++)
			{
				VisibilityOverrides[maps[i]] = visibilities[i];
			}

			// Load VisitedMaps
			VisitedMaps.Clear();
			int numVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numVisitedMaps; i++)
			{
				m_persistentWorldMap.VisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.VisitedMaps[i] == null)
				{
					m_persistentWorldMap.VisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load FogVisitedMaps
			FogVisitedMaps.Clear();
			int numFogVisitedMaps = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < numFogVisitedMaps; i++)
			{
				m_persistentWorldMap.FogVisitedMaps.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData);
				if (m_persistentWorldMap.FogVisitedMaps[i] == null)
				{
					m_persistentWorldMap.FogVisitedMaps[i] = WorldMapLocationGameData.Empty;
				}
			}

			// Load EmbarkEnabled
			m_persistentWorldMap.EmbarkEnabled = PersistentUtils.ReadBool(reader);
		}

		public MapGameDataReference GetWorldMapGameData()
		{
			if (GameState.BackerBetaMode) return WorldMapBackerBetaGameData;
			return WorldMapGameData;
		}

		public MapGameDataReference GetWorldMapGameData(bool beta)
		{
		    return beta ? WorldMapBackerBetaGameData : WorldMapGameData;
		}

        protected override void OnyxAwake()
		{
			base.OnyxAwake();
			InitializeMapList();
		}


		private static void InitializeMapList()
		{
			if (s_initialized == false)
			{
                s_cityMapZones = new List<CityMapZoneGameData>();
                ResourceManager.GetGameDataObjects(s_cityMapZones);
                s_cityMapZonesReadOnly = new ReadOnlyCollection<CityMapZoneGameData>(s_cityMapZones);
                
                s_maps.Clear();

				List<MapGameData> loadedMaps = new List<MapGameData>();
				ResourceManager.GetGameDataObjects(loadedMaps);
				foreach (var map in loadedMaps)
				{
					// We expect to find some nulls due to upgraded files.
					if (map == null)
					{
						continue;
					}
					if (map.MapType == MapType.None)
					{
						// We reference this in code when determining the type of map that is loaded.
						// Its important that we catch this bad data asap.
						UIDebug.LogOnScreenWarning("MapGameData '" + map.DebugName + "' has bad map type 'None'.", UIDebug.Department.Design, 10.0f);
						continue;
					}
					if (s_maps.ContainsKey((int)map.MapType))
					{
						UIDebug.LogOnScreenWarning("MapGameData '" + map.DebugName + "' has the same type as '" + s_maps[(int)map.MapType].DebugName + ".", UIDebug.Department.Design, 10.0f);
						continue;
					}
					s_maps.Add((int)map.MapType, map);
				}

				s_initialized = true;
			}
		}

		public static CityGameData WillUseCityMap()
		{
			// is player's destination a road near the city?
			if (WorldMapGlobal.Instance.PlayerLastCityMapRoad != Guid.Empty) return UICityMapManager.GetCityForRoad(WorldMapGlobal.Instance.PlayerLastCityMapRoad);

			// are we just in the city map already?
			return UICityMapManager.GetCityForMap(GameState.Instance.CurrentMap);
		}

		#region SceneLevel Routines
		public void ShowWorldMap(bool allowTravel)
		{
			// Make sure we're properly set before calling UICityMapManager.ShowMapForCity.
			// 'AllowTravel' is checked in our instantiated cities' 'Awake' function.
			WorldMapGlobal.Instance.AllowTravel = allowTravel;

			var city = WillUseCityMap();

			if(!city.IsNullOrEmpty())
			{
				UICityMapManager.ShowMapForCity(city);
			}
			else
			{
				// If we're at a map not linked to a city, load the world map as a separate scene
				ShowFreeWorldMap(allowTravel);
			}
		}

		// This is the old standard show world map routine
		// Show world map in its own standalone scene
		public void ShowFreeWorldMap(bool allowTravel)
		{
			if (SceneLoadManager.Instance.IsSceneLoaded(GetWorldMapGameData().Data))
			{
				// World map scene is already loaded.
				return;
			}

			UICityMapManager.HideMaps();

			// Flag whether we are allowed to travel from the World Map (only when coming from an arena)
			WorldMapGlobal.Instance.AllowTravel = allowTravel;

			// Save the map we are leaving, so we can remove the camera from it
			WorldMapGlobal.Instance.LoadedWorldMapFromScene = GameState.Instance.CurrentMap;

			if (WorldMapGlobal.Instance.AllowTravel)
			{
				GameState.ChangeLevel(GetWorldMapGameData().Data);
			}
			else
			{
				// This is a hack exploited here as a crude fix that allows us to display the world map on top of the arena
				// The additive scene of the world map doesn't change the playing field in editor... but still cleans it up
				var localContainer = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
				if (localContainer)
				{
					localContainer.gameObject.SetActive(false);
				}

				var zoneContainer = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.Zone);
				if (zoneContainer)
				{
					zoneContainer.gameObject.SetActive(false);
				}
				var container = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene);
				container.gameObject.SetActive(false);

				SceneLoadManager.Instance.LoadScene(GetWorldMapGameData().SceneName, SceneLoadMode.Additive);
			}
		}

		public void HideWorldMap()
		{
			var localContainer = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
			if (localContainer)
			{
				localContainer.gameObject.SetActive(true);
			}

			var zoneContainer = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.Zone);
			if (zoneContainer)
			{
				zoneContainer.gameObject.SetActive(true);
			}
			var container = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene);
			container.gameObject.SetActive(true);

			SceneManager.UnloadScene(GetWorldMapGameData().SceneName);
		}
		#endregion

		public bool GetCanAccessStash(MapType map)
		{
			MapGameData mapData = GetMapData(map);
			return mapData.CanAccessStash;
		}

		public static IList<CityMapZoneGameData> GetAllCityMapZones()
		{
			InitializeMapList();
            return s_cityMapZonesReadOnly;
		}

		public static IEnumerable<MapGameData> GetAllMapDatas()
		{
			InitializeMapList();
			return s_maps.Values;
		}

		public static IEnumerable<MapGameData> GetVisibleMapDatas()
		{
			InitializeMapList();
			return s_maps.Values.Where(data => IsVisibleType(WorldMap.Instance.GetVisibility(data.MapType)));
		}

		public static MapGameData GetMasterSceneForAdditiveScene(MapType additiveSceneMapType)
		{
			InitializeMapList();
			foreach (var pair in s_maps)
			{
				for(int i = 0; i < pair.Value.AdditiveSceneLayers.Count; i++ )
				{
					MapGameData level = pair.Value.AdditiveSceneLayers[i];
					if (level.MapType == additiveSceneMapType)
					{
						return pair.Value;
					}
				}
			}
			return null;
		}

		public static MapGameData GetMapDataByPath(string path)
		{
			InitializeMapList();
			foreach(var pair in s_maps)
			{
				if(System.IO.Path.GetFileNameWithoutExtension(pair.Value.Path).Equals(System.IO.Path.GetFileNameWithoutExtension(path), StringComparison.OrdinalIgnoreCase))
				{
					return pair.Value;
				}
			}
			return null;
		}
		
		public static MapGameData GetMapDataBySceneName(string sceneName)
		{
			InitializeMapList();
			foreach(var pair in s_maps)
			{
				if(System.IO.Path.GetFileNameWithoutExtension(pair.Value.SceneName).Equals(sceneName, StringComparison.OrdinalIgnoreCase))
				{
					return pair.Value;
				}
			}
			return null;
		}
		
		public static MapGameData GetMapData(MapType type)
		{
            if (type == MapType.None) return null;

            InitializeMapList();

            MapGameData mapdata;
            if (s_maps.TryGetValue((int)type, out mapdata))
            {
                return mapdata;
            }

            return null;
		}

		public static MapGameData GetMapData(string name)
		{
			try
			{
				MapType mapType = (MapType)Enum.Parse(typeof(MapType), name, true);
				return GetMapData(mapType);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		public bool GetFogVisited(WorldMapLocationGameData data)
		{
			return FogVisitedMaps.Contains(data);
		}

		public void SetFogVisited(WorldMapLocationGameData data)
		{
			if (FogVisitedMaps.Contains(data) == false)
			{
				FogVisitedMaps.Add(data);
			}
		}


		public static bool IsVisibleType(MapVisibilityType type)
		{
			// Not Visible if Hidden or DeveloperOnly
			return (type != MapVisibilityType.Hidden && type != MapVisibilityType.DeveloperOnly);
		}


		public static bool IsUnlockedType(MapVisibilityType type)
		{
			// Visible, but haven't seen the marker animation yet
			return (type == MapVisibilityType.Unidentified || type == MapVisibilityType.Unlocked);
		}

		public static bool IsIdentifiedType(MapVisibilityType type)
		{
			// Have seen the marker animation already

			// NOTE: seems to be the same as 'IsUnlocked', but these are two different concepts
			//		 One refers to the visible on the map, the other refers to whether you've seen the marker animation
			return (type == MapVisibilityType.Unlocked || type == MapVisibilityType.Locked);
		}

		public MapVisibilityType GetVisibility(MapType map)
		{
			MapGameData data = GetMapData(map);
			return GetVisibility(data);
		}

		public MapVisibilityType GetVisibility(WorldMapLocationGameData data)
		{
			if (data == null)
			{
				return MapVisibilityType.DeveloperOnly;
			}

			MapVisibilityType visibility;
			if (VisibilityOverrides.TryGetValue(data, out visibility))
			{
				return visibility;
			}
			return data.StartingVisibility;
		}

		public void SetVisibility(WorldMapLocationGameData data, MapVisibilityType visibility)
		{
			if (data == null)
			{
				return;
			}
			VisibilityOverrides[data] = visibility;
			OnMapVisibilityChanged.Trigger(data, visibility);
		}

		public void SetVisibility(MapType map, MapVisibilityType visibility)
		{
			MapGameData data = GetMapData(map);
			SetVisibility(data, visibility);
		}

		/// <summary>
		/// Set Allow camping on a specific map type, false to disallow regaining stability or health, ability to log out, etc.
		/// </summary>
		public void SetCanRest(MapGameData data, AreaRestType restType)
		{
			if (data == null)
			{
				return;
			}

			RestOverrides[data] = restType;
			OnAreaAbleToRestChanged.Trigger(data, restType);
		}

		public void SetCanCamp(MapGameData data, bool canCamp)
		{
			if (data == null)
			{
				return;
			}

			CanCampOverrides[data] = canCamp;
			OnAreaAbleToRestChanged.Trigger(data, canCamp ? AreaRestType.CanRest : AreaRestType.CantRest);
		}

		/// <summary>
		/// Set Allow camping on a specific map type, false to disallow regaining stability or health, ability to log out, etc.
		/// </summary>
		public void SetCanRest(MapType map, AreaRestType restType)
		{
			MapGameData data = GetMapData(map);
			SetCanRest(data, restType);
		}

		/// <summary>
		/// Get the flag to determine whether to allow camping on a specific map type, false to disallow regaining stability or health, ability to log out, etc.
		/// </summary>
		public AreaRestType GetCanRest(MapType map)
		{
			MapGameData data = GetMapData(map);
			return GetCanRest(data);
		}

		/// <summary>
		/// Get the flag to determine whether to allow camping on a specific map type, false to disallow regaining stability or health, ability to log out, etc. For Gameplay 2.0
		/// </summary>
		public AreaRestType GetCanRest(MapGameData data)
		{
			if (data == null)
			{
				return AreaRestType.Default;
			}

			AreaRestType restType;
			if (RestOverrides.TryGetValue(data, out restType))
			{
				return restType;
			}

			return AreaRestType.Default;
		}

		/// <summary>
		/// Gets the raw override for the camping/"stop for the day" button. No default behavior.
		/// </summary>
		public bool GetOverriddenCanCamp(MapGameData data)
		{
			if (data == null)
			{
				return false;
			}

			bool value = false;
			CanCampOverrides.TryGetValue(data, out value);

			return value;
		}

		/// <summary>
		/// Set Allow waiting on a specific map type, false to disallow waiting, including the ability to sleep and wake up later, similar to camping.
		/// </summary>
		public void SetCanWait(MapGameData data, bool canWait)
		{
			if (data == null)
			{
				return;
			}

			WaitOverrides[data] = canWait;
		}

		/// <summary>
		/// Set Allow waiting on a specific map type, false to disallow waiting, including the ability to sleep and wake up later, similar to camping.
		/// </summary>
		public void SetCanWait(MapType map, bool canWait)
		{
			MapGameData data = GetMapData(map);
			SetCanWait(data, canWait);
		}

		/// <summary>
		/// Get the flag to determine whether to allow waiting on a specific map type, false to disallow waiting, including the ability to sleep and wake up later, similar to camping.
		/// </summary>
		public bool GetCanWait(MapType map)
		{
			MapGameData data = GetMapData(map);
			return GetCanWait(data);
		}

		/// <summary>
		/// Get the flag to determine whether to allow waiting on a specific map type, false to disallow waiting, including the ability to sleep and wake up later, similar to camping.
		/// </summary>
		public bool GetCanWait(MapGameData data)
		{
			bool canWait = true;

			if (data == null)
			{
				return true;
			}

			if (WaitOverrides.TryGetValue(data, out canWait))
			{
				return canWait;
			}

			// Always allow if override is not found
			return true;
		}

		/// <summary>
		/// Sets the flag for this map being visited to true
		/// </summary>
		public void SetHasVisited(WorldMapLocationGameData data)
		{
			if (VisitedMaps.Contains(data) == false)
			{
				VisitedMaps.Add(data);
			}
		}

		/// <summary>
		/// Gets the flag telling whether or not this map has been visited
		/// </summary>
		public bool HasVisited(WorldMapLocationGameData data)
		{
			return VisitedMaps.Contains(data);
		}

		/// <summary>
		/// Sets the flag for this map being acknowledged by the player to true.
		/// </summary>
		public void SetHasAcknowledgedInUi(WorldMapLocationGameData data)
		{
			if (!UiAcknowledgedMaps.Contains(data))
			{
				UiAcknowledgedMaps.Add(data);
				OnMapAcknowledgedChanged.Trigger(data, true);
			}
		}

		/// <summary>
		/// Returns the flag if this map location has been acknowledged by the player.
		/// </summary>
		public bool HasAcknowledgedInUi(WorldMapLocationGameData data)
		{
			return UiAcknowledgedMaps.Contains(data);
		}
	}
}
