/*
 * Pairs a RandomDuration with an inline WeatherPattern, both parsed as nested objects.
 * UpdateReferences forwards the provider only to WeatherPattern, so WeatherPattern must be
 * non-null. InitEmptyComponent or the WeatherPattern branch of Parse supplies it.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RandomWeatherPattern : GameDataStructure
	{
		public RandomWeatherPattern()
		{
		}
		
		#region Properties
		public RandomDuration RandomDuration
		{
			get; set;
		}
		public WeatherPattern WeatherPattern
		{
			get; set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			WeatherPattern.UpdateReferences(gameDataManager);
		}
		protected override void InitEmptyComponent()
		{
			WeatherPattern = new WeatherPattern();
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("RandomDuration"))
					{
						// Within this class RandomDuration is set only here, so it remains null
						// when the JSON has no RandomDuration key.
						RandomDuration = new RandomDuration();
						GameDataStructure.Parse(jsonReader, RandomDuration);
					}
					else if(propertyName.Equals("WeatherPattern"))
					{
						WeatherPattern = new WeatherPattern();
						GameDataStructure.Parse(jsonReader, WeatherPattern);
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
