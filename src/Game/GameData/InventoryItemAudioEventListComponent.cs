/*
 * Holds an array of InventoryAudioItem entries parsed from a JSON object; Empty is a shared
 * instance created on first access through the inherited InitEmptyComponent.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class InventoryItemAudioEventListComponent : GameDataComponent
    {
        private static InventoryItemAudioEventListComponent s_empty;
        public static InventoryItemAudioEventListComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new InventoryItemAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Unlike most properties in these components this has a public setter, so any caller can
        /// replace the array after parsing.
        /// </summary>
        public InventoryAudioItem[] ItemAudioEventList { get; set; }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("ItemAudioEventList"))
                    {
                        // ParseArray is handed the reader on the property name and builds the
                        // typed array from its value; without this property the array stays null.
                        ItemAudioEventList = GameDataObject.ParseArray<InventoryAudioItem>( jsonReader );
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
