/*
 * Places an area map texture on the world map by a Unity Vector2 top-left corner and a Vector2
 * size, both read with the shared ParseVector2 helper. Parse stops at the first EndObject it
 * reads, so the helper must consume each vector value in full before the loop goes on.
 */
using System;
using Newtonsoft.Json;
using Onyx;

using UnityEngine;

namespace Game.GameData
{
    public class WorldMapAreaMapSize : Onyx.GameDataStructure
    {
       
		public WorldMapAreaMapSize()
		{
		}
		
		public string AreaMapTexture { get; private set; }
		public Vector2 TopLeft { get; private set; }
		public Vector2 Size { get; private set; }
		
		public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("AreaMapTexture"))
		            {
		                AreaMapTexture = jsonReader.ReadAsString();
		            }
	                else if (propName.Equals("TopLeft"))
		            {
                        TopLeft = ParseVector2(jsonReader);
                    }
	                else if (propName.Equals("Size"))
		            {
                        Size = ParseVector2(jsonReader);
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
