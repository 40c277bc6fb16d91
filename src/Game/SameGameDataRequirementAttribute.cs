using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class SameGameDataRequirementAttribute : ConditionalDisplayAttribute
	{
		public SameGameDataRequirementAttribute(string paramName1, string paramName2)
		{
			this.ParamName1 = paramName1;
			this.ParamName2 = paramName2;
		}

		public readonly string ParamName1;

		public readonly string ParamName2;

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			int indexOfParameter = ScriptManager.GetIndexOfParameter(call, this.ParamName1);
			int indexOfParameter2 = ScriptManager.GetIndexOfParameter(call, this.ParamName2);
			Guid dataID = ScriptManager.StringToGuid(call.Data.Parameters[indexOfParameter]);
			Guid dataID2 = ScriptManager.StringToGuid(call.Data.Parameters[indexOfParameter2]);
			Guid otherID = Guid.Empty;
			if (dataID == SpecialGameDataID.InteractionSelectedGameDataGuid)
			{
				otherID = dataID2;
			}
			else if (dataID2 == SpecialGameDataID.InteractionSelectedGameDataGuid)
			{
				otherID = dataID;
			}
			IDisplayName displayName = ResourceManager.GetGameDataObject(otherID) as IDisplayName;
			if (displayName != null)
			{
				return IDisplayNameUtilities.GetName(displayName);
			}
			return string.Empty;
		}
	}
}
