/*
 * Holds one temperature setting, an enum TemperatureType and a float Temperature, filled by Parse
 * from a JSON object.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class IndividualTemperatureSettingsStruct : GameDataStructure
	{
		public IndividualTemperatureSettingsStruct()
		{
		}

		
		public WeatherSettingsTemperatureType TemperatureType { get; private set; }
        
		
		public float Temperature { get; private set; }

		
		/// <summary>
		/// Walks tokens until the first EndObject and matches property names case-sensitively; any
		/// other name assigns nothing. TemperatureType must be an exact enum member name, or
		/// Enum.Parse throws. Temperature is read as a decimal and cast to float.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "TemperatureType" ) )
                    { TemperatureType = (WeatherSettingsTemperatureType) Enum.Parse( typeof( WeatherSettingsTemperatureType ), jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "Temperature" ) )
                    { Temperature = (float) jsonReader.ReadAsDecimal().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
