/*
 * Describes a check on how many of an item are held, using three named parameters for item,
 * operator and quantity. It is displayed only when the base option is on, the item is an
 * adventuring item and the operator ends as >= after NormalizeCheck. The tag is the item's name,
 * prefixed by the count when more than one is needed, and response text stays visible.
 */
using System;
using System.Text;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ItemRequirementAttribute : ConditionalDisplayAttribute
	{
		public ItemRequirementAttribute(string itemParamName, string operatorParamName, string quantityParamName)
		{
			this.m_itemParamName = itemParamName;
			this.m_operatorParamName = operatorParamName;
			this.m_quantityParamName = quantityParamName;
		}

		public override bool GetShouldDisplay(ConditionalCall call)
		{
			if (!base.GetShouldDisplay(call))
			{
				return false;
			}
			GameData.ItemGameData itemData = base.GetParameterValue<GameData.ItemGameData>(call, this.m_itemParamName);
			if (DataObject.IsNullOrEmpty(itemData) || !itemData.IsAdventuringItem)
			{
				return false;
			}
			GameData.Operator op = base.GetParameterValue<GameData.Operator>(call, this.m_operatorParamName);
			int quantity = base.GetParameterValue<int>(call, this.m_quantityParamName);
			// NormalizeCheck turns "> 2" into ">= 3"; a less-than check ends as <= and so is not
			// shown.
			StatRequirementAttribute.NormalizeCheck(ref quantity, ref op);
			return op == GameData.Operator.GreaterThanOrEqualTo;
		}

		public override string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat)
		{
			GameData.ItemGameData itemData = base.GetParameterValue<GameData.ItemGameData>(call, this.m_itemParamName);
			GameData.Operator op = base.GetParameterValue<GameData.Operator>(call, this.m_operatorParamName);
			int quantity = base.GetParameterValue<int>(call, this.m_quantityParamName);
			StatRequirementAttribute.NormalizeCheck(ref quantity, ref op);
			// A count of one or less gives just the name; ">= 3" gives "3 " followed by the name.
			if (quantity <= 1)
			{
				// A null item renders as "*null*" instead of its name.
				return (!(itemData != null)) ? "*null*" : IDisplayNameUtilities.GetName(itemData);
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(quantity.ToString());
			stringBuilder.Append(" ");
			stringBuilder.Append((!(itemData != null)) ? "*null*" : IDisplayNameUtilities.GetName(itemData));
			return stringBuilder.ToString();
		}

		public override Conversation.PlayerResponseDisplayStyle GetResponseTextDisplayStyle()
		{
			return Conversation.PlayerResponseDisplayStyle.WithQualifiersShowText;
		}

		private string m_itemParamName;

		private string m_operatorParamName;

		private string m_quantityParamName;
	}
}
