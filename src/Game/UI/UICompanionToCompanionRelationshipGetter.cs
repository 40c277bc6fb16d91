/*
 * Supplies a relationship meter with the relationship between the parent selector's companion and
 * this meter's selected companion. The relationship threshold becomes a signed level, and
 * Mathf.Max splits it into a positive side and a negated negative side, so for any level at least
 * one side is zero. A missing selector, selection or companion data gives zero on both sides.
 */
using System.Collections.Generic;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Displays the relationship between the selected companion and a specified companion.")]
	public class UICompanionToCompanionRelationshipGetter : UIRelationshipMeterGetter
	{
		protected override int GetPositiveLevel()
		{
			if(ParentSelector == null)
			{
				return 0;
			}

			if (SelectedObject == null)
			{
				return 0;
			}

			CompanionGameData selectedData = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(ParentSelector.SelectedObject));
			if (selectedData == null)
			{
				return 0;
			}

			// Example: a threshold of -2 gives a positive level of 0, and GetNegativeLevel returns
			// 2.
			return Mathf.Max(0, CompanionRelationship.RelationThresholdToInt(PartyManager.Instance.GetRelationship(selectedData, CompanionManager.GetCompanionData(SelectedObject))));
		}

		protected override int GetNegativeLevel()
		{
			if (ParentSelector == null)
			{
				return 0;
			}

			if (SelectedObject == null)
			{
				return 0;
			}

			CompanionGameData selectedData = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(ParentSelector.SelectedObject));
			if (selectedData == null)
			{
				return 0;
			}

			return Mathf.Max(0, -CompanionRelationship.RelationThresholdToInt(PartyManager.Instance.GetRelationship(selectedData, CompanionManager.GetCompanionData(SelectedObject))));
		}

		protected override string GetDetailString()
		{
			// The parent's selection is the first format argument and this meter's selection is
			// the second.
			return Onyx.StringUtility.Format(CharacterFormatProvider.Instance, GuiStringTable.GetText(3620), ParentSelector.SelectedObject, SelectedObject);
		}

		protected override List<RelationshipHistoryNode> GetRelationshipHistory()
		{
			// The history is read in the same direction as the levels, from the parent's companion
			// toward the selected one.
			CompanionGameData fromCharacter = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(ParentSelector.SelectedObject));
			return PartyManager.Instance.GetRelationshipHistory(fromCharacter, CompanionManager.GetCompanionData(SelectedObject));
		}

	}
}
