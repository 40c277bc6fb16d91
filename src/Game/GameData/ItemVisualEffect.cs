/*
 * Describes a visual effect attached to an item: an effect name, an attach point, an emissive
 * colour and glow scale, and a flag for scaling to the character. Parse fills all of these from
 * one JSON object.
 */
using System;
using Onyx;
using OEIFormats;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ItemVisualEffect : GameDataStructure
	{
		public ItemVisualEffect()
		{
		}

		
		public string VisualEffect { get; private set; }
        
		
		public EffectAttachType AttachPoint { get; private set; }
        
		
		public OEIColor EmissiveColor { get; private set; }
        
		
		public float EmissiveGlowScale { get; private set; }
        
		
		public bool ScaleToCharacter { get; private set; }

		
		/// <summary>
		/// Each property uses its own reader. Strings are read directly, and AttachPoint is parsed
		/// by enum name. EmissiveColor goes through GameDataObject.ParseColor, and
		/// EmissiveGlowScale is read as a decimal narrowed to float. ScaleToCharacter uses
		/// Boolean.Parse on the string form, which throws unless it reads as true or false. Parsing
		/// stops at the first EndObject token.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "VisualEffect" ) )
                    { VisualEffect = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "AttachPoint" ) )
                    { AttachPoint = (EffectAttachType) Enum.Parse( typeof( EffectAttachType ), jsonReader.ReadAsString() ); }
                    else if ( currentProperty.Equals( "EmissiveColor" ) )
                    { EmissiveColor = GameDataObject.ParseColor( jsonReader ); }
                    else if ( currentProperty.Equals( "EmissiveGlowScale" ) )
                    { EmissiveGlowScale = (float) jsonReader.ReadAsDecimal().Value; }
                    else if ( currentProperty.Equals( "ScaleToCharacter" ) )
                    { ScaleToCharacter = Boolean.Parse( jsonReader.ReadAsString() ); }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
