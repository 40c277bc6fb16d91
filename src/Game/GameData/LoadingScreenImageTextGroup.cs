/*
 * Groups image file references with tip texts for loading screens, both parsed as arrays from one
 * JSON object.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LoadingScreenImageTextGroup : GameDataStructure
	{
		public LoadingScreenImageTextGroup()
		{
		}

		
		public FileReferenceStructure[] Images { get; set; }
        
		
		public LoadingScreenTipText[] TipTexts { get; set; }

		
		/// <summary>
		/// Each array is passed to GameDataObject.ParseArray with its element type, and either
		/// array stays null if its property is missing. Reading ends at the first EndObject.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "Images" ) )
                    { Images = GameDataObject.ParseArray<FileReferenceStructure>( jsonReader ); }
                    else if ( currentProperty.Equals( "TipTexts" ) )
                    { TipTexts = GameDataObject.ParseArray<LoadingScreenTipText>( jsonReader ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
