/*
 * A character's faction: the team it fights for and the relationship between it and any other
 * character. Relationships come from the teams (TeamManager, whose player relationships the
 * reputation of the team's faction moves); a dominated character's relationships are turned
 * round, so it fights on the other side until the domination ends. The component also caches the
 * character's other components for the AI, and lists every active faction in ActiveFactionComponents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using OEIFormats.FlowCharts.Conversations;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Relationships are worked out from the teams on every call, with nothing cached. CurrentTeam
    /// falls back to RealTeam until an override is set by SetToPlayerTeam, ModifyToMatch, the
    /// CurrentTeam setter or Load.
    /// </summary>
    public class Faction : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Identifies this component's records in save data and is returned by GetTypeID;
        /// SaveVersion is what GetSaveVersion reports.
        /// </summary>
        public static readonly Guid TypeID = new Guid("4c1d2a9e-51b8-4d71-9e0f-2f6f5f1c7a31");
        public const int SaveVersion = 1;

        /// <summary>
        /// Shared by every instance. OnyxEnable adds the component and OnyxDisable removes it, and
        /// each change hands the whole list to RangeManager, so the list must stay in step with
        /// enabled components.
        /// </summary>
        public static List<Faction> ActiveFactionComponents = new List<Faction>();

        /// <summary>
        /// The team set in the editor; RealTeam reads it.
        /// </summary>
        [SerializeField]
        private TeamGameDataReference m_team = new TeamGameDataReference();
        /// <summary>
        /// The override team; null means CurrentTeam falls back to RealTeam. Only this field is
        /// saved, so a character still on its set team saves Guid.Empty.
        /// </summary>
        private TeamGameData m_currentTeam;

        public bool HideUIInfo;
        public bool DrawSelectionCircle = true;
        public bool ShowTooltips = true;
        public bool ShouldHighlight { get; private set; }
        public float TooltipHeight = 2f;
        public SelectionCircle SelectionCircle;

        /// <summary>Raised with the character and its new team whenever its team changes.</summary>
        /// <summary>Raised with the material the selection circle should now use.</summary>
        public event Action<Material> OnSelectionCircleMaterialChanged;

        /// <summary>
        /// Triggered only by the CurrentTeam setter, and only when the new team is a different
        /// reference.
        /// </summary>
        public OnyxEvent<GameObject, TeamGameData> OnFactionChanged = new OnyxEvent<GameObject, TeamGameData>();

        /// <summary>
        /// These are filled by CacheComponents and are null when the object lacks that component;
        /// RealTeam and CachedRadius depend on them.
        /// </summary>
        public AIController AIController { get; private set; }
        public CharacterStats CharacterStats { get; private set; }
        public Health Health { get; private set; }
        public Destructible Destructible { get; private set; }
        public Mover Mover { get; private set; }
        public PartyMember PartyMember { get; private set; }
        public AnimationController AnimationController { get; private set; }
        public SummonedCharacter SummonedCharacter { get; private set; }

        /// <summary>The team the character was given, whatever it fights for now.</summary>
        public TeamGameData RealTeam
        {
            get
            {
                TeamGameData team = m_team.Data;
                // A party member given no team of its own is on the player's team.
                if (DataObject.IsNullOrEmpty(team) && PartyMember != null && TeamManager.Instance != null) return TeamManager.Instance.PlayerTeam.Data;
                return team;
            }
        }

        public TeamGameData CurrentTeam
        {
            // For example, with no override this gives RealTeam, so a party member with an empty
            // team reads as the player's team.
            get { return m_currentTeam ?? RealTeam; }
            set
            {
                // Assigning the same team again raises nothing. Assigning null clears the
                // override, back to RealTeam, and raises the event with null rather than the team
                // now in use.
                if (m_currentTeam == value) return;
                m_currentTeam = value;
                OnFactionChanged.Trigger(gameObject, value);
            }
        }

        /// <summary>
        /// Read by GetRelationship and GetRelationshipToPlayer, and saved alongside the override
        /// team.
        /// </summary>
        public bool IsDominated { get; set; }

        public bool IsInPlayerFaction
        {
            get
            {
                TeamGameData player = TeamManager.Instance != null ? TeamManager.Instance.PlayerTeam.Data : null;
                return player != null && CurrentTeam == player;
            }
        }

        /// <summary>
        /// Falls back to 0.5 when the object has no Mover.
        /// </summary>
        public float CachedRadius { get { return Mover != null ? Mover.Radius : 0.5f; } }

        public Reputation Reputation
        {
            get
            {
                TeamGameData team = CurrentTeam;
                // This is null when there is no current team or no ReputationManager, so callers
                // must check for null.
                return team == null || ReputationManager.Instance == null ? null : ReputationManager.Instance.GetReputation(team.Faction);
            }
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            AIController = GetComponent<AIController>();
            CharacterStats = GetComponent<CharacterStats>();
            Health = GetComponent<Health>();
            Destructible = GetComponent<Destructible>();
            Mover = GetComponent<Mover>();
            PartyMember = GetComponent<PartyMember>();
            AnimationController = GetComponent<AnimationController>();
            SummonedCharacter = GetComponent<SummonedCharacter>();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // The Contains check keeps the list free of duplicates if the component is enabled
            // twice.
            if (!ActiveFactionComponents.Contains(this)) ActiveFactionComponents.Add(this);
            if (RangeManager.Instance != null) RangeManager.Instance.SetFactions(ActiveFactionComponents);
        }

        protected override void OnyxDisable()
        {
            ActiveFactionComponents.Remove(this);
            if (RangeManager.Instance != null) RangeManager.Instance.SetFactions(ActiveFactionComponents);
            base.OnyxDisable();
        }

        public Relationship GetRelationshipIgnoringOverride(Faction other)
        {
            // A missing character counts as neutral, the character itself as friendly, and a side
            // with no team (or no TeamManager) as neutral.
            if (other == null) return Relationship.Neutral;
            if (other == this) return Relationship.Friendly;
            TeamGameData mine = CurrentTeam, theirs = other.CurrentTeam;
            if (DataObject.IsNullOrEmpty(mine) || DataObject.IsNullOrEmpty(theirs) || TeamManager.Instance == null) return Relationship.Neutral;
            return TeamManager.Instance.GetRelationship(mine, theirs);
        }

        public Relationship GetRelationship(Faction other)
        {
            Relationship relationship = GetRelationshipIgnoringOverride(other);
            // Relationships flip only when exactly one side is dominated; two dominated characters
            // keep their teams' relationship. For example, teams that are Hostile with only one
            // side dominated give Friendly, while Neutral stays Neutral.
            if (other == null || other == this || IsDominated == other.IsDominated) return relationship;
            // One side is dominated: friends become foes and foes friends.
            if (relationship == Relationship.Hostile) return Relationship.Friendly;
            if (relationship == Relationship.Friendly) return Relationship.Hostile;
            return relationship;
        }

        public Relationship GetRelationship(GameObject other)
        {
            // An object without a Faction gives a null component, which
            // GetRelationshipIgnoringOverride turns into Neutral.
            return other == null ? Relationship.Neutral : GetRelationship(other.GetComponent<Faction>());
        }

        public bool IsHostile(Faction other) { return GetRelationship(other) == Relationship.Hostile; }
        public bool IsHostile(GameObject other) { return GetRelationship(other) == Relationship.Hostile; }
        public bool IsFriendly(Faction other) { return GetRelationship(other) == Relationship.Friendly; }

        public Relationship GetRelationshipToPlayer()
        {
            // A dominated member of the player's team reads as hostile to the player.
            if (IsInPlayerFaction) return IsDominated ? Relationship.Hostile : Relationship.Friendly;
            TeamManager teams = TeamManager.Instance;
            if (teams == null || DataObject.IsNullOrEmpty(CurrentTeam)) return Relationship.Neutral;
            Relationship relationship = teams.GetRelationship(CurrentTeam, teams.PlayerTeam.Data);
            // For a dominated character outside the player's team, only Hostile is turned round,
            // into Friendly; Friendly and Neutral pass through unchanged.
            if (IsDominated && relationship == Relationship.Hostile) return Relationship.Friendly;
            return relationship;
        }

        public bool IsHostileToPlayer() { return GetRelationshipToPlayer() == Relationship.Hostile; }

        public void SetRelationshipToPlayer(Relationship relationship)
        {
            // This changes the relationship of the whole team, so every character sharing
            // CurrentTeam is affected; the player's own team is left alone.
            if (TeamManager.Instance != null && CurrentTeam != null && !IsInPlayerFaction) TeamManager.Instance.SetRelationshipToPlayer(CurrentTeam, relationship);
        }

        public void SetToPlayerTeam()
        {
            // Goes through the setter so that OnFactionChanged fires.
            if (TeamManager.Instance != null) CurrentTeam = TeamManager.Instance.PlayerTeam.Data;
        }

        /// <summary>Takes the team of another character, as a summon or hazard does from its owner.</summary>
        public void ModifyToMatch(Faction other)
        {
            if (other == null) return;
            // Copying both the team and the domination flag keeps the copy on its owner's side
            // even while the owner is dominated.
            CurrentTeam = other.CurrentTeam;
            IsDominated = other.IsDominated;
        }

        public bool IsFowVisible()
        {
            // With no FogOfWar in the scene, the character counts as visible.
            return FogOfWar.Instance == null || FogOfWar.Instance.PointVisible(transform.position);
        }

        /// <summary>Called when an attack on the character was seen; a neutral team turns hostile to the player.</summary>
        public void NotifyAttackWitnessed()
        {
            // Only a neutral, non-Townie team turns hostile, and because SetRelationshipToPlayer
            // works on the team, every member of that team turns with it.
            if (GetRelationshipToPlayer() == Relationship.Neutral && !IsInPlayerFaction && CurrentTeam != null && CurrentTeam.TeamType != TeamType.Townie)
                SetRelationshipToPlayer(Relationship.Hostile);
        }

        /// <summary>Highlights the character while it speaks in a conversation.</summary>
        public void NotifyBeginSpeaking(Conversation conversation, bool speaking)
        {
            // The highlight simply follows the speaking flag for whichever conversation calls it.
            ShouldHighlight = speaking;
        }

        #region IPersistentData

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }

        public void Save(BinaryWriter writer)
        {
            // Guid.Empty stands for no override, which Load turns back into null.
            PersistentUtils.WriteGuid(writer, m_currentTeam != null ? m_currentTeam.ID : Guid.Empty);
            PersistentUtils.WriteBool(writer, IsDominated);
        }

        public void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonGuid(writer, "CurrentTeam", m_currentTeam != null ? m_currentTeam.ID : Guid.Empty);
            // Separates the two JSON fields written by SaveJson.
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "IsDominated", IsDominated);
        }

        public void Load(BinaryReader reader, int version)
        {
            // Registers the object as loaded before its fields are read.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            Guid team = PersistentUtils.ReadGuid(reader);
            IsDominated = PersistentUtils.ReadBool(reader);
            // The team is read before the flag, in the order Save writes them; Guid.Empty restores
            // a null override so CurrentTeam falls back to RealTeam.
            m_currentTeam = team == Guid.Empty ? null : ResourceManager.GetGameDataObject<TeamGameData>(team);
        }

        public void LoadJson(JsonTextReader jsonReader)
        {
            // Registers with the current SaveVersion, since no version is read from the JSON.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        #endregion
    }
}
