/*
 * Parameterless marker attribute for methods; it holds no data or behaviour.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class QuestEventAttribute : Attribute
	{
		public QuestEventAttribute()
		{
		}
	}
}
