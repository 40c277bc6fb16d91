/*
 * Sets up a personality-reputation stat requirement whose target comes from an object parameter,
 * but its tag is always empty; display still follows the inherited rules.
 */
using System;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ObjectReputationRequirementAttribute : StatRequirementAttribute
	{
		public ObjectReputationRequirementAttribute(string paramAxisName, string paramOperatorName, string paramValueName, string paramObjectName) : base(paramAxisName, paramOperatorName, paramValueName, paramObjectName, false, true, string.Empty)
		{
		}

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			return string.Empty;
		}
	}
}
