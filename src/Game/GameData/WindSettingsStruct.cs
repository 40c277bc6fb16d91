/*
 * Reads wind settings from JSON: a float transition time and an array of
 * IndividualWindSettingsStruct entries built by the shared ParseArray helper. StrengthSettings has
 * a public setter, unlike TransitionTime, and Parse leaves it untouched when the JSON omits it.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class WindSettingsStruct : Onyx.GameDataStructure
    {
		public WindSettingsStruct()
		{
		}
		
		public float TransitionTime { get; private set; }
		public IndividualWindSettingsStruct[] StrengthSettings { get; set; }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("TransitionTime"))
		            {
		                TransitionTime = (float) jsonReader.ReadAsDecimal();
			        }
	                else if (propName.Equals("StrengthSettings"))
		            {
		                StrengthSettings = ParseArray<IndividualWindSettingsStruct>(jsonReader);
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
