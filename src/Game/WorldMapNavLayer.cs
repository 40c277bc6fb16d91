/*
 * Map navigation layer kinds, with Water as the zero default.
 */
namespace Game
{
	public enum WorldMapNavLayer
	{
		Water,
		Land,
		NoWalk,
		DeepWater,
		Mountain
	}
}
