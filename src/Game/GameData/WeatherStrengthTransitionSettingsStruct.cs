/*
 * Carries the settings for moving between weather strengths: one transition time and one float
 * each for the light, moderate and heavy levels. Parse copies these four numbers from a JSON
 * object, matching names exactly and stopping at the object's closing brace. Absent keys stay 0,
 * and a repeated key keeps its last value.
 */
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class WeatherStrengthTransitionSettingsStruct : Onyx.GameDataStructure
    {
		public WeatherStrengthTransitionSettingsStruct()
		{
		}
		
		public float TransitionTime { get; private set; }
		
		public float LightStrength { get; private set; }
		public float ModerateStrength { get; private set; }
		public float HeavyStrength { get; private set; }
		
        public override void Parse(JsonTextReader jsonReader)
        {
			// The loop stops at the first EndObject it reads, which for a flat object of numbers
			// is this object's own closing brace.
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("TransitionTime"))
		            {
		                TransitionTime = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("LightStrength"))
		            {
		                LightStrength = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("ModerateStrength"))
		            {
		                ModerateStrength = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("HeavyStrength"))
		            {
		                HeavyStrength = (float) jsonReader.ReadAsDecimal();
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
