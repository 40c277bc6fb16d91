using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class FactionReputationRequirementAttribute : StatRequirementAttribute
	{
		public FactionReputationRequirementAttribute(string paramAxisName, string paramOperatorName, string paramValueName, string paramFactionName) : base(paramAxisName, paramOperatorName, paramValueName, string.Empty, false, true, string.Empty)
		{
			this.ParamFactionName = paramFactionName;
		}

		public string ParamFactionName { get; private set; }

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			GameData.RankType parameterValue = this.GetParameterValue<GameData.RankType>(call, this.ParamTypeName);
			object parameterValue2 = this.GetParameterValue(call, this.ParamValueName);
			object parameterValue3 = this.GetParameterValue(call, this.ParamFactionName);
			if (parameterValue == GameData.RankType.Default)
			{
				return GuiStringTable.GetPlayerStatString(parameterValue3) + ": " + GuiStringTable.GetPlayerStatString(parameterValue);
			}
			return string.Concat(new string[]
			{
				GuiStringTable.GetPlayerStatString(parameterValue3),
				": ",
				GuiStringTable.GetPlayerStatString(parameterValue),
				" ",
				GuiStringTable.GetPlayerStatString(parameterValue2)
			});
		}

		public override bool GetShowIfUnqualified(ConditionalCall call)
		{
			return false;
		}
	}
}
