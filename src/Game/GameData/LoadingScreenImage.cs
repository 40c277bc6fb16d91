/*
 * Describes one loading screen image: a name, an image string, and two conditional expressions
 * stored as ForceUseConditionals and VisibilityConditionals. Parse reads all of these from a JSON
 * object.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class LoadingScreenImage : GameDataStructure
	{
		public LoadingScreenImage()
		{
		}

		
		public string ImageName { get; private set; }
        
		
		public ConditionalExpression ForceUseConditionals { get; private set; }
        
		
		public ConditionalExpression VisibilityConditionals { get; private set; }
        
		
		public string Image { get; private set; }

		
		/// <summary>
		/// Both conditionals are read by GameDataObject.ParseConditional, which is given the reader
		/// at the property's value. ImageName and Image are plain strings and stay null when
		/// absent. This type only stores the parsed expressions.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "ImageName" ) )
                    { ImageName = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "ForceUseConditionals" ) )
                    { ForceUseConditionals = GameDataObject.ParseConditional( jsonReader ); }
                    else if ( currentProperty.Equals( "VisibilityConditionals" ) )
                    { VisibilityConditionals = GameDataObject.ParseConditional( jsonReader ); }
                    else if ( currentProperty.Equals( "Image" ) )
                    { Image = jsonReader.ReadAsString(); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
