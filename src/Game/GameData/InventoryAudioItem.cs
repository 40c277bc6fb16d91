/*
 * Pairs an inventory action type with an audio event name, both read from one JSON object.
 */
using System;
using Onyx;
using OEIFormats;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class InventoryAudioItem : GameDataStructure
	{
		public InventoryAudioItem()
		{
		}

		
		public InventoryActionType InventoryActionType { get; private set; }
        
		
		public string AudioEvent { get; private set; }

		
		/// <summary>
		/// Reads tokens until the first EndObject. InventoryActionType is parsed by exact member
		/// name and throws on an unknown one. AudioEvent is kept as the raw string, and it is null
		/// if the property is absent or a JSON null.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "InventoryActionType" ) )
                    { InventoryActionType = (InventoryActionType) Enum.Parse( typeof( InventoryActionType ), jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "AudioEvent" ) )
                    { AudioEvent = jsonReader.ReadAsString(); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
