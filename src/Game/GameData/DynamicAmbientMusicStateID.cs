/*
 * Pairs an AmbientMusicStateType with a string ID. DynamicAmbientMusicStateItem reads arrays of
 * these.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class DynamicAmbientMusicStateID : GameDataStructure
	{
		#region Properties
		
		public AmbientMusicStateType State { get; private set; }
		public string ID { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("State"))
					{
						// Enum.Parse is case-sensitive and throws ArgumentException when the name
						// is not an AmbientMusicStateType member.
						State = (AmbientMusicStateType)Enum.Parse(typeof(AmbientMusicStateType), jsonReader.ReadAsString());
					}
					else if(text.Equals("ID"))
					{
						ID = jsonReader.ReadAsString();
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
