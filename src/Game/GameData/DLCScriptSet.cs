/*
 * Reads a DLC's global conditional expression and its list of script calls from JSON. Both are
 * handed to the base parsers ParseConditional and ParseScript.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
	public class DLCScriptSet : GameDataStructure
	{
		#region Properties
		
		public ConditionalExpression GlobalConditional { get; private set; }
		public List<ScriptCall> GlobalScript { get; private set; }
		
		#endregion

		#region Parsing

		/// <summary>
		/// The loop stops at the first EndObject it sees. That is correct only if the helper
		/// parsers consume the nested values, closing tokens included. A property that appears
		/// twice keeps the last value read.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("GlobalConditional"))
					{
						GlobalConditional = ParseConditional(jsonReader);
					}
					else if(text.Equals("GlobalScript"))
					{
						GlobalScript = ParseScript(jsonReader);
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
