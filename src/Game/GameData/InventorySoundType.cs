/*
 * Item sound categories numbered 0 to 32 and grouped by prefix: armor, consumable, loot, special,
 * then weapon. Every member carries a spaced Description label. Because the values are implicit,
 * inserting a member in the middle renumbers every later one, which changes the meaning of any
 * value stored as a number.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum InventorySoundType
	{
		/// <summary>
		/// Armor sounds take 0 to 3, and ArmorChain is the default value.
		/// </summary>
		[Description("Armor Chain")]
		ArmorChain,
		[Description("Armor Cloth")]
		ArmorCloth,
		[Description("Armor Leather")]
		ArmorLeather,
		[Description("Armor Plate")]
		ArmorPlate,
		[Description("Consumable Drink")]
		ConsumableDrink,
		[Description("Consumable Drugs")]
		ConsumableDrugs,
		[Description("Consumable Food")]
		ConsumableFood,
		[Description("Consumable Potion")]
		ConsumablePotion,
		/// <summary>
		/// Loot sounds run from LootBook at 8 to LootScroll at 17.
		/// </summary>
		[Description("Loot Book")]
		LootBook,
		[Description("Loot Creature Parts")]
		LootCreatureParts,
		[Description("Loot Figurine")]
		LootFigurine,
		[Description("Loot Gems")]
		LootGems,
		[Description("Loot Generic")]
		LootGeneric,
		[Description("Loot Generic Jewelry")]
		LootGenericJewelry,
		[Description("Loot Keys")]
		LootKeys,
		[Description("Loot Necklace")]
		LootNecklace,
		[Description("Loot Ring")]
		LootRing,
		[Description("Loot Scroll")]
		LootScroll,
		[Description("Special Camping Supplies")]
		SpecialCampingSupplies,
		[Description("Special Grapplng Hook Rope")]
		SpecialGrappingHookRope,
		[Description("Special Lock Pick")]
		SpecialLockPick,
		[Description("Special Torches")]
		SpecialTorches,
		/// <summary>
		/// Weapon sounds run from WeaponBow at 22 to WeaponWand at 32.
		/// </summary>
		[Description("Weapon Bow")]
		WeaponBow,
		[Description("Weapon Crossbow")]
		WeaponCrossbow,
		[Description("Weapon Dagger")]
		WeaponDagger,
		[Description("Weapon Flail")]
		WeaponFlail,
		[Description("Weapon Gun")]
		WeaponGun,
		[Description("Weapon Mace")]
		WeaponMace,
		[Description("Weapon Shield")]
		WeaponShield,
		[Description("Weapon Staff Club")]
		WeaponStaffClub,
		[Description("Weapon Sword Large")]
		WeaponSwordLarge,
		[Description("Weapon Sword Small")]
		WeaponSwordSmall,
		[Description("Weapon Wand")]
		WeaponWand
	}
}
