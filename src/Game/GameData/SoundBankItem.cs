/*
 * Holds the name of one sound bank read from game data. Parse walks the tokens of the JSON object,
 * stores the SoundBank string when that property appears, and returns at the object's EndObject.
 * Other properties are passed over, and SoundBank stays null if the property is absent.
 */
using System;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;

namespace Game.GameData
{
    [GameDataInheritIgnore]
    public class SoundBankItem : GameDataStructure
    {
        public SoundBankItem()
        {
        }

        public String SoundBank { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string valueStr = jsonReader.Value as string;

                        if (valueStr.Equals("SoundBank"))
                        {
                            this.SoundBank = jsonReader.ReadAsString();
                        }
                        break;
                    case JsonToken.EndObject:
                        return;
                }
            }
        }
    }
}
