/*
 * Holds an ordered list of items given by GUID. Parse stores the GUIDs, and UpdateReferences, run
 * afterwards, builds the matching list of ItemGameData objects with ItemGameData.Empty wherever a
 * GUID is empty or cannot be resolved. Empty is a shared instance with an empty Items list.
 */
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class ItemListComponent : GameDataComponent
    {
        private static ItemListComponent s_empty;
        public static ItemListComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ItemListComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Null on a parsed instance until UpdateReferences runs.
        /// </summary>
        public List<ItemGameData> Items { get; private set; }
        public List<Guid> ItemsIDs { get; private set; }

        /// <summary>
        /// Rebuilds Items on every call, so repeated calls replace rather than extend it; with no
        /// ItemsIDs parsed the result is an empty list.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Items = new List<ItemGameData>();
            if (ItemsIDs != null)
            {
                for (int i = 0; i < ItemsIDs.Count; ++i)
                {
                    // Keeps one entry per ID so Items[i] corresponds to ItemsIDs[i]: IDs [X,
                    // Guid.Empty] where X resolves give [item X, ItemGameData.Empty].
                    if (ItemsIDs[i] != Guid.Empty)
                    {
                        ItemGameData result = gameDataManager.GetGameDataObject(ItemsIDs[i]) as ItemGameData;
                        if (result != null)
                        {
                            Items.Add(result);
                        }
                        else
                        {
                            Items.Add(ItemGameData.Empty);
                        }
                    }
                    else
                    {
                        Items.Add(ItemGameData.Empty);
                    }
                }
            }

        }

        protected override void InitEmptyComponent()
        {
            Items = new List<ItemGameData>();
        }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("ItemsIDs"))
                    {
                        ItemsIDs = GameDataObject.ParseGuidArray( jsonReader );
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
