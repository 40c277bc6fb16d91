/*
 * Lists every severe injury of the selected crew member, one per line, each with its icon, name
 * and remaining recovery days. Injuries are looked up by the crew member's GUID in the severe
 * injury manager. When reductions are enabled and the member sits in a Reserve slot of the active
 * ship, the days are divided by the surgeon's heal rate multiplier and highlighted. An empty GUID,
 * no injury record or no selection leaves the label empty.
 */
using System;
using System.Linq;
using Game.GameData;
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCrewInjuryListGetter : UIParentSelectorListener<ShipCrewMember>
	{
		/// <summary>
		/// When false, raw remaining days are shown with no surgeon adjustment or highlight.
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
		protected override void NotifySelectionChanged(ShipCrewMember crewMember)
		{
			if (crewMember == null)
			{
				m_label.text = string.Empty;
				return;
			}
			InjuredCharacter injuredCharacter;
			var guid = crewMember.CrewObjectGuid;
			// The empty GUID is skipped before the dictionary lookup, so crew without a GUID show
			// nothing.
			if (guid != Guid.Empty && SevereInjuryManager.Instance.InjuredCharacters.TryGetValue(guid, out injuredCharacter))
			{
				var injuryString = string.Empty;
				for (int i = 0; i < injuredCharacter.Injuries.Count; i++)
				{
					float injuryDaysRemaining = injuredCharacter.Injuries[i].RecoveryDaysRemaining;
					float rateMultiplier = 1;
					if (m_includeReduction)
					{
						ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
						ShipCrewSlotKey slot = ship.CrewLayout.GetSlotForCrew(crewMember);
						if (slot.Type == ShipCrewJobType.Reserve)
						{
							rateMultiplier = ship.GetSurgeonHealRateMultiplier();
							// Only Reserve crew get the surgeon's faster healing. For example, 5
							// days with a multiplier of 2 becomes 2.5.
							injuryDaysRemaining /= rateMultiplier;
						}
					}
					
					// Rounded up, so 2.5 days displays as 3.
					string injuryDaysStr = IntUtils.ToStringObfuscate(Mathf.CeilToInt(injuryDaysRemaining));
					if (rateMultiplier > 1)
					{
						// Highlighted only when the multiplier actually speeds healing.
						injuryDaysStr = TextTagging.ColorizeText(injuryDaysStr, UIGlobalColor.SGet(PresetColor.SkillAssist));
					}

					injuryDaysStr = GuiStringTable.Format(267, null, null, null, injuryDaysStr);

					var injuryString1 = injuredCharacter.Injuries[i].Injury.GetDisplayName() + GuiStringTable.Format(1731, injuryDaysStr);
					SpriteKey iconSprite = injuredCharacter.Injuries[i].Injury.GetSpriteIcon();
					if (iconSprite.IsValid)
					{
						// The icon tag is added only for a valid sprite key, otherwise the line is
						// text only.
						injuryString1 = TextTagging.CreateSpriteTag(iconSprite.SpriteName) + " " + injuryString1;
					}

					// Each injury becomes its own line in the accumulated list.
					injuryString = TextUtils.Join("\n", injuryString, injuryString1);
				}
				m_label.text = injuryString;
			}
			else
			{
				m_label.text = string.Empty;
			}
		}
		#endregion
	}
}
