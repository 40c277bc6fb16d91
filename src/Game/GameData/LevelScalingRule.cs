/*
 * Holds one level scaling rule as three integers read by Parse from a JSON object: a minimum and a
 * maximum expected level difference, and an adjustment amount.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LevelScalingRule : GameDataStructure
	{
		public LevelScalingRule()
		{
		}

		
		public int ExpectedDifferenceMin { get; private set; }
        
		
		public int ExpectedDifferenceMax { get; private set; }
        
		
		public int AdjustedLevelAmount { get; private set; }

		
		/// <summary>
		/// The values are stored exactly as read, and ExpectedDifferenceMin is not compared with
		/// ExpectedDifferenceMax here. Each value uses ReadAsInt32().Value, so a JSON null throws,
		/// and an absent property stays 0.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "ExpectedDifferenceMin" ) )
                    { ExpectedDifferenceMin = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "ExpectedDifferenceMax" ) )
                    { ExpectedDifferenceMax = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "AdjustedLevelAmount" ) )
                    { AdjustedLevelAmount = jsonReader.ReadAsInt32().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
