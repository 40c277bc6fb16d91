/*
 * Pairs a ShipMovementType with a visual effect name, both read from one JSON object by Parse. The
 * properties only expose what Parse stored, and a key absent from the JSON leaves its field at the
 * type default.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipMovementEffect : Onyx.GameDataStructure
	{
		#region Members
		public ShipMovementType MovementType { get{ return this.movementType; } }
		public string VisualEffect { get { return visualEffect; } }
		#endregion // Members

		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("MovementType"))
					{
						// Enum.Parse matches names case-sensitively and throws ArgumentException
						// for a name the enum lacks.
						this.movementType = (ShipMovementType)Enum.Parse(typeof(ShipMovementType), jsonReader.ReadAsString());
					}
					else if (curProp.Equals("VisualEffect"))
					{	visualEffect = jsonReader.ReadAsString(); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}

		#endregion // GameDataStructure

		#region Private Members
		private ShipMovementType movementType;
		private string visualEffect;
		#endregion // Private Members
	}
}
