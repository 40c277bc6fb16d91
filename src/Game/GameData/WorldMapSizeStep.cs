/*
 * Defines one size step of the world map. It holds a localized display name as an id into the Maps
 * string table, an area map texture, a rectangle given as a top-left corner and a size, and a
 * vertical offset. Parse fills these from JSON. Bounds combines the parsed corner and size into a
 * Unity Rect each time it is read.
 */
using System;
using Newtonsoft.Json;
using Onyx;

using UnityEngine;

namespace Game.GameData
{
    public class WorldMapSizeStep : Onyx.GameDataStructure
    {
	    public WorldMapSizeStep()
	    {
	    }
	    
	    public int DisplayName { get; private set; }
	    public StringTableType DisplayNameStringTable { get { return StringTableType.Maps; } }
	    public string GetDisplayName() { return StringTableManager.GetText(StringTableType.Maps, DisplayName); }
	    public string GetDisplayName(Gender gender) { return StringTableManager.GetText(StringTableType.Maps, DisplayName, gender); }

		public string AreaMapTexture { get; private set; }
	    public Vector2 TopLeft { get; private set; }
	    public Vector2 Size { get; private set; }

		public float OffsetY { get; private set; }

        protected override void InitEmptyComponent()
        {
	        // An empty component starts with display name id -1 instead of 0.
	        DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("DisplayName"))
		            {
		                DisplayName = jsonReader.ReadAsInt32().Value;
		            }
	                else if (propName.Equals("AreaMapTexture"))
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
	                else if (propName.Equals("OffsetY"))
		            {
		                OffsetY = (float) jsonReader.ReadAsDecimal();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
                {
					break;
            	}
	        }
        }

		/// <summary>
		/// A new Rect is built on every access from the current TopLeft and Size. For TopLeft (10,
		/// 20) and Size (100, 50), the Rect spans x 10 to 110 and y 20 to 70.
		/// </summary>
		public Rect Bounds { get { return new Rect(TopLeft, Size); } }
    }
}
