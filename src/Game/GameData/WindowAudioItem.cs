/*
 * Maps one window type to its audio: open and close event names, a music track and an integer
 * music priority, all read from a JSON object. Parse matches each property name exactly, converts
 * WindowType from its enum name, and stops at the object's closing brace. Absent strings stay null
 * and an absent priority stays 0.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class WindowAudioItem : Onyx.GameDataStructure
    {
       
		public WindowAudioItem()
		{
		}
		
		public WindowType WindowType { get; private set; }
		public string OpenAudioEvent { get; private set; }
		public string CloseAudioEvent { get; private set; }
		public string MusicTrack { get; private set; }
		public int MusicPriority { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("WindowType"))
		            {
		                WindowType = (WindowType)Enum.Parse(typeof(WindowType), jsonReader.ReadAsString());
		            }
	                else if (propName.Equals("OpenAudioEvent"))
		            {
		                OpenAudioEvent = jsonReader.ReadAsString();
		            }
	                else if (propName.Equals("CloseAudioEvent"))
		            {
		                CloseAudioEvent = jsonReader.ReadAsString();
		            }
	                else if (propName.Equals("MusicTrack"))
		            {
		                MusicTrack = jsonReader.ReadAsString();
		            }
	                else if (propName.Equals("MusicPriority"))
		            {
		                // ReadAsInt32 returns a nullable int, so a JSON null here makes .Value
		                // throw InvalidOperationException.
		                MusicPriority = jsonReader.ReadAsInt32().Value;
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
