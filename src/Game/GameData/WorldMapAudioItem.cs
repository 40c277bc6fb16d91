/*
 * Binds one WorldMapAudioEventType to an audio event name, read from a JSON object. The type comes
 * from its enum name through a case-sensitive Enum.Parse, which throws for a name the enum lacks.
 * The two properties can appear in either order, and the loop ends at the closing brace.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class WorldMapAudioItem : Onyx.GameDataStructure
    {
       
		public WorldMapAudioItem()
		{
		}

		public WorldMapAudioEventType EventType { get; private set; }
		public string AudioEvent { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;

	                if (propName.Equals("EventType"))
		            {
		                EventType = (WorldMapAudioEventType)System.Enum.Parse(typeof(WorldMapAudioEventType), jsonReader.ReadAsString());
		            }
		            else if (propName.Equals("AudioEvent"))
		            {
		                AudioEvent = jsonReader.ReadAsString();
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
