/*
 * Holds a transition time plus two arrays, one of per-strength lightning settings and one of VFX
 * settings, each parsed from one JSON object.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LightningSettingsStruct : GameDataStructure
	{
		public LightningSettingsStruct()
		{
		}

		
		public float TransitionTime { get; private set; }
        
		
		/// <summary>
		/// Has a public setter, so it can be replaced after Parse; it is null if the JSON lacks
		/// this property.
		/// </summary>
		public IndividualLightningSettingsStruct[] StrengthSettings { get; set; }
        
		
		public IndividualLightningVFXSettingsStruct[] VFXSettings { get; set; }

		
		/// <summary>
		/// Array properties are handed to GameDataObject.ParseArray with their element type. The
		/// loop then keeps reading and returns at the first EndObject it meets.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "TransitionTime" ) )
                    { TransitionTime = (float) jsonReader.ReadAsDecimal().Value; }
                    else if ( currentProperty.Equals( "StrengthSettings" ) )
                    { StrengthSettings = GameDataObject.ParseArray<IndividualLightningSettingsStruct>( jsonReader ); }
                    else if ( currentProperty.Equals( "VFXSettings" ) )
                    { VFXSettings = GameDataObject.ParseArray<IndividualLightningVFXSettingsStruct>( jsonReader ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
