/*
 * The wind of a weather condition: its strength and direction, each as a type and a value, and its turbulence.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WindComponent : GameDataComponent
	{
		private static WindComponent s_empty;
		/// <summary>
		/// Built once on first read; the class sets no defaults, so the placeholder's numbers are
		/// zero and its enums hold their zero values.
		/// </summary>
		public static WindComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WindComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public WeatherStrengthType WindStrengthType { get; private set; }
		public WindDirectionType WindDirectionType { get; private set; }
		public float WindDirection { get; private set; }
		public float WindStrength { get; private set; }
		public float WindTurbulence { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("WindStrengthType"))
						WindStrengthType = (WeatherStrengthType)Enum.Parse(typeof(WeatherStrengthType), jsonReader.ReadAsString());
					else if (propertyName.Equals("WindDirectionType"))
						WindDirectionType = (WindDirectionType)Enum.Parse(typeof(WindDirectionType), jsonReader.ReadAsString());
					else if (propertyName.Equals("WindDirection"))
						WindDirection = (float)jsonReader.ReadAsDecimal().Value;
					else if (propertyName.Equals("WindStrength"))
						WindStrength = (float)jsonReader.ReadAsDecimal().Value;
					else if (propertyName.Equals("WindTurbulence"))
						WindTurbulence = (float)jsonReader.ReadAsDecimal().Value;
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject ends the loop; properties left out of the JSON keep
					// their earlier values, zero on a new component.
					break;
				}
			}
		}
	}
}
