/*
 * Gathers world map audio: an array of WorldMapAudioItem entries and two MultiSoundEvent groups,
 * one for land pathing and one for water pathing. Each group is created fresh and filled by the
 * base class's Parse(reader, target) overload before this loop carries on.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class WorldMapAudioEventListStructure : Onyx.GameDataStructure
    {
		public WorldMapAudioEventListStructure()
		{
		}

		public WorldMapAudioItem[] WorldMapAudioEvents { get; set; }
		public MultiSoundEvent LandPathingAudioEvents { get; set; }
		public MultiSoundEvent WaterPathingAudioEvents { get; set; }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;

                    if (propName.Equals("WorldMapAudioEvents"))
	                {
		                WorldMapAudioEvents = ParseArray<WorldMapAudioItem>(jsonReader);
			        }
	                else if (propName.Equals("LandPathingAudioEvents"))
	                {
						LandPathingAudioEvents = new MultiSoundEvent();
		                // That overload has to read through the nested object's closing brace. If
		                // it left that brace unread, the EndObject check below would end this
		                // object's parsing early.
		                Parse(jsonReader, LandPathingAudioEvents);
			        }
	                else if (propName.Equals("WaterPathingAudioEvents"))
	                {
						WaterPathingAudioEvents = new MultiSoundEvent();
		                Parse(jsonReader, WaterPathingAudioEvents);
			        }
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
                {
					break;
            	}
	        }
        }
    }
}
