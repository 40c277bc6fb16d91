/*
 * Item categories as combinable bits, one per member from bit 0 to bit 15, so one mask can hold
 * several categories. For example, Weapons | Armor is 3, and all sixteen together make 65535. No
 * member has the value 0, so an empty mask has no name.
 */
using System;
using System.ComponentModel;

namespace Game.GameData
{
	[Flags]
	public enum ItemFilter
	{
		Weapons = 1 << 0,
		Armor = 1 << 1,
		Clothing = 1 << 2,
		Consumables = 1 << 3,
		Ingredients = 1 << 4,
		Quest = 1 << 5,
		Misc = 1 << 6,
		[Description("Ship Crew")]
		ShipCrew = 1 << 7,
		[Description("Food Or Drink")]
		FoodOrDrink = 1 << 8,
		[Description("Ship Sails")]
		ShipSails = 1 << 9,
		[Description("Ship Hulls")]
		ShipHulls = 1 << 10,
		[Description("Ship Flags")]
		ShipFlags = 1 << 11,
		[Description("Ship Cannons")]
		ShipCannons = 1 << 12,
		[Description("Ship Upgrades")]
		ShipUpgrades = 1 << 13,
		[Description("Ship Permanent Upgrades")]
		ShipPermanentUpgrades = 1 << 14,
		Artifact = 1 << 15,
		None = 0,
		All = (1 << 16) - 1
	}
}
