/*
 * Describes how an upgrade looks on one ship type: the slot type and index it fills, plus arrays
 * of material swaps and props. Parse reads the scalar fields directly and hands the two arrays to
 * Onyx.GameDataObject.ParseArray. The Materials and Props setters let other code replace those
 * arrays after parsing.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipUpgradeVisualData : Onyx.GameDataStructure
	{
		#region Members
		public ShipType ShipType { get { return mShipType; } }
		public ShipUpgradeSlotType SlotType { get { return mSlotType; } }
		public int SlotIndex { get { return mSlotIndex; } }
		/// <summary>
		/// Materials and Props stay null when the JSON lacks their key and no setter call assigns
		/// them.
		/// </summary>
		public ShipUpgradeMaterialData[] Materials { get { return mMaterials; }
			set { mMaterials = value; } }
		public ShipUpgradePropData[] Props { get { return mProps; }
			set { mProps = value; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("ShipType"))
					{	
						this.mShipType = (ShipType)Enum.Parse(typeof(ShipType), jsonReader.ReadAsString());
					}
					else if (curProp.Equals("SlotType"))
					{	
						// Both enum names must match exactly or Enum.Parse throws. SlotIndex is
						// read with ReadAsInt32, whose .Value needs a non-null number.
						mSlotType = (ShipUpgradeSlotType)Enum.Parse(typeof(ShipUpgradeSlotType), jsonReader.ReadAsString());
					}
					else if (curProp.Equals("SlotIndex"))
					{	mSlotIndex = jsonReader.ReadAsInt32().Value; }
					else if (curProp.Equals("Materials"))
					{	mMaterials = Onyx.GameDataObject.ParseArray<ShipUpgradeMaterialData>(jsonReader); }
					else if (curProp.Equals("Props"))
					{	mProps = Onyx.GameDataObject.ParseArray<ShipUpgradePropData>(jsonReader); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private ShipType mShipType;
		private ShipUpgradeSlotType mSlotType;
		private int mSlotIndex;
		private ShipUpgradeMaterialData[] mMaterials;
		private ShipUpgradePropData[] mProps;
		#endregion // Private Members
	}
}
