/*
 * Holds audio settings for fatigue whispers, read from JSON: a bank name, a nested
 * LoopingSoundEvent, three float fatigue thresholds, and the names of two audio parameters. The
 * nested event is parsed into a fresh instance, while the other fields are read directly.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FatigueWhispersAudioEventListStructure : GameDataStructure
	{
		#region Properties
		
		public string FatigueWhispersAudioBank { get; private set; }
		/// <summary>
		/// Public setter, so the event can be replaced after loading. Every other property is
		/// private-set.
		/// </summary>
		public LoopingSoundEvent LoopingAudioEvent { get; set; }
		/// <summary>
		/// The three thresholds are read on their own, and Parse does not check that Minor, Major
		/// and Critical come in any order.
		/// </summary>
		public float MinorFatigueLevel { get; private set; }
		public float MajorFatigueLevel { get; private set; }
		public float CriticalFatigueLevel { get; private set; }
		public string FatigueLevelParameterName { get; private set; }
		public string VolumeParameterName { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("FatigueWhispersAudioBank"))
					{
						FatigueWhispersAudioBank = jsonReader.ReadAsString();
					}
					else if(text.Equals("LoopingAudioEvent"))
					{
						LoopingAudioEvent = new LoopingSoundEvent();
						// The outer loop relies on this nested parse consuming the event's closing
						// brace. If it did not, that token would end this Parse early.
						GameDataStructure.Parse(jsonReader, LoopingAudioEvent);
					}
					else if(text.Equals("MinorFatigueLevel"))
					{
						// Read as a decimal and cast to float. For example, 0.75 becomes exactly
						// 0.75f.
						MinorFatigueLevel = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(text.Equals("MajorFatigueLevel"))
					{
						MajorFatigueLevel = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(text.Equals("CriticalFatigueLevel"))
					{
						CriticalFatigueLevel = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(text.Equals("FatigueLevelParameterName"))
					{
						FatigueLevelParameterName = jsonReader.ReadAsString();
					}
					else if(text.Equals("VolumeParameterName"))
					{
						VolumeParameterName = jsonReader.ReadAsString();
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion

	} //end of class

} //end of namespace
