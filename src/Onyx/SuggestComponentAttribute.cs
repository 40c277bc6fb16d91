/*
 * Class-only attribute that holds one component type, set by its constructor and read-only
 * afterwards.
 */
using System;

namespace Onyx
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SuggestComponentAttribute : Attribute
	{
		public readonly Type ComponentType;
		
		public SuggestComponentAttribute(Type componentType)
		{
			this.ComponentType = componentType;
		}
	}
}
