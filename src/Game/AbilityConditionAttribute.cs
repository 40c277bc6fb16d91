/*
 * Builds a conversation qualifier tag for an ability condition: it reads one named script
 * parameter, turns it into a neuter stat string and wraps that in a GUI format string, or returns
 * an empty tag when no stat string comes back.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class AbilityConditionAttribute : ConditionalDisplayAttribute
	{
		public AbilityConditionAttribute(string parameter)
		{
			this.Parameter = parameter;
		}

		public readonly string Parameter;

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			object parameterValue = this.GetParameterValue(call, this.Parameter);
			string statString = GuiStringTable.GetStatString(parameterValue, GameData.Gender.Neuter);
			if (!string.IsNullOrEmpty(statString))
			{
				return GuiStringTable.Format(3054, new object[]
				{
					statString
				});
			}
			return string.Empty;
		}
	}
}
