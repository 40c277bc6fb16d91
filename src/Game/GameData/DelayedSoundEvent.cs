/*
 * Reads an audio event name and a delay from JSON.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class DelayedSoundEvent : GameDataStructure
	{
		#region Constructors

		public DelayedSoundEvent()
		{ }

		#endregion

		#region Properties
		public string AudioEvent { get; private set; }
		public float Delay { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("AudioEvent"))
					{
						AudioEvent = jsonReader.ReadAsString();
					}
					else if(text.Equals("Delay"))
					{
						// The number is read as a decimal and narrowed to float. For example, 0.5
						// stays exactly 0.5, while 0.1 becomes the nearest float. A JSON null
						// makes .Value throw.
						Delay = (float)jsonReader.ReadAsDecimal().Value;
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
