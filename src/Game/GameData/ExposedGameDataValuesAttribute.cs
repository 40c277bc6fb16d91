/*
 * Lists the values of the referenced game data that the inspector shows beside a game data reference field.
 */
using System;

namespace Game.GameData
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ExposedGameDataValuesAttribute : Attribute
	{
		public readonly string[] ValueNames;

		public ExposedGameDataValuesAttribute(string[] valueNames)
		{
			ValueNames = valueNames;
		}
	}
}
