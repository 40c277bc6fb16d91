/*
 * Reads a music state ID paired with a DynamicMusicTransition from JSON. The transition is a
 * nested object that gets its own parser.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class CustomMusicTransition : GameDataStructure
	{
		#region Constructors

		public CustomMusicTransition()
		{ }

		#endregion

		#region Properties
		public string StateID { get; private set; }
		public DynamicMusicTransition Transition { get; set;}
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("StateID"))
					{
						StateID = jsonReader.ReadAsString();
					}
					else if(text.Equals("Transition"))
					{
						// A fresh instance is made each time the property appears, so a repeated
						// Transition replaces the earlier one instead of merging with it. The
						// outer loop relies on the nested parse consuming the object's closing
						// brace.
						Transition = new DynamicMusicTransition();
						GameDataStructure.Parse(jsonReader, Transition);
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
