/*
 * Reads from JSON an AI audio event type plus sound events for entering and leaving it, each a new
 * DelayedSoundEvent filled through the base Parse overload. A key absent from the JSON leaves that
 * event null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AnimationAIAudioItem : GameDataStructure
	{
		public AnimationAIAudioItem()
		{
		}

		public AnimationAIAudioEventType AnimationAIAudioEventType { get; private set; }
		public DelayedSoundEvent EnterAudioEvent { get; set; }
		public DelayedSoundEvent ExitAudioEvent { get; set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("AnimationAIAudioEventType"))
					{
						// Throws if the text matches no AnimationAIAudioEventType name.
						this.AnimationAIAudioEventType = (AnimationAIAudioEventType)Enum.Parse(typeof(AnimationAIAudioEventType), jsonReader.ReadAsString());
					}
					else if (key.Equals("EnterAudioEvent"))
					{
						EnterAudioEvent = new DelayedSoundEvent();
						Parse(jsonReader, EnterAudioEvent);
					}
					else if (key.Equals("ExitAudioEvent"))
					{
						ExitAudioEvent = new DelayedSoundEvent();
						Parse(jsonReader, ExitAudioEvent);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
