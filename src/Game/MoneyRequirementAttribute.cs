/*
 * Tags a money check by formatting the "amount" parameter into a GUI string. It displays whatever
 * the qualifier option says and keeps the response text visible.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MoneyRequirementAttribute : ConditionalDisplayAttribute
	{
		public MoneyRequirementAttribute()
		{
		}

		public override bool GetShouldDisplay(ConditionalCall call)
		{
			return true;
		}

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			// The parameter name is fixed, so the script must declare one called "amount".
			int parameterValue = this.GetParameterValue<int>(call, "amount");
			return GuiStringTable.Format(3844, new object[]
			{
				IntUtils.ToStringObfuscate(parameterValue)
			});
		}

		public override Conversation.PlayerResponseDisplayStyle GetResponseTextDisplayStyle()
		{
			return Conversation.PlayerResponseDisplayStyle.WithQualifiersShowText;
		}
	}
}
