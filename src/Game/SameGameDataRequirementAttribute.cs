/*
 * Names the game data object set against the interaction-selected data in a script with two game
 * data parameters. Both parameters are read as raw GUID strings, and the one that is not the
 * special selected-data id gives the object whose display name becomes the tag.
 */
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
			int firstIndex = ScriptManager.GetIndexOfParameter(call, this.ParamName1);
			int secondIndex = ScriptManager.GetIndexOfParameter(call, this.ParamName2);
			Guid firstDataID = ScriptManager.StringToGuid(call.Data.Parameters[firstIndex]);
			Guid secondDataID = ScriptManager.StringToGuid(call.Data.Parameters[secondIndex]);
			// If neither id is the special one, the lookup is made with Guid.Empty, and the tag is
			// empty unless that lookup yields an IDisplayName.
			Guid otherID = Guid.Empty;
			if (firstDataID == SpecialGameDataID.InteractionSelectedGameDataGuid)
			{
				otherID = secondDataID;
			}
			else if (secondDataID == SpecialGameDataID.InteractionSelectedGameDataGuid)
			{
				otherID = firstDataID;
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
