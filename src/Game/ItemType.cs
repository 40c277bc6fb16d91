/*
 * Item categories; Any is zero, so default fields read Any.
 */
namespace Game
{
	public enum ItemType
	{
		Any,
		Equippable,
		Weapon,
		Consumable,
		ShipUpgrade,
		ShipCrew,
		ShipSupply,
		Food,
		Drink,
		Ship,
		QuestEquippable,
		QuestMisc,
		Shield,
		Armor
	}
}
