/*
 * Describes a named group of loading screens with two conditional expressions and an array of
 * image and tip groups. Data nests from this group to LoadingScreenImageTextGroup, and from there
 * to its image references and LoadingScreenTipText entries.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class LoadingScreensGroup : GameDataStructure
	{
		public LoadingScreensGroup()
		{
		}

		
		/// <summary>
		/// A plain string, null when absent.
		/// </summary>
		public string GroupName { get; private set; }
        
		
		public ConditionalExpression ForceUseConditionals { get; private set; }
        
		
		public ConditionalExpression VisibilityConditionals { get; private set; }
        
		
		/// <summary>
		/// Has a public setter and is null when the JSON has no such property.
		/// </summary>
		public LoadingScreenImageTextGroup[] LoadingScreenImageTextGroups { get; set; }

		
		/// <summary>
		/// Conditionals go through GameDataObject.ParseConditional and the nested groups through
		/// ParseArray. The loop returns at the first EndObject.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "GroupName" ) )
                    { GroupName = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "ForceUseConditionals" ) )
                    { ForceUseConditionals = GameDataObject.ParseConditional( jsonReader ); }
                    else if ( currentProperty.Equals( "VisibilityConditionals" ) )
                    { VisibilityConditionals = GameDataObject.ParseConditional( jsonReader ); }
                    else if ( currentProperty.Equals( "LoadingScreenImageTextGroups" ) )
                    { LoadingScreenImageTextGroups = GameDataObject.ParseArray<LoadingScreenImageTextGroup>( jsonReader ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
