/*
 * A weather forecast: the weather patterns it picks from at random.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WeatherForecastComponent : GameDataComponent
	{
		private static WeatherForecastComponent s_empty;
		/// <summary>
		/// Built once on first read; its InitEmptyComponent leaves it with an empty pattern array.
		/// </summary>
		public static WeatherForecastComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WeatherForecastComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public RandomWeatherPattern[] WeatherPatterns { get; private set; }

		protected override void InitEmptyComponent()
		{
			WeatherPatterns = new RandomWeatherPattern[0];
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// The property has no initializer, so a forecast whose JSON never named
			// WeatherPatterns arrives here with null; swapping in an empty array lets the loop run
			// zero times.
			if (WeatherPatterns == null) WeatherPatterns = new RandomWeatherPattern[0];
			foreach (RandomWeatherPattern pattern in WeatherPatterns)
			{
				pattern.UpdateReferences(gameDataManager);
			}
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			// Reads token by token and stops at the first EndObject, taken as this component's
			// closing brace.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					// The name test is exact and case-sensitive; the property is replaced by
					// whatever array ParseArray returns.
					if ((jsonReader.Value as string).Equals("WeatherPatterns"))
						WeatherPatterns = ParseArray<RandomWeatherPattern>(jsonReader);
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
