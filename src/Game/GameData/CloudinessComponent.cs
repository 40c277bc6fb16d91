/*
 * Describes the cloud settings that Parse reads from JSON: two enum values for cloud strength and
 * speed type, and two numbers for density and speed.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class CloudinessComponent : GameDataComponent
	{
		private static CloudinessComponent s_empty;
		/// <summary>
		/// Created through InitEmptyComponent on first access, then shared by every later read.
		/// </summary>
		public static CloudinessComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CloudinessComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

        public WeatherStrengthType CloudStrength
        {
            get;
            private set;
        }

        public float CloudDensity
        {
            get;
            private set;
        }

        public CloudSpeedType CloudSpeedType
        {
            get;
            private set;
        }

        public float CloudSpeed
        {
            get;
            private set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Numbers are read as decimal and cast to float, so "0.35" becomes 0.35m and
                    // then 0.35f; a null value makes .Value throw.
                    string propertyName = jsonReader.Value as string;

                    // Enum names go through Enum.Parse, which here is case-sensitive and throws on
                    // a name the enum lacks.
                    if (propertyName.Equals("CloudStrength"))
                        CloudStrength = (WeatherStrengthType)Enum.Parse(typeof(WeatherStrengthType), jsonReader.ReadAsString());
                    else if (propertyName.Equals("CloudDensity"))
                        CloudDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("CloudSpeedType"))
                        CloudSpeedType = (CloudSpeedType)Enum.Parse(typeof(CloudSpeedType), jsonReader.ReadAsString());
                    else if (propertyName.Equals("CloudSpeed"))
                        CloudSpeed = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Ends at the component's closing brace, so the caller's reader continues
                    // after it.
                    break;
                }
            }
        }
    }
}
