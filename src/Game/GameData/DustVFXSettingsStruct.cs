/*
 * Reads dust VFX settings from JSON: a fog colour parsed by the base ParseColor, and an array of
 * IndividualDustVFXSettingsStruct entries parsed by ParseArray.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class DustVFXSettingsStruct : GameDataStructure
	{
		#region Properties
		
		public OEIFormats.OEIColor FogColor { get; private set; }
		/// <summary>
		/// Unlike FogColor, this property has a public setter, so code outside the parser can
		/// replace the array after loading.
		/// </summary>
		public IndividualDustVFXSettingsStruct[] StrengthSettings { get; set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("FogColor"))
					{
						FogColor = ParseColor(jsonReader);
					}
					else if(text.Equals("StrengthSettings"))
					{
						StrengthSettings = ParseArray<IndividualDustVFXSettingsStruct>(jsonReader);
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
