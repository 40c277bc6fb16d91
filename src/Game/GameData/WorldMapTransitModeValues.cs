/*
 * Stores one float per world map transit mode, sailing and walking, read from a JSON object.
 * GetValue returns the one that matches a given WorldMapTransitMode.
 */
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class WorldMapTransitModeValues : Onyx.GameDataStructure
	{
		public WorldMapTransitModeValues()
		{
		}
		
		public float Sailing { get; private set; }
		public float Walking { get; private set; }
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propName = jsonReader.Value as string;
					if (propName.Equals("Sailing"))
		            {
						Sailing = (float) jsonReader.ReadAsDecimal();
					}
					else if (propName.Equals("Walking"))
		            {
						Walking = (float) jsonReader.ReadAsDecimal();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
                {
					break;
            	}
	        }
        }
		
		public float GetValue(WorldMapTransitMode mode)
		{
			switch (mode)
			{
			case WorldMapTransitMode.Sailing:
				return Sailing;
			case WorldMapTransitMode.Walking:
				return Walking;
			}
			// Any mode other than Sailing or Walking falls through the switch and gets the Sailing
			// value, so GetValue never throws.
			return Sailing;
		}
	}
	
	
}
