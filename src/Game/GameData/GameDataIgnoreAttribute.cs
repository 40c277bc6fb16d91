/*
 * Marks a game data member that is not part of the exported data.
 */
using System;

namespace Game.GameData
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
	public sealed class GameDataIgnoreAttribute : Attribute
	{
	}
}
