/*
 * Glossary categories as bit flags that can be combined, so Lore | Mechanics gives 3.
 */
using System;
using System.ComponentModel;

namespace Game.GameData
{
	[Flags]
	public enum GlossaryMetaCategory : int
	{
		Lore = 1 << 0,
		Mechanics = 1 << 1,
		[Description("Ship Mechanics")]
		ShipMechanics = 1 << 2
	}
}
