/*
 * Combinable obstacle-search bits; IgnoreMoving | ShortRange gives 6, and None gives 0.
 */
using System;

namespace Game
{
	[Flags]
	public enum ObstacleSearchFlags
	{
		None = 0,
		IgnoreMoving = 2,
		ShortRange = 4
	}
}
