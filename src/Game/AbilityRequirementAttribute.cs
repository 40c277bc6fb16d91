/*
 * Labels a conversation response with the display name of the ability named by one script
 * parameter, or "*null*" when that parameter can't be read as an IDisplayName, and asks for
 * qualifiers to be shown with the response text hidden.
 */
using System;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class AbilityRequirementAttribute : ConditionalDisplayAttribute
	{
		public AbilityRequirementAttribute(string paramAbilityIdName)
		{
			this.ParamAbilityIdName = paramAbilityIdName;
		}

		public string ParamAbilityIdName { get; private set; }

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			IDisplayName parameterValue = this.GetParameterValue<IDisplayName>(call, this.ParamAbilityIdName);
			if (parameterValue == null)
			{
				return "*null*";
			}
			return IDisplayNameUtilities.GetName(parameterValue);
		}

		public override Conversation.PlayerResponseDisplayStyle GetResponseTextDisplayStyle()
		{
			return Conversation.PlayerResponseDisplayStyle.WithQualifiersHideText;
		}
	}
}
