/*
 * Defines bit flags for progression categories, one bit per member from 0x1 to 0x100, with None as
 * 0.
 */
using System;

namespace Game.GameData
{
	[Flags]
	public enum ProgressionCategoryFlag
	{
		General		= 0x1,
		Racial		= 0x2,
		Proficiency	= 0x4,
		Custom1		= 0x8,
		Custom2		= 0x10,
		Custom3		= 0x20,
		Custom4		= 0x40,
		Custom5		= 0x80,
		Subclass	= 0x100,
		None = 0
	}
}
