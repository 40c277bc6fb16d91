/*
 * Marks a call that reads a global variable. When the reactivity option is on and
 * GlobalVariables.IsPillars1Variable accepts the variable, the tag is a sprite link with a string
 * tooltip; otherwise it is empty. Several can sit on one method, and none show when unqualified.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class GlobalVariableRequirementAttribute : ConditionalDisplayAttribute
	{
		public GlobalVariableRequirementAttribute(string paramName)
		{
			this.ParamName = paramName;
		}
		public readonly string ParamName;

		public override bool GetShowIfUnqualified(ConditionalCall call)
		{
			return false;
		}

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			string parameterValue = this.GetParameterValue<string>(call, this.ParamName);
			if (GameState.Option.GetOption(GameOption.BoolOption.SHOW_POE1_REACTIVITY))
			{
				if (GlobalVariables.IsPillars1Variable(parameterValue))
				{
					return TextTagging.CreateLinkText(TextTagging.LinkProtocol.StringTooltip, "gui/4493", TextTagging.CreateSpriteTag("poe1_reactivity"));
				}
			}
			return string.Empty;
		}
	}
}
