/*
 * Links an item to a shared sound bank name and to an inventory audio event list kept elsewhere as
 * game data. Parse records the list's GUID, and UpdateReferences, called afterwards, swaps it for
 * the InventoryItemAudioEventListGameData object, falling back to that type's Empty instance. The
 * shared Empty component starts out with that Empty list.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class ItemAudioComponent : GameDataComponent
    {
        private static ItemAudioComponent s_empty;
        public static ItemAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ItemAudioComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public string SharedItemSoundBank { get; private set; }
        /// <summary>
        /// Null on a parsed instance until UpdateReferences runs.
        /// </summary>
        public InventoryItemAudioEventListGameData InventoryAudioEventList { get; private set; }
        public Guid InventoryAudioEventListID { get; private set; }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A missing object and one of another type both make the as cast yield null, so both
            // fall back to the Empty list.
            InventoryAudioEventList = gameDataManager.GetGameDataObject(InventoryAudioEventListID) as InventoryItemAudioEventListGameData;
            if (InventoryAudioEventList == null)
            {
                InventoryAudioEventList = InventoryItemAudioEventListGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            InventoryAudioEventList = InventoryItemAudioEventListGameData.Empty;
        }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("SharedItemSoundBank"))
                    {
                        SharedItemSoundBank = jsonReader.ReadAsString();
                    }
                    else if (currentProperty.Equals("InventoryAudioEventListID"))
                    {
                        // new Guid throws on null or non-GUID text, which ends the parse.
                        InventoryAudioEventListID = new Guid(jsonReader.ReadAsString());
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
