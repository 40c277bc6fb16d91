/*
 * Armor types, None at zero; only BreastPlate has a spaced label.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum ArmorType
	{
		None,
		Cloth,
		Padded,
		Hide,
		Leather,
		Scale,
		Mail,
		Brigandine,
		Plate,
		[Description("Breast Plate")]
		BreastPlate
	}
}
