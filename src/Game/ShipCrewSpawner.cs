using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
	public class ShipCrewSpawner : OnyxBehavior
	{
		GameObject m_spawnedObject;
		ShipCrewMember m_spawnedMember;

		/// <summary>
		/// Job type that this spawn point is associated with.
		/// </summary>
		[Tooltip("Job type that this spawn point is associated with.")]
		public ShipCrewJobType JobType = ShipCrewJobType.Captain;
		
		/// <summary>
		/// A specific crewmember to spawn.
		/// </summary>
		[Tooltip("A specific crewmember to spawn.")]
		public ShipCrewMemberDataReference OverrideCrewMember = new ShipCrewMemberDataReference();
		
		/// <summary>
		/// Optionally forces the spawner character to the specified team.
		/// </summary>
		[Tooltip("If set, forces the spawner character to the specified team.")]
		public TeamGameDataReference OverrideTeam = new TeamGameDataReference();
		
		/// <summary>
		/// The AI schedule containing the time slices for interacting with objects.  Will be copied over to the AI Controller for the spawned Crew Member
		/// </summary>
		[Tooltip("The AI schedule containing the time slices for interacting with objects.  Will be copied over to the AI Controller for the spawned Crew Member")]
		public ScheduleGameDataReference ScheduleReference = new ScheduleGameDataReference();
		
		/// <summary>
		/// A list of objects for the character to interact with while following a schedule.  Will be copied over to the AI Controller for the spawned Crew Member
		/// </summary>
		[Tooltip("A list of objects for the character to interact with while following a schedule. Will be copied over to the AI Controller for the spawned Crew Member")]
		public AIController.ScheduleInteractionObjectSet ScheduleInteractionObjects = new AIController.ScheduleInteractionObjectSet();

		protected override void OnyxDestroy()
		{
			if (m_spawnedMember != null)
			{
				m_spawnedMember.HasSpawned = false;
			}
			if (m_spawnedObject)
			{
				m_spawnedObject.SetActive(false);
			}
			
			base.OnyxDestroy();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			Transform transform = GetComponent<Transform>();
			if (transform != null)
			{
				position = transform.position;
				rotation = transform.rotation;
			}
	
			if (SingletonBehavior<ShipCrewManager>.Instance)
			{
				SingletonBehavior<ShipCrewManager>.Instance.CreateCrewMemberGameObjects();
				
				ShipCrewMember crewMember;
				if (!DataReference.IsNullOrEmpty(OverrideCrewMember))
				{
					crewMember = SingletonBehavior<ShipCrewManager>.Instance.GetShipCrewMemberByData(OverrideCrewMember.Data);
				}
				else
				{
					crewMember = SingletonBehavior<ShipCrewManager>.Instance.GetUnspawnedActiveCrewMember(JobType);
				}
				
				// Couldn't find a match, don't spawn. (No error 'cause a narrative lock may be responsible.)
				if (crewMember == null)
				{
					return;
				}
				
				GameObject newCrewMemberObject = SingletonBehavior<ShipCrewManager>.Instance.GetCrewMemberObject(crewMember);
				if (newCrewMemberObject)
				{
					m_spawnedObject = newCrewMemberObject;
					crewMember.HasSpawned = true;
					m_spawnedMember = crewMember;
					m_spawnedObject.transform.position = position;
					m_spawnedObject.transform.rotation = rotation;
					
					m_spawnedObject.SetActive(true);
					
					// Use case: Puzzle thrashing causes character move-in / move-out.  Need to update bones with new geometry.
					AnimationController animationController = m_spawnedObject.GetComponent<AnimationController>();
					if (animationController)
					{
						animationController.BindComponents();
					}
					
					// Setup the AIController with the schedule.
					AIController aiController = m_spawnedObject.GetComponent<AIController>();
					if (aiController)
					{
						aiController.ScheduleReference = ScheduleReference;
						aiController.ScheduleInteractionObjects = ScheduleInteractionObjects;
						aiController.SetScriptedBehavior(ScriptedBehaviorType.None);
						aiController.AISchedule.AdvanceOwnerPosition(true);
					}

					// Update team to be OverrideTeam (if there is one).
					Faction faction = m_spawnedObject.GetComponent<Faction>();
					if (faction && !DataReference.IsNullOrEmpty(OverrideTeam))
					{
						faction.CurrentTeam = OverrideTeam.Data;
					}
				}
			}
		}
	}
}
