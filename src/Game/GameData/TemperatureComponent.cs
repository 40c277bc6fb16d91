/*
 * Stores a temperature type and a numeric temperature, which Parse reads from JSON; there are no
 * references to resolve.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Game.GameData
{
	/// <summary>
	/// Component containing data about the way this speaker's temperature
	/// </summary>
	public class TemperatureComponent : Onyx.GameDataComponent
	{
		private static TemperatureComponent s_empty = null;

		public TemperatureComponent() { }

		/// <summary>
		/// Lazily created shared instance; with no InitEmptyComponent override here, the inherited
		/// one runs and both values keep their defaults.
		/// </summary>
		public static TemperatureComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new TemperatureComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		private TemperatureType m_temperatureType;
		public TemperatureType TemperatureType
		{
			get { return m_temperatureType; }
			private set { m_temperatureType = value; }
		}

		private float m_temperature = 0f;
		public float Temperature
		{
			get { return m_temperature; }
			private set { m_temperature = value; }
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("TemperatureType"))
					{
						TemperatureType = (TemperatureType)System.Enum.Parse(typeof(TemperatureType), jsonReader.ReadAsString());
					}
					else if (propName.Equals("Temperature"))
					{
						// ReadAsDecimal gives a nullable decimal, so a null value throws on
						// .Value; the cast to float rounds to the nearest float, so 0.1 becomes
						// about 0.100000001.
						Temperature = (float)jsonReader.ReadAsDecimal().Value;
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
