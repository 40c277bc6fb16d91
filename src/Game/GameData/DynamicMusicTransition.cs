/*
 * Describes a music transition: a DynamicMusicTransitionTiming value plus a timing parameter and
 * an audio event name, both kept as strings. CustomMusicTransition parses one of these as its
 * nested Transition object.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class DynamicMusicTransition : GameDataStructure
	{
		#region Properties
		public DynamicMusicTransitionTiming TransitionTiming { get; private set; }
		public string TransitionTimingParameter { get; private set; }
		public string TransitionAudioEvent { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("TransitionTiming"))
					{
						// Case-sensitive Enum.Parse. An unknown timing name throws
						// ArgumentException, and a JSON null throws ArgumentNullException.
						TransitionTiming = (DynamicMusicTransitionTiming)Enum.Parse(typeof(DynamicMusicTransitionTiming), jsonReader.ReadAsString());
					}
					else if(text.Equals("TransitionTimingParameter"))
					{
						// Stored as text with no conversion. Interpreting it is left to the code
						// that reads this property.
						TransitionTimingParameter = jsonReader.ReadAsString();
					}
					else if(text.Equals("TransitionAudioEvent"))
					{
						TransitionAudioEvent = jsonReader.ReadAsString();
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
