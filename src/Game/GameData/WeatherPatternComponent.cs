/*
 * A weather pattern game data's one pattern: the weather conditions it moves through.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WeatherPatternComponent : GameDataComponent
	{
		private static WeatherPatternComponent s_empty;
		public static WeatherPatternComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WeatherPatternComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Starts as a new pattern so the placeholder has one and Parse can fill it without
		/// replacing the property.
		/// </summary>
		public WeatherPattern WeatherPattern { get; private set; } = new WeatherPattern();

		protected override void InitEmptyComponent()
		{
			// The placeholder has no data manager, so the pattern's references are resolved with a
			// null provider.
			WeatherPattern.UpdateReferences(null);
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			WeatherPattern.UpdateReferences(gameDataManager);
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					// This overload fills the existing WeatherPattern object; the property itself
					// is never reassigned here.
					if ((jsonReader.Value as string).Equals("WeatherPattern"))
						Parse(jsonReader, WeatherPattern);
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Stops at the first EndObject, taken as the end of this component.
					break;
				}
			}
		}
	}
}
