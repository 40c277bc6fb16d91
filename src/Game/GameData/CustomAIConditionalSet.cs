/*
 * Holds a reference to a custom AI conditional script set, stored as a GUID, plus a flag, all read
 * from JSON. Parse fills ConditionalSetID and ShouldNotConditional, and UpdateReferences must run
 * afterwards to turn the ID into the ConditionalSet object.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class CustomAIConditionalSet : GameDataStructure
	{
		#region Properties

		public CustomAIConditionalScriptSetGameData ConditionalSet { get; private set; }
		public System.Guid ConditionalSetID { get; private set; }
		public bool ShouldNotConditional { get; private set; }

		#endregion

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			// The as-cast gives null both when no object has this ID and when the object is of
			// another type. Both cases fall back to Empty below, so ConditionalSet is never null
			// after this call.
			ConditionalSet = gameDataManager.GetGameDataObject(ConditionalSetID) as CustomAIConditionalScriptSetGameData;
			if(ConditionalSet == null)
			{
				ConditionalSet = CustomAIConditionalScriptSetGameData.Empty;
			}
		}

		#region Init

		protected override void InitEmptyComponent()
		{
			ConditionalSet = CustomAIConditionalScriptSetGameData.Empty;
		}

		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("ConditionalSetID"))
					{
						ConditionalSetID = new System.Guid(jsonReader.ReadAsString());
					}
					else if(text.Equals("ShouldNotConditional"))
					{
						// bool.Parse accepts True or False in any letter case and throws
						// FormatException on any other text.
						ShouldNotConditional = bool.Parse(jsonReader.ReadAsString());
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
