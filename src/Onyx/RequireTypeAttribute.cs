/*
 * Marks a game data reference field with the data type it must hold, for the inspector's picker.
 */
using System;

namespace Onyx
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class RequireTypeAttribute : Attribute
	{
		public Type Type { get; private set; }

		public RequireTypeAttribute(Type type)
		{
			Type = type;
		}
	}
}
