/*
 * Wraps a list of ints read from the "Values" property of a JSON object; the array itself is
 * handed to GameDataObject.ParseIntArray.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class IntCollection : GameDataStructure
	{
		public IntCollection()
		{
		}

		
		/// <summary>
		/// Stays null if the JSON has no Values property, and has a public setter unlike most
		/// properties here.
		/// </summary>
		public List<int> Values { get; set; }

		
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "Values" ) )
                    { Values = GameDataObject.ParseIntArray( jsonReader ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
