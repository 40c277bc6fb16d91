/*
 * Lists the maps that belong to an encounter biome. Parse reads the map IDs into MapsIDs.
 * UpdateReferences then builds Maps with exactly one entry per ID, in the same order, using
 * MapGameData.Empty where an ID is Guid.Empty or does not resolve to a MapGameData, so Maps[i]
 * always matches MapsIDs[i].
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class EncounterBiomeComponent : Onyx.GameDataComponent
    {
        private static EncounterBiomeComponent s_empty;

        public EncounterBiomeComponent()
            : base()
        {

        }

        #region properties

        /// <summary>
        /// Gets the empty.
        /// </summary>
        public static EncounterBiomeComponent Empty
        {
            get
            {
                if(s_empty == null)
                {
                    s_empty = new EncounterBiomeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public List<MapGameData> Maps { get; private set; }
        /// <summary>
        /// Null until Parse sees a MapsIDs property; a null list makes UpdateReferences produce an
        /// empty Maps.
        /// </summary>
        public List<Guid> MapsIDs { get; private set; }

        #endregion // properties

        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            // A new list is made on each call, so calling UpdateReferences again replaces the
            // entries rather than appending to them.
            Maps = new List<MapGameData>();
            if(MapsIDs != null)
            {
                for(int i = 0; i < MapsIDs.Count; ++i)
                {
                    // Example: IDs [A, Guid.Empty, B], where only A resolves, give Maps [A's data,
                    // Empty, Empty], with a count of 3.
                    if(MapsIDs[i] != Guid.Empty)
                    {
                        MapGameData data = gameDataManager.GetGameDataObject(MapsIDs[i]) as MapGameData;
                        if(data != null)
                        {
                            Maps.Add(data);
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

        #region Init Empty Component
        /// <summary>
        /// The shared Empty instance gets an empty Maps list, while its MapsIDs stays null.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            Maps = new List<MapGameData>();
        }
        #endregion // Init Empty Component

        #region Serialization and Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until this object's EndObject; only MapsIDs is stored, and other
            // properties are passed over.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string val = jsonReader.Value as string;
                   if (val.Equals("MapsIDs"))
                    {
                        MapsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        #endregion // Serialization and Parsing
    }
}
