/*
 * Ties an upgrade slot type to one ship upgrade. Parse reads the slot name and the upgrade Guid,
 * and UpdateReferences then looks the Guid up. Upgrade is therefore meaningful only after both
 * have run, while UpgradeID keeps the raw Guid.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipSlotUpgradePair : Onyx.GameDataStructure
	{
		#region Members
		public ShipUpgradeSlotType Slot { get{ return slot; } }
		public ShipUpgradeGameData Upgrade { get { return upgrade; } }
		public Guid UpgradeID { get { return upgradeID; } }
		#endregion // Members

		#region GameDataStructure
		public override void UpdateReferences( Onyx.IGameDataProvider gameDataManager )
		{
			// Falls back to ShipUpgradeGameData.Empty when nothing with that Guid exists or the
			// object is of another type.
			upgrade = gameDataManager.GetGameDataObject( upgradeID ) as ShipUpgradeGameData;
			if( upgrade == null )
			{	upgrade = ShipUpgradeGameData.Empty; }
		}

		protected override void InitEmptyComponent()
		{
			upgrade = ShipUpgradeGameData.Empty;
		}

		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("Slot"))
					{
						slot = (ShipUpgradeSlotType)Enum.Parse(typeof(ShipUpgradeSlotType), jsonReader.ReadAsString());
					}
					else if (curProp.Equals("UpgradeID"))
					{
						// new Guid throws FormatException on a malformed string.
						upgradeID = new Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private ShipUpgradeSlotType slot;
        private ShipUpgradeGameData upgrade;
        private Guid upgradeID;
		#endregion // Private Members
	}
}
