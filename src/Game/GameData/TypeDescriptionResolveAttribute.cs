/*
 * Names the game data type whose display text describes the marked member's value.
 */
using System;

namespace Game.GameData
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
	public sealed class TypeDescriptionResolveAttribute : Attribute
	{
		public readonly Type Type;

		public TypeDescriptionResolveAttribute(Type type)
		{
			Type = type;
		}
	}
}
