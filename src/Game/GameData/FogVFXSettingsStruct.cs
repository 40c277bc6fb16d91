/*
 * Reads fog VFX settings from JSON: a depth fog colour parsed by the base ParseColor, and an array
 * of IndividualFogVFXSettingsStruct entries parsed by ParseArray.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class FogVFXSettingsStruct : GameDataStructure
	{
		#region Properties
		
		public OEIFormats.OEIColor DepthFogColor { get; private set; }
		/// <summary>
		/// Has a public setter, unlike DepthFogColor, so the array can be replaced after loading.
		/// </summary>
		public IndividualFogVFXSettingsStruct[] StrengthSettings { get; set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("DepthFogColor"))
					{
						DepthFogColor = ParseColor(jsonReader);
					}
					else if(text.Equals("StrengthSettings"))
					{
						StrengthSettings = ParseArray<IndividualFogVFXSettingsStruct>(jsonReader);
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion

	} //end of class

} //end of namespace
