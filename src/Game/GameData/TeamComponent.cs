/*
 * Describes a team read from JSON: its faction, default relationship, team type, lists of hostile,
 * neutral and friendly teams, and two reputation-change entries for injury and murder. Parse
 * stores these as GUIDs and enum values. UpdateReferences later resolves every GUID through the
 * provider into game data objects and must follow Parse. Single references fall back to their
 * type's Empty object. Each team list keeps one entry per parsed ID, using TeamGameData.Empty
 * where an ID is empty or unresolved. The shared Empty component has non-null resolved references
 * and lists.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
	/// <summary>
	/// Component containing references to a team and its details
	/// </summary>
	public class TeamComponent : Onyx.GameDataComponent
	{
		private static TeamComponent s_empty = null;

		public TeamComponent() { }

		/// <summary>
		/// Created once on first use with InitEmptyComponent applied, and then shared by every
		/// caller.
		/// </summary>
		public static TeamComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new TeamComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Filled by UpdateReferences from FactionID, and null on a parsed instance until that
		/// runs.
		/// </summary>
		private FactionGameData m_faction = null;
		public FactionGameData Faction
		{
			get { return m_faction; }
			private set { m_faction = value; }
		}

		System.Guid m_factionID;
		public System.Guid FactionID
		{
			get { return m_factionID; }
			private set { m_factionID = value; }
		}

		/// <summary>
		/// Read by name in Parse; when the key is absent it keeps the default value of
		/// Relationship.
		/// </summary>
		private Relationship m_defaultRelationship;
		public Relationship DefaultRelationship
		{
			get { return m_defaultRelationship; }
			private set { m_defaultRelationship = value; }
		}

		private TeamType m_teamType;
		public TeamType TeamType
		{
			get { return m_teamType; }
			private set { m_teamType = value; }
		}

		/// <summary>
		/// After UpdateReferences this resolved list is aligned index for index with
		/// HostileTeamsIDs; the neutral and friendly pairs below follow the same pattern.
		/// </summary>
		private List<TeamGameData> m_hostileTeams = null;
		public List<TeamGameData> HostileTeams
		{
			get { return m_hostileTeams; }
			private set { m_hostileTeams = value; }
		}
		private List<System.Guid> m_hostileTeamsIDs;
		public List<System.Guid> HostileTeamsIDs
		{
			get { return m_hostileTeamsIDs; }
			private set { m_hostileTeamsIDs = value; }
		}

		private List<TeamGameData> m_neutralTeams = null;
		public List<TeamGameData> NeutralTeams
		{
			get { return m_neutralTeams; }
			private set { m_neutralTeams = value; }
		}
		private List<System.Guid> m_neutralTeamsIDs;
		public List<System.Guid> NeutralTeamsIDs
		{
			get { return m_neutralTeamsIDs; }
			private set { m_neutralTeamsIDs = value; }
		}

		private List<TeamGameData> m_friendlyTeams = null;
		public List<TeamGameData> FriendlyTeams
		{
			get { return m_friendlyTeams; }
			private set { m_friendlyTeams = value; }
		}
		private List<System.Guid> m_friendlyTeamsIDs;
		public List<System.Guid> FriendlyTeamsIDs
		{
			get { return m_friendlyTeamsIDs; }
			private set { m_friendlyTeamsIDs = value; }
		}

		private ChangeStrengthGameData m_injuredReputationChange = null;
		public ChangeStrengthGameData InjuredReputationChange
		{
			get { return m_injuredReputationChange; }
			private set { m_injuredReputationChange = value; }
		}
		System.Guid m_injuredReputationChangeID;
		public System.Guid InjuredReputationChangeID
		{
			get { return m_injuredReputationChangeID; }
			private set { m_injuredReputationChangeID = value; }
		}

		private ChangeStrengthGameData m_murderedReputationChange = null;
		public ChangeStrengthGameData MurderedReputationChange
		{
			get { return m_murderedReputationChange; }
			private set { m_murderedReputationChange = value; }
		}
		System.Guid m_murderedReputationChangeID;
		public System.Guid MurderedReputationChangeID
		{
			get { return m_murderedReputationChangeID; }
			private set { m_murderedReputationChangeID = value; }
		}

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			// The as cast gives null both when nothing is found and when the object is of another
			// type, and both cases fall back to FactionGameData.Empty.
			Faction = gameDataManager.GetGameDataObject(FactionID) as FactionGameData;
			if (Faction == null)
			{
				Faction = FactionGameData.Empty;
			}

			// An ID never set in JSON stays Guid.Empty and is still passed to the provider; a null
			// or mistyped result becomes ChangeStrengthGameData.Empty.
			InjuredReputationChange = gameDataManager.GetGameDataObject(InjuredReputationChangeID) as ChangeStrengthGameData;
			if (InjuredReputationChange == null)
			{
				InjuredReputationChange = ChangeStrengthGameData.Empty;
			}

			MurderedReputationChange = gameDataManager.GetGameDataObject(MurderedReputationChangeID) as ChangeStrengthGameData;
			if (MurderedReputationChange == null)
			{
				MurderedReputationChange = ChangeStrengthGameData.Empty;
			}

			// Each list is rebuilt from scratch so repeated calls do not pile up entries; a
			// missing ID list yields an empty list.
			HostileTeams = new List<TeamGameData>();
			if (HostileTeamsIDs != null)
			{
				for (int i = 0; i < HostileTeamsIDs.Count; i++)
				{
					// Empty GUIDs and unresolved ones both add TeamGameData.Empty, which keeps the
					// counts equal: three IDs always give three teams.
					if (HostileTeamsIDs[i] != System.Guid.Empty)
					{
						TeamGameData teamGameData = gameDataManager.GetGameDataObject(HostileTeamsIDs[i]) as TeamGameData;
						if (teamGameData != null)
						{
							HostileTeams.Add(teamGameData);
						}
						else
						{
							HostileTeams.Add(TeamGameData.Empty);
						}
					}
					else
					{
						HostileTeams.Add(TeamGameData.Empty);
					}
				}
			}

			NeutralTeams = new List<TeamGameData>();
			if (NeutralTeamsIDs != null)
			{
				for (int i = 0; i < NeutralTeamsIDs.Count; i++)
				{
					if (NeutralTeamsIDs[i] != System.Guid.Empty)
					{
						TeamGameData teamGameData = gameDataManager.GetGameDataObject(NeutralTeamsIDs[i]) as TeamGameData;
						if (teamGameData != null)
						{
							NeutralTeams.Add(teamGameData);
						}
						else
						{
							NeutralTeams.Add(TeamGameData.Empty);
						}
					}
					else
					{
						NeutralTeams.Add(TeamGameData.Empty);
					}
				}
			}

			FriendlyTeams = new List<TeamGameData>();
			if (FriendlyTeamsIDs != null)
			{
				for (int i = 0; i < FriendlyTeamsIDs.Count; i++)
				{
					if (FriendlyTeamsIDs[i] != System.Guid.Empty)
					{
						TeamGameData teamGameData = gameDataManager.GetGameDataObject(FriendlyTeamsIDs[i]) as TeamGameData;
						if (teamGameData != null)
						{
							FriendlyTeams.Add(teamGameData);
						}
						else
						{
							FriendlyTeams.Add(TeamGameData.Empty);
						}
					}
					else
					{
						FriendlyTeams.Add(TeamGameData.Empty);
					}
				}
			}
		}

		/// <summary>
		/// The ID lists are left null; only the resolved lists and references get non-null
		/// defaults.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			Faction = FactionGameData.Empty;
			InjuredReputationChange = ChangeStrengthGameData.Empty;
			MurderedReputationChange = ChangeStrengthGameData.Empty;
			HostileTeams = new List<TeamGameData>();
			NeutralTeams = new List<TeamGameData>();
			FriendlyTeams = new List<TeamGameData>();
		}

		/// <summary>
		/// Reads property-value pairs until the end of this object; names that match no branch are
		/// passed over.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("FactionID"))
					{
						// new Guid throws a FormatException when the string is malformed.
						FactionID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propName.Equals("DefaultRelationship"))
					{
						// Enum.Parse throws an ArgumentException for a name that is not a
						// Relationship member.
						DefaultRelationship = (Relationship)System.Enum.Parse(typeof(Relationship), jsonReader.ReadAsString());
					}
					else if (propName.Equals("TeamType"))
					{
						TeamType = (TeamType)System.Enum.Parse(typeof(TeamType), jsonReader.ReadAsString());
					}
					else if (propName.Equals("HostileTeamsIDs"))
					{
						HostileTeamsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propName.Equals("NeutralTeamsIDs"))
					{
						NeutralTeamsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propName.Equals("FriendlyTeamsIDs"))
					{
						FriendlyTeamsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propName.Equals("InjuredReputationChangeID"))
					{
						InjuredReputationChangeID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propName.Equals("MurderedReputationChangeID"))
					{
						MurderedReputationChangeID = new System.Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Breaking here leaves the reader on this object's closing token for the
					// caller.
					break;
				}
			}
		}
	}
}
