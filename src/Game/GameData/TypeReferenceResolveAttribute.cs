/*
 * Names the game data type that the marked member's ID refers to.
 */
using System;

namespace Game.GameData
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
	public sealed class TypeReferenceResolveAttribute : Attribute
	{
		public readonly Type Type;

		public TypeReferenceResolveAttribute(Type type)
		{
			Type = type;
		}
	}
}
