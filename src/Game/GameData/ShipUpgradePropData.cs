/*
 * Holds a prop name and the name of the attach point it goes on, both read from JSON as strings
 * and returned unchanged by the getters.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipUpgradePropData : Onyx.GameDataStructure
	{
		#region Members
		public string AttachPoint { get { return this.mAttachPoint;}}
		public string Prop { get { return mProp; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// A key absent from the JSON, or set to null, leaves its field null, and
					// callers get that null from the getter.
					if (curProp.Equals("AttachPoint"))
					{	mAttachPoint = jsonReader.ReadAsString(); }
					else if (curProp.Equals("Prop"))
					{	mProp = jsonReader.ReadAsString(); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private string mAttachPoint;
		private string mProp;
		#endregion // Private Members
	}
}
