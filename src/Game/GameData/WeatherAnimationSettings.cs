/*
 * Holds a float proportion and a minimum and maximum reaction delay for weather animation, read
 * from a JSON object. Parse matches each property name exactly and case-sensitively, casts the
 * decimal it reads to float, and stops at the object's closing brace. Keys that are absent keep 0.
 */
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class WeatherAnimationSettings : Onyx.GameDataStructure
    {
		public WeatherAnimationSettings()
		{
		}
		
		public float ReacterProportion { get; private set; }
		public float MinimumReactionDelay { get; private set; }
		public float MaximumReactionDelay { get; private set; }
		
        public override void Parse(JsonTextReader jsonReader)
        {
			// For an unknown name whose value is a scalar, no branch matches, and the next Read
			// steps over that value.
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("ReacterProportion"))
		            {
		                ReacterProportion = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("MinimumReactionDelay"))
		            {
		                MinimumReactionDelay = (float) jsonReader.ReadAsDecimal();
		            }
	                else if (propName.Equals("MaximumReactionDelay"))
		            {
		                MaximumReactionDelay = (float) jsonReader.ReadAsDecimal();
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
