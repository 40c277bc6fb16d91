/*
 * Holds the strength setting for one precipitation type, as an enum StrengthType and a float
 * Strength, filled by Parse from a single JSON object.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class IndividualPrecipitationTypeSettingsStruct : GameDataStructure
	{
		public IndividualPrecipitationTypeSettingsStruct()
		{
		}

		
		public WeatherSettingsStrengthType StrengthType { get; private set; }
        
		
		public float Strength { get; private set; }

		
		/// <summary>
		/// Reads tokens until the first EndObject and matches property names case-sensitively. Each
		/// ReadAs call moves the reader onto the value. StrengthType must be an exact enum member
		/// name, or Enum.Parse throws. Strength is read as a decimal and narrowed to float, and a
		/// JSON null throws on .Value.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "StrengthType" ) )
                    { StrengthType = (WeatherSettingsStrengthType) Enum.Parse( typeof( WeatherSettingsStrengthType ), jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "Strength" ) )
                    { Strength = (float) jsonReader.ReadAsDecimal().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
