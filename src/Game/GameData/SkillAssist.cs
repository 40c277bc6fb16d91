/*
 * Holds a threshold and an assist value, both integers read from JSON. Nothing here relates them
 * or checks their range, and the getters just return what Parse stored.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class SkillAssist : Onyx.GameDataStructure
	{
		#region Members
		public int Threshold { get { return mThreshold; } }
		public int AssistValue { get { return mAssistValue; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// ReadAsInt32 yields a nullable int, so .Value requires an actual number for
					// each key.
					if (curProp.Equals("Threshold"))
					{	mThreshold = jsonReader.ReadAsInt32().Value; }
					else if (curProp.Equals("AssistValue"))
					{	mAssistValue = jsonReader.ReadAsInt32().Value; }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private int mThreshold;
		private int mAssistValue;
		#endregion // Private Members
	}
}
