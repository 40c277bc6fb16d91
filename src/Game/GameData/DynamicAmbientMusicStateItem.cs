/*
 * Groups several ambient music state IDs under one condition expression, both read from JSON. The
 * array goes through ParseArray and the condition through the base ParseConditional.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class DynamicAmbientMusicStateItem : GameDataStructure
	{
		#region Properties
		
		/// <summary>
		/// Each element pairs a state type with an ID. The public setter lets callers replace the
		/// array after parsing.
		/// </summary>
		public DynamicAmbientMusicStateID[] StateIDs { get; set; }
		public ConditionalExpression StateCondition { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("StateIDs"))
					{
						StateIDs = ParseArray<DynamicAmbientMusicStateID>(jsonReader);
					}
					else if(text.Equals("StateCondition"))
					{
						StateCondition = ParseConditional(jsonReader);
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
