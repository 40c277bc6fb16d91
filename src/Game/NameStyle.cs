/*
 * Combinable name-display bits; for example, Colored | Linked gives 3.
 */
using System;

namespace Game
{
	[Flags]
	public enum NameStyle
	{
		Colored = 0x1,
		Linked = 0x2,
		LinkedTooltipOnly = 0x4
	}
}
