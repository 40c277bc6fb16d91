/*
 * Holds an air condition's kind, a named strength level and a numeric strength, all filled by
 * Parse from JSON; this class resolves no links to other data.
 */
using System;
using Onyx;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.GameData
{
	public class AirConditionsComponent : GameDataComponent
	{
        private static AirConditionsComponent s_empty;
        public AirConditionsComponent() { }

        /// <summary>
        /// Created on first access and then shared; InitEmptyComponent runs on it once.
        /// </summary>
        public static AirConditionsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AirConditionsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public AirConditionType AirConditionType { get; private set; }

        public WeatherStrengthType AirConditionStrengthType { get; private set; }

        public float AirConditionsStrength { get; private set; }

        /// <summary>
        /// Both enum values must be exact, case-sensitive member names, or Enum.Parse throws. The
        /// strength is read as a decimal and narrowed to float, so 0.1 becomes the nearest float
        /// rather than exactly 0.1.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;

                    if (propName == "AirConditionType")
                        AirConditionType = (AirConditionType)Enum.Parse(typeof(AirConditionType), jsonReader.ReadAsString());
                    else if (propName == "AirConditionStrengthType")
                        AirConditionStrengthType = (WeatherStrengthType)Enum.Parse(typeof(WeatherStrengthType), jsonReader.ReadAsString());
                    else if (propName == "AirConditionsStrength")
                        AirConditionsStrength = (float)jsonReader.ReadAsDecimal().Value;
                }
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
