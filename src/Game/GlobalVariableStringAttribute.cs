/*
 * Gives fields a Unity property attribute that holds no data and only marks them.
 */
using UnityEngine;
using System;

namespace Game
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class GlobalVariableStringAttribute : PropertyAttribute
	{
		public GlobalVariableStringAttribute()
		{
		}
	}
}
