/*
 * Marks a parameter that callers may leave out.
 */
using System;

namespace Onyx
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field)]
	public class OptionalAttribute : Attribute
	{
	}
}
