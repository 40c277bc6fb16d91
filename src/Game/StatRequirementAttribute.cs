/*
 * Describes a stat check for display. It reads the stat, an optional operator, the target value,
 * the target object and an assist flag from named script parameters, then turns them into a
 * StatCheck whose formatted content becomes the tag. NormalizeCheck, shared with item checks,
 * rewrites strict comparisons as inclusive ones, so the number shown is the value actually needed.
 * A separate option can hide personality reputation checks, and responses show qualifiers with the
 * text hidden.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class StatRequirementAttribute : ConditionalDisplayAttribute
	{
		/// <summary>
		/// Short form for checks with no operator or value: only the stat and object parameters are
		/// named, so GetTag returns just the stat's string.
		/// </summary>
		public StatRequirementAttribute(string paramTypeName, string paramObjectName) : this(paramTypeName, string.Empty, string.Empty, paramObjectName, false, false, string.Empty)
		{
		}
		
		public StatRequirementAttribute(string paramTypeName, string paramOperatorName, string paramValueName, string paramObjectName = "", bool isNumeric = false, bool isPersonalityRep = false, string paramAssistFlagName = "")
		{
			this.ParamTypeName = paramTypeName;
			this.ParamOperatorName = paramOperatorName;
			this.ParamValueName = paramValueName;
			this.ParamObjectName = paramObjectName;
			this.ParamAssistFlagName = paramAssistFlagName;
			this.IsPersonalityReputation = isPersonalityRep;
			this.IsNumericCheck = isNumeric;
		}

		public string ParamTypeName { get; private set; }

		public string ParamOperatorName { get; private set; }

		public string ParamValueName { get; private set; }

		public string ParamObjectName { get; private set; }

		public string ParamAssistFlagName { get; private set; }

		public bool IsPersonalityReputation { get; private set; }

		public bool IsNumericCheck { get; private set; }

		public virtual bool ShowFutureChecks
		{
			get
			{
				return !string.IsNullOrEmpty(this.ParamValueName) && !this.IsPersonalityReputation;
			}
		}

		/// <summary>
		/// Works on integers only: "&gt; 5" becomes "&gt;= 6" and "&lt; 5" becomes "&lt;= 4"; other
		/// operators and their targets pass through unchanged.
		/// </summary>
		public static void NormalizeCheck(ref int target, ref GameData.Operator op)
		{
			if (op == GameData.Operator.GreaterThan)
			{
				op = GameData.Operator.GreaterThanOrEqualTo;
				target++;
			}
			else if (op == GameData.Operator.LessThan)
			{
				op = GameData.Operator.LessThanOrEqualTo;
				target--;
			}
		}

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			int statParameterIndex = ScriptManager.GetIndexOfParameter(call, this.ParamTypeName);
			int objectParameterIndex = ScriptManager.GetIndexOfParameter(call, this.ParamObjectName);
			// A missing stat parameter leaves stat null without logging, unlike GetParameterValue.
			object stat = (statParameterIndex >= 0) ? ScriptManager.GetParameterValue(call, statParameterIndex) : null;
			// With no value parameter there is nothing to compare, so only the stat's display
			// string is returned.
			if (string.IsNullOrEmpty(this.ParamValueName))
			{
				return GuiStringTable.GetPlayerStatString(stat);
			}
			int parameterValue = this.GetParameterValue<int>(call, this.ParamValueName);
			if (!string.IsNullOrEmpty(this.ParamOperatorName))
			{
				GameData.Operator op = this.GetParameterValue<GameData.Operator>(call, this.ParamOperatorName);
				StatRequirementAttribute.NormalizeCheck(ref parameterValue, ref op);
			}
			// The object id is read raw and cast to Guid; with no object parameter the check is
			// made against the player character.
			object objectId = (objectParameterIndex >= 0) ? ScriptManager.GetParameterValueRaw(call, objectParameterIndex) : null;
			bool isAssisted = !string.IsNullOrEmpty(this.ParamAssistFlagName) && this.GetParameterValue<bool>(call, this.ParamAssistFlagName);
			StatCheck statCheck = new StatCheck((objectId == null) ? GameState.PlayerCharacter.gameObject : InstanceID.GetObjectByID((Guid)objectId), stat, parameterValue, isAssisted);
			return TextUtils.GetAttributeCheckContent(statCheck);
		}

		public override bool GetShouldDisplay(ConditionalCall call)
		{
			return base.GetShouldDisplay(call) && (!this.IsPersonalityReputation || GameState.Option.DisplayPersonalityReputationIndicators);
		}

		public override Conversation.PlayerResponseDisplayStyle GetResponseTextDisplayStyle()
		{
			return Conversation.PlayerResponseDisplayStyle.WithQualifiersHideText;
		}
	}
}
