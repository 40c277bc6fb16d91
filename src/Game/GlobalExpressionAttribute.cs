/*
 * Builds the tag for a call to a shared global expression. The expression id is parsed from the
 * raw parameter string and the expression data is loaded; short expressions are rendered by the
 * conversation tag code, longer ones become a fixed GUI text, and missing data gives "*null*".
 */
using System;
using OEIFormats.FlowCharts;
using OEIFormats.GlobalScripts;
using Onyx;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class GlobalExpressionAttribute : ConditionalDisplayAttribute
	{
		public GlobalExpressionAttribute(string paramExpressionIdName)
		{
			this.ParamExpressionIdName = paramExpressionIdName;
		}

		public string ParamExpressionIdName { get; private set; }

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			int indexOfParameter = ScriptManager.GetIndexOfParameter(call, this.ParamExpressionIdName);
			Guid id = ScriptManager.StringToGuid(call.Data.Parameters[indexOfParameter]);
			GlobalExpressionData globalExpressionData = ResourceManager.GlobalScriptDataManager.GetGlobalExpressionData(id);
			if (!DataObject.IsNullOrEmpty(globalExpressionData))
			{
				// Two or fewer components are rendered in full with the caller's tag format; three
				// or more collapse to one string.
				if (globalExpressionData.Expression.Components.Count <= 2)
				{
					return Conversation.GetConditionalExpressionTag(globalExpressionData.Expression, tagFormat);
				}
				return GuiStringTable.GetText(4435);
			}
			else
			{
				return "*null*";
			}
		}
	}
}
