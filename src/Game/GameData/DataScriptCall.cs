/*
 * Pairs a DataScriptEvent with a conditional script, both read from JSON. The event is parsed by
 * its enum name, and the script is built by the base ParseConditionalScript.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class DataScriptCall : GameDataStructure
	{
		#region Properties
		
		public DataScriptEvent Event { get; private set; }
		public ConditionalScript Script { get; private set; }

		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("Event"))
					{
						// Enum.Parse is case-sensitive here. It throws ArgumentException for a
						// name that is not a DataScriptEvent member, and ArgumentNullException
						// when the JSON value is null.
						Event = (DataScriptEvent)Enum.Parse(typeof(DataScriptEvent), jsonReader.ReadAsString());
					}
					else if(text.Equals("Script"))
					{
						Script = ParseConditionalScript(jsonReader);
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
