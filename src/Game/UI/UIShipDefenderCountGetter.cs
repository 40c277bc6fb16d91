/*
 * Shows a defender count for the selected ship, recomputed only on selection change. For the
 * player's ship it uses ShipCrewManager's count, adding party members with InactiveAvailable
 * status when m_includeCrew is set. For any other ship it counts the active encounter's creature
 * spawns, adding the ship's active crew when m_includeCrew is set.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipDefenderCountGetter : UIParentSelectorListener<ShipConfiguration>
	{
		[SerializeField]
		private bool m_includeCrew;
		private TMP_Text m_label;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);

			int defenderCount = 0;

			// No selection shows empty text, not 0.
			if (selection == null)
			{
				m_label.text = string.Empty;
				return;
			}

			if (selection.IsPlayerShip)
			{
				defenderCount = SingletonBehavior<ShipCrewManager>.Instance.GetShipDefenderCount();
				if (m_includeCrew)
				{
					defenderCount += SingletonBehavior<PartyManager>.Instance.GetPartyMembersOfStatus(GameData.PartyMemberStatus.InactiveAvailable).Length;
				}
			}
			else
			{
				foreach (WorldMapEncounterSpawn spawn in SingletonBehavior<RandomEncounterManager>.Instance.ActiveEncounter.CreatureSpawns)
				{
					// A spawn counts only if none of its crew was killed and it should spawn at
					// the current encounter map's difficulty. For example, a spawn with CrewKilled
					// 1 is skipped even when ShouldSpawn is true.
					if (spawn.CrewKilled <= 0 && RandomEncounterSpawner.ShouldSpawn(SingletonBehavior<RandomEncounterManager>.Instance.GetEncounterMap(),
						spawn.AppearsInDifficulty))
					{
						defenderCount++;
					}
				}
				
				if (m_includeCrew)
				{
					defenderCount += selection.GetActiveCrewCount(null);
				}
			}

			m_label.text = defenderCount.ToStringObfuscate();
		}
	}
}
