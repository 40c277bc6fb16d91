/*
 * Describes a weather pattern as a debug name and an array of RandomWeatherCondition entries read
 * from JSON. Parse fills both fields and hands the array to the shared ParseArray helper.
 * UpdateReferences then passes the data provider on to every condition so each can resolve its own
 * references.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class WeatherPattern : Onyx.GameDataStructure
    {
		public WeatherPattern()
		{
		}
		
		public string DebugName { get; private set; }
		public RandomWeatherCondition[] WeatherConditions { get; set; }
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
			// Turns a missing array into an empty one, so the loop below needs no null check.
			if (WeatherConditions == null) WeatherConditions = new RandomWeatherCondition[0];
			
			for (int i = 0; i < WeatherConditions.Length; i++)
            {
				WeatherConditions[i].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
	        // An empty component starts with a zero-length array rather than null.
	        WeatherConditions = new RandomWeatherCondition[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("DebugName"))
		            {
		                DebugName = jsonReader.ReadAsString();
		            }
	                else if (propName.Equals("WeatherConditions"))
                    {
                        WeatherConditions = ParseArray<RandomWeatherCondition>(jsonReader);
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
