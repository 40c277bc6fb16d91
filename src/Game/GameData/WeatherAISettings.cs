/*
 * Reads five float tuning values for weather cover behaviour from a JSON object: a maximum
 * distance, plus minimum and maximum delays for seeking and for leaving cover. Parse walks the
 * tokens until the object's closing brace and matches each property name exactly. Properties may
 * come in any order, a repeated name keeps its last value, and a missing one stays 0.
 */
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class WeatherAISettings : Onyx.GameDataStructure
    {
		public WeatherAISettings()
		{
		}
		
		public float SeekCoverMaxDistance { get; private set; }
		public float SeekCoverMinDelay { get; private set; }
		public float SeekCoverMaxDelay { get; private set; }
		public float LeaveCoverMinDelay { get; private set; }
		public float LeaveCoverMaxDelay { get; private set; }
		
        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("SeekCoverMaxDistance"))
		            {
		                // ReadAsDecimal returns a nullable decimal, so a JSON null here makes the
		                // float cast throw InvalidOperationException instead of storing 0.
		                SeekCoverMaxDistance = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("SeekCoverMinDelay"))
		            {
		                SeekCoverMinDelay = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("SeekCoverMaxDelay"))
		            {
		                SeekCoverMaxDelay = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("LeaveCoverMinDelay"))
		            {
		                LeaveCoverMinDelay = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("LeaveCoverMaxDelay"))
		            {
		                LeaveCoverMaxDelay = (float) jsonReader.ReadAsDecimal();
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
