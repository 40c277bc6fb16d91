/*
 * Holds team data: the team's faction, its default relationship and type, lists of hostile,
 * neutral and friendly teams, and reputation change settings for injured and murdered members. It
 * also holds a reference type that resolves to the data lazily. The data object links its team
 * component when components are assigned, falling back to a shared empty component. The reference
 * looks up its ID through ResourceManager on first read and uses the shared empty team when the
 * lookup finds nothing suitable. Both types forward the same settings from the component.
 */
namespace Game.GameData
{
	using System;
	using System.Collections.Generic;
	using Onyx;
	using UnityEngine;

	public class TeamGameData : GameDataObject 
	{
		public const string DataTypeID = "d485bf0e-34dc-47d7-8e9e-f5788c14ac1f";
		public const string BundleName = "factions";
		private static TeamGameData s_empty;
		public static TeamGameData Empty 
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new TeamGameData();

					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public TeamComponent TeamComponent { get; private set; }
		public FactionGameData Faction { get { return TeamComponent.Faction; } }
		public Guid FactionID { get { return TeamComponent.FactionID; } }
		public Relationship DefaultRelationship { get { return TeamComponent.DefaultRelationship; } }
		public TeamType TeamType { get { return TeamComponent.TeamType; } }
		/// <summary>
		/// The three relation lists hold other team data objects. Nothing here checks whether one
		/// team appears in more than one of them.
		/// </summary>
		public List<TeamGameData> HostileTeams { get { return TeamComponent.HostileTeams; } }
		public List<TeamGameData> NeutralTeams { get { return TeamComponent.NeutralTeams; } }
		public List<TeamGameData> FriendlyTeams { get { return TeamComponent.FriendlyTeams; } }
		/// <summary>
		/// Each reputation change is exposed both as resolved data and as its Guid.
		/// </summary>
		public ChangeStrengthGameData InjuredReputationChange { get { return TeamComponent.InjuredReputationChange; } }
		public Guid InjuredReputationChangeID { get { return TeamComponent.InjuredReputationChangeID; } }
		public ChangeStrengthGameData MurderedReputationChange { get { return TeamComponent.MurderedReputationChange; } }
		public Guid MurderedReputationChangeID { get { return TeamComponent.MurderedReputationChangeID; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			// A missing component is replaced by the shared empty component, so the forwarding
			// properties have a component to read.
			TeamComponent = GetComponent( typeof(TeamComponent) ) as TeamComponent;
			
			if(TeamComponent == null)
			{
				TeamComponent = GameData.TeamComponent.Empty;	
			}
		}
	}
	
	[Serializable]
	public class TeamGameDataReference : GameDataReference
	{
		/// <summary>
		/// Filled by the first AssignReference call and returned directly afterwards.
		/// </summary>
		private TeamGameData m_data;
	
		public	TeamGameDataReference() : base() {}
	
		private static Guid[] s_dataTypeIDs = new Guid[] {
			new Guid( TeamGameData.DataTypeID )
		};
	
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
	
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
	
		public TeamGameData Data
		{
			get
			{
				if(m_data != null)
				{
					return m_data;
				}	
				
				AssignReference();
				
				return m_data;
			}
		}
	
		/// <summary>
		/// Calls the base first, then resolves the ID. The "as" cast sends both unknown IDs and IDs
		/// of other data types to the Empty fallback.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();	
			
			m_data = ResourceManager.GetGameDataObject( ID ) as TeamGameData;					
				
			if(m_data == null)
			{
				m_data = TeamGameData.Empty;
				
				if(Application.isPlaying)
				{
					ID = Guid.Empty;//Fail future lookups. Don't try to find it every time one of this type is accessed.		
				}
			}			
		}
	
		/// <summary>
		/// Repeats the lazy check from Data, so any forwarding property can be read on a fresh
		/// reference.
		/// </summary>
		public TeamComponent TeamComponent
		{
			get 
			{ 
				if (m_data != null)
                {
					return m_data.TeamComponent;
                }

				AssignReference();

				return m_data.TeamComponent;
			}
		}
		public FactionGameData Faction { get { return TeamComponent.Faction; } }
		public Guid FactionID { get { return TeamComponent.FactionID; } }
		public Relationship DefaultRelationship { get { return TeamComponent.DefaultRelationship; } }
		public TeamType TeamType { get { return TeamComponent.TeamType; } }
		public List<TeamGameData> HostileTeams { get { return TeamComponent.HostileTeams; } }
		public List<TeamGameData> NeutralTeams { get { return TeamComponent.NeutralTeams; } }
		public List<TeamGameData> FriendlyTeams { get { return TeamComponent.FriendlyTeams; } }
		public ChangeStrengthGameData InjuredReputationChange { get { return TeamComponent.InjuredReputationChange; } }
		public Guid InjuredReputationChangeID { get { return TeamComponent.InjuredReputationChangeID; } }
		public ChangeStrengthGameData MurderedReputationChange { get { return TeamComponent.MurderedReputationChange; } }
		public Guid MurderedReputationChangeID { get { return TeamComponent.MurderedReputationChangeID; } }
	}
}
