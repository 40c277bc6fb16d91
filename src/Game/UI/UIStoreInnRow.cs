/*
 * One room offered by an inn in the store window: its name and price, and its rent button, which rents the room.
 */
using Game.GameData;
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UIStoreInnRow : OnyxBehavior
	{
		public TMP_Text NameLabel;
		public TMP_Text CostLabel;
		public UIMultiSpriteImageButton RentButton;

		public InnRoomGameData Room { get; private set; }
		public Inn Inn { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			RentButton.onClick += sender => Inn.PurchaseRoom(Room);
		}

		public void Set(InnRoomGameData room, Inn inn)
		{
			Room = room;
			Inn = inn;
			if (NameLabel) NameLabel.text = room != null ? room.GetDisplayName() : string.Empty;
			if (CostLabel) CostLabel.text = room != null ? room.Cost.ToString() : string.Empty;
		}
	}
}
