/*
 * The global weather settings: one group of settings per weather property (wind, clouds,
 * precipitation, air, lightning, temperature, colour levels) and the weather's animation and AI settings.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WeatherSettingsComponent : GameDataComponent
	{
		private static WeatherSettingsComponent s_empty;
		/// <summary>
		/// Built once on first read; this class does not override InitEmptyComponent, so the
		/// placeholder keeps the default settings objects created by the initializers below.
		/// </summary>
		public static WeatherSettingsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WeatherSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Every group starts as a new default object, so Parse fills groups in place and a group
		/// the JSON omits still exists with its defaults.
		/// </summary>
		public WindSettingsStruct WindSettings { get; private set; } = new WindSettingsStruct();
		public CloudinessSettingsStruct CloudinessSettings { get; private set; } = new CloudinessSettingsStruct();
		public PrecipitationSettingsStruct PrecipitationSettings { get; private set; } = new PrecipitationSettingsStruct();
		public AirConditionsSettingsStruct AirConditionsSettings { get; private set; } = new AirConditionsSettingsStruct();
		public LightningSettingsStruct LightningSettings { get; private set; } = new LightningSettingsStruct();
		public TemperatureSettingsStruct TemperatureSettings { get; private set; } = new TemperatureSettingsStruct();
		public ColorLevelSettingsStruct ColorLevelSettings { get; private set; } = new ColorLevelSettingsStruct();
		public WeatherAnimationSettings AnimationSettings { get; private set; } = new WeatherAnimationSettings();
		public WeatherAISettings AISettings { get; private set; } = new WeatherAISettings();

		/// <summary>
		/// A new array is built on every read, holding the nine groups in declaration order; a
		/// group added above must also be listed here or UpdateReferences never reaches it.
		/// </summary>
		private GameDataStructure[] AllSettings
		{
			get { return new GameDataStructure[] { WindSettings, CloudinessSettings, PrecipitationSettings, AirConditionsSettings, LightningSettings, TemperatureSettings, ColorLevelSettings, AnimationSettings, AISettings }; }
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// All nine groups resolve against the same provider, one after another in the array's
			// order.
			foreach (GameDataStructure settings in AllSettings)
			{
				settings.UpdateReferences(gameDataManager);
			}
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			// Reads until the first EndObject, taken as the end of this component's object.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					// Names that match no case are passed over; a known name fills its existing
					// group through the base Parse overload rather than replacing it.
					switch (jsonReader.Value as string)
					{
						case "WindSettings": Parse(jsonReader, WindSettings); break;
						case "CloudinessSettings": Parse(jsonReader, CloudinessSettings); break;
						case "PrecipitationSettings": Parse(jsonReader, PrecipitationSettings); break;
						case "AirConditionsSettings": Parse(jsonReader, AirConditionsSettings); break;
						case "LightningSettings": Parse(jsonReader, LightningSettings); break;
						case "TemperatureSettings": Parse(jsonReader, TemperatureSettings); break;
						case "ColorLevelSettings": Parse(jsonReader, ColorLevelSettings); break;
						case "AnimationSettings": Parse(jsonReader, AnimationSettings); break;
						case "AISettings": Parse(jsonReader, AISettings); break;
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
