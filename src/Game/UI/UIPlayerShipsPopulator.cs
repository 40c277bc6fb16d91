/*
 * On each enable, rebuilds the child list: it calls Populate(0), then activates one clone per ship
 * from ShipManager and hands that ship to the clone's mutable selector.
 */
using Onyx;

namespace Game.UI
{
	[ClassTooltip("Populates the child for each ship the player owns.")]
	public class UIPlayerShipsPopulator : UIPopulator
	{
		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			InitializeShips();
		}

		private void InitializeShips()
		{
			Populate(0);
			foreach (ShipConfiguration playerShip in SingletonBehavior<ShipManager>.Instance.GetPlayerShips())
			{
				AddShip(playerShip);
			}
		}

		private void AddShip(ShipConfiguration ship)
		{
			var newInstance = ActivateClone();
			var set = newInstance.GetComponent<ISelectAnObjectMutable<ShipConfiguration>>();
			// A clone without a mutable selector is still activated but receives no ship.
			if (set != null)
			{
				set.SelectedObject = ship;
			}
		}
	}
}
