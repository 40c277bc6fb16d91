/*
 * Shows one total of remaining recovery days across all severe injuries of the selected crew
 * member. The total is adjusted by the active ship's surgeon multiplier when the member is in a
 * Reserve slot and reductions are enabled. The label is cleared first, so every early return
 * leaves it empty.
 */
using System;
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCrewInjurySummaryGetter : UIParentSelectorListener<ShipCrewMember>
	{
		/// <summary>
		/// When false, the raw total is shown with no surgeon adjustment.
		/// </summary>
		[SerializeField] bool m_includeReduction = true;

		TextMeshPro m_label;

		#region Setup
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
		}
		#endregion

		#region Notifications
		protected override void NotifySelectionChanged(ShipCrewMember selection)
		{
			base.NotifySelectionChanged(selection);
			m_label.text = string.Empty;
			if (selection == null)
			{
				return;
			}
			InjuredCharacter injuredCharacter = null;
			var guid = selection.CrewObjectGuid;
			if (guid != Guid.Empty)
			{
				if (!SevereInjuryManager.Instance.InjuredCharacters.TryGetValue(guid, out injuredCharacter))
				{
					return;
				}
				float injuryDaysRemaining = 0;
				for (int i = 0; i < injuredCharacter.Injuries.Count; i++)
				{
					// Days are summed before any reduction. For example, 3 and 4 days give 7.
					injuryDaysRemaining += injuredCharacter.Injuries[i].RecoveryDaysRemaining;
				}
				// A zero total leaves the label empty rather than showing 0 days.
				if (injuryDaysRemaining > 0)
				{
					if (m_includeReduction)
					{
						ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
						ShipCrewSlotKey slot = ship.CrewLayout.GetSlotForCrew(selection);
						if (slot.Type == ShipCrewJobType.Reserve)
						{
							// The whole sum is divided once, so 7 days with a multiplier of 2
							// becomes 3.5 and then rounds up to 4.
							injuryDaysRemaining /= ship.GetSurgeonHealRateMultiplier();
						}
					}
					m_label.text = GuiStringTable.Format(3329, IntUtils.ToStringObfuscate(Mathf.CeilToInt(injuryDaysRemaining)));
				}
			}
		}
		#endregion
	}
}
