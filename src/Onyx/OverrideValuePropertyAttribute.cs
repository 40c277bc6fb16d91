/*
 * Unity property attribute for fields that stores, for an inspector drawer to read, the name of a
 * default-value property, a signal value and an optional component type.
 */
using System;
using UnityEngine;

namespace Onyx
{
	[AttributeUsage( AttributeTargets.Field )]
	public sealed class OverrideValuePropertyAttribute : PropertyAttribute
	{
		public readonly string GetDefaultValuePropertyName;
		public readonly object DefaultSignalValue;
		public Type ConditionalOnComponent;

		// getDefaultValuePropertyName should be a property in the implementing class.
		public OverrideValuePropertyAttribute( string getDefaultValuePropertyName, object defaultSignalValue )
		{
			GetDefaultValuePropertyName = getDefaultValuePropertyName;
			DefaultSignalValue = defaultSignalValue;
		}
	}
}
