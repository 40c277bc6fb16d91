/*
 * Holds two once-only flags and a ConditionalScript, all read from one JSON object.
 * GameDataObject.ParseConditionalScript builds the script from the reader at the Script property.
 * Empty is built lazily and shared, with both flags false and Script null.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class ModScriptHookComponent : GameDataComponent
	{
		private static ModScriptHookComponent s_empty;

		

		public static ModScriptHookComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ModScriptHookComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public Boolean RunOnlyOnce { get; private set; }

		public Boolean SucceedOnlyOnce { get; private set; }

		public ConditionalScript Script { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("RunOnlyOnce"))
					{
						// Boolean.Parse on the value's text throws for null or for text other than
						// true or false.
						RunOnlyOnce = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("SucceedOnlyOnce"))
					{
						SucceedOnlyOnce = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Script"))
					{
						Script = GameDataObject.ParseConditionalScript(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		
	}
}
