/*
 * Groups RTPCValue entries into one array, which Parse builds through GameDataObject.ParseArray.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RTPCValueSet : GameDataStructure
	{
		public RTPCValueSet()
		{
		}
		
		#region Properties
		public RTPCValue[] RTPCValues
		{
			get; set;
		}
		#endregion

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("RTPCValues"))
					{
						// This class sets no fallback, so RTPCValues stays null when the JSON has
						// no RTPCValues key.
						RTPCValues = GameDataObject.ParseArray<RTPCValue>(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
