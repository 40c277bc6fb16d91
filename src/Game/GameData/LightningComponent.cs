/*
 * Holds three enum settings for lightning: its type, its distance and its strength type, each read
 * from JSON by member name. No references are resolved, and the shared Empty instance is built
 * lazily through InitEmptyComponent.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
	public class LightningComponent : GameDataComponent
	{
		private static LightningComponent s_empty;
		public static LightningComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new LightningComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public LightningType LightningType { get; private set; }
		public DistanceType LightningDistance { get; private set; }
		public WeatherSettingsStrengthType LightningStrengthType { get; private set; }
		/// <summary>
		/// Each value goes through Enum.Parse, which is case-sensitive and throws ArgumentException
		/// for a name its enum does not define. Parsing stops at the first EndObject token.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("LightningType"))
					{
						LightningType = (LightningType)Enum.Parse(typeof(LightningType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("LightningDistance"))
					{
						LightningDistance = (DistanceType)Enum.Parse(typeof(DistanceType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("LightningStrengthType"))
					{
						LightningStrengthType = (WeatherSettingsStrengthType)Enum.Parse(typeof(WeatherSettingsStrengthType), jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
