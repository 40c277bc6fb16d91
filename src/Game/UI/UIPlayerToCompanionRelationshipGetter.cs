/*
 * Feeds the relationship meter with the player's relationship to the selected companion data. The
 * relationship threshold is turned into an integer whose sign picks the meter side. Positive
 * values fill positive pips, negative values fill negative pips, and the other side gets zero.
 */
using System;
using System.Collections.Generic;

using Game.GameData;

using UnityEngine;
using Onyx;
using Math = System.Math;

namespace Game.UI
{
    [ClassTooltip("Displays the relationship between the player and a specified companion.")]
    public class UIPlayerToCompanionRelationshipGetter : UIRelationshipMeterGetter
    {
        protected override int GetPositiveLevel()
        {
            if (SelectedObject == null)
            {
                return 0;
            }

            // E.g. a threshold integer of -2 gives 0 here and 2 from GetNegativeLevel; a null
            // selection gives 0 on both sides.
            return Math.Max(0, CompanionRelationship.RelationThresholdToInt(
                                                                            PartyManager.Instance.GetPlayerRelationship(CompanionManager.GetCompanionData(SelectedObject))));
        }

        protected override int GetNegativeLevel()
        {
            if (SelectedObject == null)
            {
                return 0;
            }

            return Math.Max(0, -CompanionRelationship.RelationThresholdToInt(
                                                                             PartyManager.Instance.GetPlayerRelationship(CompanionManager.GetCompanionData(SelectedObject))));
        }

        protected override string GetDetailString()
        {
            // Formats string table entry 3620 with the player's CharacterStats and the selected
            // companion data as arguments.
            return
                StringUtility.Format(
                                     CharacterFormatProvider.Instance,
                                     GuiStringTable.GetText(3620),
                                     GameState.PlayerCharacter.GetComponent<CharacterStats>(),
                                     SelectedObject);
        }

        protected override List<RelationshipHistoryNode> GetRelationshipHistory()
        {
            return PartyManager.Instance.GetPlayerRelationshipHistory(CompanionManager.GetCompanionData(SelectedObject));
        }
    }
}
