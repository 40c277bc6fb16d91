/*
 * An aura over the whole active party: while it is active (and its owner is neither dead nor
 * unconscious) every active party member carries the ability's status effects, wherever they stand;
 * members who leave the party lose them. Applying, removing and saving work as for AuraAbility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class PartyAuraAbility : AuraAbility
	{
		public static new readonly Guid TypeID = new Guid("0361d227-bc4d-42c2-962e-131167eae5f1");

		private const float RefreshTime = 0.5f;
		private float m_refreshTimer;
		private readonly List<GameObject> m_members = new List<GameObject>();
		private readonly List<GameObject> m_current = new List<GameObject>();

		public override Guid GetTypeID()
		{
			return TypeID;
		}

		protected override void UpdateImpl()
		{
			if (IsActive && !(OwnerHealth != null && OwnerHealth.IsDeadOrUnconscious) && PartyManager.Instance != null)
			{
				m_refreshTimer -= Time.deltaTime;
				if (m_refreshTimer <= 0f)
				{
					m_refreshTimer = RefreshTime;
					m_current.Clear();
					foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
					{
						if (member != null)
						{
							m_current.Add(member.gameObject);
						}
					}
					foreach (GameObject member in m_current)
					{
						if (!m_members.Contains(member))
						{
							AddAuraEffects(member);
							m_members.Add(member);
						}
					}
					for (int i = m_members.Count - 1; i >= 0; i--)
					{
						if (!m_current.Contains(m_members[i]))
						{
							RemoveAuraEffects(m_members[i]);
							m_members.RemoveAt(i);
						}
					}
				}
			}
			else
			{
				m_members.Clear();
				m_refreshTimer = 0f;
			}
			base.UpdateImpl();
		}

		protected override void DeactivateImpl()
		{
			m_members.Clear();
			m_refreshTimer = 0f;
			base.DeactivateImpl();
		}
	}
}
