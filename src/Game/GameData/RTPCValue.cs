/*
 * Holds one named RTPC setting, a name and a float value, both read from JSON by Parse.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RTPCValue : GameDataStructure
	{
		public RTPCValue()
		{
		}
		
		#region Properties
		public String Name
		{
			get; private set;
		}
		public float Value
		{
			get; private set;
		}
		#endregion

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Name"))
					{
						Name=jsonReader.ReadAsString();
					}
					else if(propertyName.Equals("Value"))
					{
						// The value is read as a decimal and then narrowed to float, so digits
						// beyond float precision are rounded to the nearest float.
						Value=(float)jsonReader.ReadAsDecimal();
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
