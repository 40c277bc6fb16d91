/*
 * Holds a city map zone record. Parse reads the city, main map, game zone and map list as GUIDs,
 * plus a display-name key, from JSON. UpdateReferences later turns those GUIDs into loaded game
 * data objects through an IGameDataProvider, so Parse must run first. After UpdateReferences,
 * every reference that cannot be resolved is the matching Empty placeholder rather than null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class CityMapZoneComponent : GameDataComponent
	{
		/// <summary>
		/// Created and filled by InitEmptyComponent on the first read of Empty; later reads return
		/// that same instance.
		/// </summary>
		private static CityMapZoneComponent s_empty;
		public static CityMapZoneComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CityMapZoneComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

        public CityGameData City
        {
            get;
            private set;
        }

        public Guid CityID
        {
            get;
            private set;
        }

        /// <summary>
        /// An integer key into the Maps string table rather than the text itself; the empty
        /// component sets it to -1.
        /// </summary>
        public int DisplayName
        {
            get;
            private set;
        }

        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.Maps;
            }
        }

        /// <summary>
        /// Both overloads look the key up in the Maps table; the second also passes a gender to the
        /// lookup.
        /// </summary>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Maps, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Maps, DisplayName, gender);
        }

        public MapGameData MainMap
        {
            get;
            private set;
        }

        public Guid MainMapID
        {
            get;
            private set;
        }

        public ZoneGameData GameZone
        {
            get;
            private set;
        }

        public Guid GameZoneID
        {
            get;
            private set;
        }

        public List<MapGameData> Maps
        {
            get;
            private set;
        }

        public List<Guid> MapsIDs
        {
            get;
            private set;
        }


        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast yields null both when no object has the ID and when the object is of
            // another type, so either case falls back to Empty.
            City = gameDataManager.GetGameDataObject(CityID) as CityGameData;

	        if (City == null)
	        {
		        City = CityGameData.Empty;
	        }
            MainMap = gameDataManager.GetGameDataObject(MainMapID) as MapGameData;

            if (MainMap == null)
            {
                MainMap = MapGameData.Empty;
            }

            GameZone = gameDataManager.GetGameDataObject(GameZoneID) as ZoneGameData;

            if (GameZone == null)
            {
                GameZone = ZoneGameData.Empty;
            }

            // Maps is rebuilt from scratch on each call and stays empty when MapsIDs is null.
            Maps = new List<MapGameData>();

	        if (MapsIDs != null)
	        {
		        // One entry is added per ID, so Maps keeps the count and order of MapsIDs: for IDs
		        // [A, Guid.Empty, unknown B] the result is [map A, MapGameData.Empty,
		        // MapGameData.Empty].
		        for (int index = 0; index < MapsIDs.Count; ++index)
		        {
			        if (MapsIDs[index] != Guid.Empty)
			        {
				        MapGameData mapGameData = gameDataManager.GetGameDataObject(MapsIDs[index]) as MapGameData;

				        if (mapGameData != null)
				        {
					        Maps.Add(mapGameData);
				        }
				        else
				        {
					        Maps.Add(MapGameData.Empty);
				        }
			        }
			        else
			        {
				        Maps.Add(MapGameData.Empty);
			        }
		        }
	        }
        }

        /// <summary>
        /// Gives the shared Empty instance placeholder references and an empty map list, while the
        /// GUID properties keep their default Guid.Empty.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            City = CityGameData.Empty;
            MainMap = MapGameData.Empty;
            GameZone = ZoneGameData.Empty;
            Maps = new List<MapGameData>();
            DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until the end of the current object and skips property names other than
            // the five listed.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    // new Guid throws on a value that is not a GUID string, and
                    // ReadAsInt32().Value throws when the token is null.
                    if (propertyName.Equals("CityID"))
                        CityID = new Guid(jsonReader.ReadAsString());
                    else if (propertyName.Equals("DisplayName"))
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("MainMapID"))
                        MainMapID = new Guid(jsonReader.ReadAsString());
                    else if (propertyName.Equals("GameZoneID"))
                        GameZoneID = new Guid(jsonReader.ReadAsString());
                    else if (propertyName.Equals("MapsIDs"))
                        MapsIDs = GameDataObject.ParseGuidArray(jsonReader);
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
