/*
 * Holds a pair of material names read from JSON, a base material and a new one, as plain strings.
 * Parse stores them, and nothing here checks or resolves them.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipUpgradeMaterialData : Onyx.GameDataStructure
	{
		#region Members
		public string BaseMaterial { get { return this.mBaseMaterial; } }

		public string NewMaterial { get { return this.mNewMaterial; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// A key missing from the JSON leaves its string null, and ReadAsString also
					// gives null for a JSON null.
					if (curProp.Equals("BaseMaterial"))
					{	mBaseMaterial = jsonReader.ReadAsString(); }
					else if (curProp.Equals("NewMaterial"))
					{	mNewMaterial = jsonReader.ReadAsString(); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private string mBaseMaterial;
		private string mNewMaterial;
		#endregion // Private Members
	}
}
