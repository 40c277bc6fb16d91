/*
 * Tags a faction reputation check as "faction: rank" or "faction: rank value", using the axis
 * parameter as the rank type. It is built as a personality-reputation stat requirement with no
 * object parameter, so that display option applies, and it is hidden when the player doesn't
 * qualify.
 */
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
			GameData.RankType rankType = this.GetParameterValue<GameData.RankType>(call, this.ParamTypeName);
			object rankValue = this.GetParameterValue(call, this.ParamValueName);
			object faction = this.GetParameterValue(call, this.ParamFactionName);
			// The Default rank type leaves out the value, so the tag is just the faction and rank
			// strings joined by ": ".
			if (rankType == GameData.RankType.Default)
			{
				return GuiStringTable.GetPlayerStatString(faction) + ": " + GuiStringTable.GetPlayerStatString(rankType);
			}
			return string.Concat(new string[]
			{
				GuiStringTable.GetPlayerStatString(faction),
				": ",
				GuiStringTable.GetPlayerStatString(rankType),
				" ",
				GuiStringTable.GetPlayerStatString(rankValue)
			});
		}

		public override bool GetShowIfUnqualified(ConditionalCall call)
		{
			return false;
		}
	}
}
