/*
 * Armor materials, None at zero; Cloth is 2 here but 1 in ArmorType.
 */
namespace Game.GameData
{
	public enum ArmorMaterial
	{
		None,
		Brigadine,
		Cloth,
		Leather,
		Hide,
		Mail,
		Padded,
		Plate,
		Scale,
		Flesh,
		Bone
	}
}
