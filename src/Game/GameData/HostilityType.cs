/*
 * Hostility choices where Default is 0, then Hostile is 1 and NonHostile is 2.
 */
namespace Game.GameData
{
	public enum HostilityType
	{
		Default,
		Hostile,
		NonHostile
	}
}
