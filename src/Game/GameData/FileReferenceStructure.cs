/*
 * Reads a single file name reference from JSON and keeps it as a string.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FileReferenceStructure : GameDataStructure
	{
		#region Properties
		public string FilenameReference { get; private set; }
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("FilenameReference"))
					{
						// Stored exactly as read, with no path checks. A JSON null leaves it null.
						FilenameReference = jsonReader.ReadAsString();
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
