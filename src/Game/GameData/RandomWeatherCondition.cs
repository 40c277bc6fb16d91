/*
 * Pairs a RandomDuration with a weather condition referenced by GUID. Parse builds the nested
 * duration and reads the ID. UpdateReferences resolves the ID to a WeatherConditionGameData,
 * falling back to WeatherConditionGameData.Empty, and does not pass the provider to the duration.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RandomWeatherCondition : GameDataStructure
	{
		public RandomWeatherCondition()
		{
		}
		
		#region Properties
		public RandomDuration RandomDuration
		{
			get; set;
		}
		public WeatherConditionGameData WeatherCondition
		{
			get; private set;
		}
		public Guid WeatherConditionID
		{
			get; private set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			WeatherCondition = gameDataManager.GetGameDataObject(WeatherConditionID) as WeatherConditionGameData;
			if(WeatherCondition==null)
			{
				WeatherCondition = WeatherConditionGameData.Empty;
			}
		}
		protected override void InitEmptyComponent()
		{
			WeatherCondition = WeatherConditionGameData.Empty;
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
						// Within this class only this branch assigns RandomDuration, so it stays
						// null when the key is absent; a repeated key keeps the last nested
						// object.
						RandomDuration = new RandomDuration();
						GameDataStructure.Parse(jsonReader, RandomDuration);
					}
					else if(propertyName.Equals("WeatherConditionID"))
					{
						WeatherConditionID=new Guid(jsonReader.ReadAsString());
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
