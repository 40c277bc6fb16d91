/*
 * Links one window event type to an audio event name, both read from a JSON object. The event type
 * is given by its enum name and converted with Enum.Parse, which throws for an unknown name. The
 * loop ends at the object's closing brace and skips other scalar properties.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class WindowAudioSubItem : Onyx.GameDataStructure
    {
       
		public WindowAudioSubItem()
		{
		}
		
		public WindowEventType WindowEventType { get; private set; }
		public string AudioEvent { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
                    if (propName.Equals("WindowEventType"))
		            {
		                WindowEventType = (WindowEventType)Enum.Parse(typeof(WindowEventType), jsonReader.ReadAsString());
		            }
	                else if (propName.Equals("AudioEvent"))
		            {
                        AudioEvent = jsonReader.ReadAsString();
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
