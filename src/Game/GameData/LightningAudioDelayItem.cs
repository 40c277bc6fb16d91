/*
 * Gives a minimum and a maximum delay, both floats, for one DistanceType; Parse reads them from a
 * JSON object.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LightningAudioDelayItem : GameDataStructure
	{
		public LightningAudioDelayItem()
		{
		}

		
		public DistanceType DistanceType { get; private set; }
        
		
		public float MinDelay { get; private set; }
        
		
		public float MaxDelay { get; private set; }

		
		/// <summary>
		/// DistanceType must match an enum member name exactly. Both delays go through decimal and
		/// are then cast to float, so a JSON value such as 0.1 becomes the nearest float. The two
		/// delays are stored independently, with no ordering check between them.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "DistanceType" ) )
                    { DistanceType = (DistanceType) Enum.Parse( typeof( DistanceType ), jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "MinDelay" ) )
                    { MinDelay = (float) jsonReader.ReadAsDecimal().Value; }
                    else if ( currentProperty.Equals( "MaxDelay" ) )
                    { MaxDelay = (float) jsonReader.ReadAsDecimal().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
