/*
 * Holds one mapping row of three strings, read by Parse from a JSON object: a comment, a legacy
 * variable name and a current game variable name.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LegacyGlobalVariableData : GameDataStructure
	{
		public LegacyGlobalVariableData()
		{
		}

		
		public string Comment { get; private set; }
        
		
		public string LegacyVariableName { get; private set; }
        
		
		public string CurrentGameVariableName { get; private set; }

		
		/// <summary>
		/// Copies each matching string property as it is, with no check that names are non-empty. A
		/// property absent from the JSON leaves its value null. Reading ends at the first
		/// EndObject.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "Comment" ) )
                    { Comment = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "LegacyVariableName" ) )
                    { LegacyVariableName = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "CurrentGameVariableName" ) )
                    { CurrentGameVariableName = jsonReader.ReadAsString(); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
