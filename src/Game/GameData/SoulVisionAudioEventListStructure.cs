/*
 * Groups the audio for soul vision: a bank name, a looping sound event, and delayed sound events
 * for the begin and the end. Parse reads the bank name directly. For each event key it creates a
 * new event object and passes it with the reader to a two-argument Parse overload. The public
 * setters let other code swap the events after parsing.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class SoulVisionAudioEventListStructure : Onyx.GameDataStructure
	{
		#region Members
		public string SoulVisionAudioBank { get { return soulVisionAudioBank; } }

		public LoopingSoundEvent LoopingAudioEvent
		{
			get { return loopingSoundEvent; }
			set { loopingSoundEvent = value; }
		}

		public DelayedSoundEvent BeginAudioEvent
		{
			get { return beginActionAudio; }
			set { beginActionAudio = value; }
		}

		public DelayedSoundEvent EndAudioEvent
		{
			get { return endActionAudio; }
			set { endActionAudio = value; }
		}

		#endregion // Members

		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("SoulVisionAudioBank"))
					{ soulVisionAudioBank = jsonReader.ReadAsString(); }
					else if (curProp.Equals("LoopingAudioEvent"))
					{
						// A fresh object each time means a repeated key replaces the earlier event
						// rather than updating it, and an absent key leaves the field null.
						loopingSoundEvent = new LoopingSoundEvent();
						Parse(jsonReader, loopingSoundEvent);
					}
					else if (curProp.Equals("BeginAudioEvent"))
					{
						beginActionAudio = new DelayedSoundEvent();
						Parse(jsonReader, beginActionAudio);
					}
					else if (curProp.Equals("EndAudioEvent"))
					{
						endActionAudio = new DelayedSoundEvent();
						Parse(jsonReader, endActionAudio);
					}
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private string soulVisionAudioBank;
		private LoopingSoundEvent loopingSoundEvent;
		private DelayedSoundEvent beginActionAudio;
		private DelayedSoundEvent endActionAudio;
		#endregion // Private Members
	}
}
