/*
 * Reads the name of an exec script file from JSON and keeps it as a string.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class ExecScriptReferenceStructure : GameDataStructure
	{
		#region Properties
		
		public string ExecScriptFile { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("ExecScriptFile"))
					{
						// A JSON null leaves the property null.
						ExecScriptFile = jsonReader.ReadAsString();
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
