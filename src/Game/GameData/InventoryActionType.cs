/*
 * Four inventory actions with implicit values 0 to 3, with Pickup first and the default.
 */
namespace Game.GameData
{
	public enum InventoryActionType
	{
		Pickup,
		Drop,
		Equip,
		Use
	}
}
