/*
 * Marks a game data member that a data object does not take over from the object it inherits from.
 */
using System;

namespace Game.GameData
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
	public sealed class GameDataInheritIgnoreAttribute : Attribute
	{
	}
}
