/*
 * Pairs a quest UI event type with the name of an audio event, both read from JSON by Parse.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class QuestUIAudioItem : GameDataStructure
	{
		public QuestUIAudioItem()
		{
		}
		
		#region Properties
		public QuestUIAudioEventType EventType
		{
			get; private set;
		}
		public String AudioEvent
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
					if(propertyName.Equals("EventType"))
					{
						// The event type arrives as a name; Enum.Parse throws ArgumentException
						// when no QuestUIAudioEventType member matches and ArgumentNullException
						// when the JSON value is null.
						EventType=(QuestUIAudioEventType)Enum.Parse(typeof(QuestUIAudioEventType), jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("AudioEvent"))
					{
						AudioEvent=jsonReader.ReadAsString();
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
