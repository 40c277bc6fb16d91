/*
 * Shows how much the current surgeon speeds healing for the selected crew member. The text appears
 * only when that member has at least one severe injury, sits in a Reserve slot of the active ship
 * and the multiplier differs from 1. If the ship has a surgeon, the percentage is prefixed with
 * the surgeon job icon and that surgeon's job-level icon; otherwise only the percentage is shown.
 */
using System;
using System.Linq;
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Populates the attached label with info about the healing time reduction provided by the current surgeon.")]
	public class UIShipCrewSurgeonMultiplierGetter : UIParentSelectorListener<ShipCrewMember>
	{
		TMP_Text m_label;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TMP_Text>();
		}

		protected override void NotifySelectionChanged(ShipCrewMember crewMember)
		{
			base.NotifySelectionChanged(crewMember);

			// Cleared first, so every early return below leaves the label empty.
			m_label.text = string.Empty;
			if (crewMember != null && crewMember.CrewObjectGuid != Guid.Empty)
			{
				InjuredCharacter injuredCharacter;
				if (SevereInjuryManager.Instance.InjuredCharacters.TryGetValue(crewMember.CrewObjectGuid, out injuredCharacter) && injuredCharacter.Injuries.Count > 0)
				{
					ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
					ShipCrewSlotKey slot = ship.CrewLayout.GetSlotForCrew(crewMember);
					// Only Reserve crew are healed at the surgeon's rate, so other slots show
					// nothing.
					if (slot.Type != ShipCrewJobType.Reserve)
					{
						return;
					}
					float surgeonMultiplier = ship.GetSurgeonHealRateMultiplier();
					// A multiplier of exactly 1 means no change, so there is no bonus to show.
					if (surgeonMultiplier == 1)
					{
						return;
					}
					var jobData = CustomGameDataLookup.GetShipCrewJobDataObject(ShipCrewJobType.Surgeon);
					// Only the first crew member in the surgeon job supplies the level icon.
					ShipCrewMember surgeon = ship.GetCrewMembers(jobData).FirstOrDefault();
					if (surgeon == null)
					{
						m_label.text = TextUtils.MultiplierAsPercentBonus(surgeonMultiplier);
					}
					else
					{
						m_label.text = TextTagging.CreateSpriteTag(jobData.GetSpriteIcon()) 
							+ TextTagging.CreateSpriteTag(surgeon.GetJobLevel(jobData).GetSpriteIcon()) 
							+ " " + GuiStringTable.Format(4743, TextUtils.MultiplierAsPercentBonus(surgeonMultiplier));
					}
				}
			}
		}
	}
}
