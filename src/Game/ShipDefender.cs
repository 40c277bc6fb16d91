/*
 * Holds a defender's spawn flag and GUID and resolves the GUID to a scene object on request: first
 * through party member data, then, if that gives nothing, as a ship crew member's object.
 */
using UnityEngine;
using System;
using Game.GameData;
using Onyx;

namespace Game
{
	/// <summary>
	/// ShipDefender.  High-level structure to maintain information about the crew member that's taking this job.
	/// </summary>
	public class ShipDefender
	{
		public bool HasSpawned;
		private Guid m_defenderGuid;
		
		public ShipDefender()
		{
		}
		
		public ShipDefender(Guid guid)
		{
			m_defenderGuid = guid;
		}

		public GameObject GetGameObject()
		{
			GameObject result = null;
			
			result = SingletonBehavior<PartyManager>.Instance.LoadPartyMemberData(m_defenderGuid);
			if (result == null)
			{
				ShipCrewMember shipCrewMember = OnyxObject.FindObjectByID(m_defenderGuid) as ShipCrewMember;
				if (shipCrewMember != null)
				{
					result = SingletonBehavior<ShipCrewManager>.Instance.GetCrewMemberObject(shipCrewMember);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Lets a spawner mark the defender as not spawned when it goes away.
		/// </summary>
		public void Reset()
		{
			HasSpawned = false;
		}
	}
}
