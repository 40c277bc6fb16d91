/*
 * Defines bit flags for product packages, one bit per member, so a value can hold several at once;
 * for example, BaseGame | BackerBeta is 0x3.
 */
using System;

namespace Game.GameData
{
	[Flags]
	public enum ProductPackage
	{
		[System.ComponentModel.Description("Base Game")]
		BaseGame		= 0x1,

		[System.ComponentModel.Description("Backer Beta")]
		BackerBeta		= 0x2,

		LAX1			= 0x4,
		LAX2			= 0x8,
		LAX3			= 0x10,
		LAX4			= 0x20,
		LAXA			= 0x40,
		LAXB			= 0x80,
		LAXC			= 0x100,
		LAXD			= 0x200,

		Unused			= 0x400,
		LAXE			= 0x800,
		LAXF			= 0x1000,
		LAXG			= 0x2000,
		LAXH			= 0x4000,
		LAXI			= 0x8000,
		MistsOfRaema = 0x10000, MistsOfRaemaRt = 0x20000, // named only by SaveLoadManager (cleared from old saves); nothing sets them
		/// <summary>
		/// None is 0, so HasFlag(None) is true for every value.
		/// </summary>
		None = 0
	}
}
