/*
 * Armor weight classes with no None member, so Light is the default.
 */
namespace Game.GameData
{
	public enum ArmorCategory
	{
		Light,
		Medium,
		Heavy
	}
}
