/*
 * Loot output modes: OneRandom (0, the default, labelled "One Random") or All.
 */
using System;
using System.ComponentModel;

namespace Game.GameData
{
	public enum LootListOutputMode
	{
		[Description("One Random")]
		OneRandom,
		All
	}
}
