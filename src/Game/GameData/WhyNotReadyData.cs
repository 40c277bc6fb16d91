/*
 * Pairs a NotReadyValue enum with a localized tooltip explanation, stored as an integer id into
 * the Gui string table. Parse sets the enum from its name and the id from a JSON integer. The
 * GetTooltipExplanation overloads turn the id into text through StringTableManager, one of them
 * also taking a gender.
 */
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class WhyNotReadyData : Onyx.GameDataStructure
    {
		public WhyNotReadyData()
		{
		}
		
		public NotReadyValue Value { get; private set; }
		public int TooltipExplanation { get; private set; }
		public StringTableType TooltipExplanationStringTable { get { return StringTableType.Gui; } }
		public string GetTooltipExplanation() { return StringTableManager.GetText(StringTableType.Gui, TooltipExplanation); }
		public string GetTooltipExplanation(Gender gender) { return StringTableManager.GetText(StringTableType.Gui, TooltipExplanation, gender); }

        protected override void InitEmptyComponent()
        {
	        // An empty component holds the id -1 instead of the default 0.
	        TooltipExplanation = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("Value"))
		            {
		                // Enum.Parse matches the name case-sensitively and throws
		                // ArgumentException for a name the enum does not define.
		                Value = (NotReadyValue) Enum.Parse(typeof(NotReadyValue), jsonReader.ReadAsString());
		            }
	                else if (propName.Equals("TooltipExplanation"))
		            {
		                TooltipExplanation = jsonReader.ReadAsInt32().Value;
		            }
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
                {
					break;
            	}
	        }
        }
    }
}
