/*
 * Holds the list of world map encounters used as arena encounters. Parse stores only their Guids.
 * UpdateReferences then builds the object list from those Guids, with one entry per ID, so
 * positions in both lists match.
 */
using System;
using Onyx;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;


namespace Game.GameData
{
    public class ArenaEncounterManagerComponent : GameDataComponent
    {
		private static ArenaEncounterManagerComponent s_empty;
		public ArenaEncounterManagerComponent() { }

		/// <summary>
		/// Lazily created on first access; InitEmptyComponent gives it an empty encounter list, and
		/// the instance is then shared.
		/// </summary>
		public static ArenaEncounterManagerComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ArenaEncounterManagerComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
        
		public List<WorldMapEncounterGameData> ArenaEncounterList{ get; private set; }
        public List<Guid> ArenaEncounterListIDs{ get; private set; }

        /// <summary>
        /// Rebuilt from scratch on each call. A Guid.Empty entry, or an ID whose lookup yields
        /// nothing of the right type, adds WorldMapEncounterGameData.Empty in its place, so IDs [A,
        /// Guid.Empty] give [objectA, Empty]. A null ID list leaves the list empty.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            ArenaEncounterList = new List<WorldMapEncounterGameData>();
			if( ArenaEncounterListIDs != null )
			{
				for( int i = 0; i < ArenaEncounterListIDs.Count; ++i )
				{
					if( ArenaEncounterListIDs[i] != Guid.Empty )
					{
						WorldMapEncounterGameData obj = gameDataManager.GetGameDataObject( ArenaEncounterListIDs[i] ) as WorldMapEncounterGameData;
						if( obj != null )
						{
							ArenaEncounterList.Add( obj );
						}
						else
						{
							ArenaEncounterList.Add( WorldMapEncounterGameData.Empty );
						}
					}
					else
					{
						ArenaEncounterList.Add( WorldMapEncounterGameData.Empty );
					}
				}
			}
		}

        protected override void InitEmptyComponent()
        {
            ArenaEncounterList = new List<WorldMapEncounterGameData>();
        }

        /// <summary>
        /// Reads only the ArenaEncounterListIDs key through ParseGuidArray and returns at the first
        /// EndObject.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;

					if( propName == "ArenaEncounterListIDs" )
						ArenaEncounterListIDs = ParseGuidArray( jsonReader );
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
