/*
 * Keeps one companion's relationship values toward other companions, in a dictionary keyed by
 * companion data, and toward the player. AddRelationship and AddPlayerRelationship both apply
 * points through AddRelationshipInternal, which also records a history node. When the resulting
 * threshold changes, they call TriggerThreshold, which queues a conversation with the PartyManager
 * at most once per threshold. For saving, PreSave copies the dictionary into two parallel lists
 * held in PersistentData, Save or SaveJson writes those lists and the player relationship, Load
 * reads them back, and PostLoad rebuilds the dictionary and empties the lists. PreSave must
 * therefore run before saving, and PostLoad after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using UnityEngine;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
    /// <summary>
    /// Represents a companion's attitude towards everything.
    /// This could be the player, another companion, or anything similar.
    /// </summary>
    [System.Serializable]
    public class CompanionAttitude: IPersistentData, IPersistentDataJson
    {
        public static readonly System.Guid TypeID = new System.Guid( "0606bbe1-3ad1-48a2-97e4-5abd082538b9" );
        /// <summary>
        /// Load accepts only this version; any other throws after the object has already been
        /// registered with SaveLoadManager.
        /// </summary>
        public const int SaveVersion = 1;

        //==========================
        // Persistent Data
        //==========================

        [System.NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// Holds the companion, the two save-time lists and the player relationship; the properties
        /// below read and write through it.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentCompanionAttitude = new PersistentData();

        /// <summary>
        /// Defaults to CompanionGameData.Empty, and loading also maps unknown IDs to Empty rather
        /// than null.
        /// </summary>
        public CompanionGameData Companion
        {
            get { return m_persistentCompanionAttitude.Companion; }
            set { m_persistentCompanionAttitude.Companion = value; }
        }

        //==========================
        // Member Data
        //==========================

        //List of all other attitudes this character has
        private Dictionary<CompanionGameData, CompanionRelationship> m_companionRelationships = new Dictionary<CompanionGameData, CompanionRelationship>();

        /// <summary>
        /// Companion keys copied by PreSave; entry i pairs with entry i of
        /// m_companionRelationshipList.
        /// </summary>
        private List<CompanionGameData> m_companionDataList
        {
            get { return m_persistentCompanionAttitude.m_companionDataList; }
            set { m_persistentCompanionAttitude.m_companionDataList = value; }
        }
        /// <summary>
        /// Relationships copied by PreSave in the same order as m_companionDataList; PostLoad
        /// relies on that pairing.
        /// </summary>
        private List<CompanionRelationship> m_companionRelationshipList
        {
            get { return m_persistentCompanionAttitude.m_companionRelationshipList; }
            set { m_persistentCompanionAttitude.m_companionRelationshipList = value; }
        }
        /// <summary>
        /// Holds an instance after construction or a successful load, since both create one.
        /// </summary>
        private CompanionRelationship m_playerRelationship
        {
            get { return m_persistentCompanionAttitude.m_playerRelationship; }
            set { m_persistentCompanionAttitude.m_playerRelationship = value; }
        }

        //==========================
        // Persistent Data
        //==========================

        #region Persistent Data

        /// <summary>
        /// This class should be in sync with the non-persistent data above. Any modifications here should be reflected in the save and load functions.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            /// <summary>
            /// These fields are NonSerialized; Save and SaveJson write each of them explicitly.
            /// </summary>
            [System.NonSerialized]
            public CompanionGameData Companion = CompanionGameData.Empty;

            [System.NonSerialized]
            public List<CompanionGameData> m_companionDataList = new List<CompanionGameData>();

            [System.NonSerialized]
            public List<CompanionRelationship> m_companionRelationshipList = new List<CompanionRelationship>();

            [System.NonSerialized]
            public CompanionRelationship m_playerRelationship = new CompanionRelationship();
        }
        #endregion Persistent Data

        /// <summary>
        /// Leaves Companion as CompanionGameData.Empty until it is assigned.
        /// </summary>
        public CompanionAttitude()
        {
        }

        public CompanionAttitude( CompanionGameData companion )
        {
            Companion = companion;
        }

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// DO NOT USE EXCEPT FOR GALAXY STATS
        /// </summary>
        /// <returns></returns>
        public virtual bool ShouldSave()
        {
            // Always true here, so this object is always included in saves.
            return true;
        }

        /// <summary>
        /// The binary layout, read back in the same order by LoadVersion1, is: companion ID or
        /// Guid.Empty; the count of companion IDs and the IDs; the relationship count and, for each
        /// relationship, its version, type ID and data; then the player relationship's version,
        /// type ID and data. Only the lists are written, so PreSave must have filled them first.
        /// </summary>
        public virtual void Save( BinaryWriter writer )
        {
            //This isn't a GameData so we need to save the GUID
            if ( m_persistentCompanionAttitude.Companion != null )
            {
                Onyx.PersistentUtils.WriteGuid( writer, m_persistentCompanionAttitude.Companion.ID );
            }
            else
            {
                Onyx.PersistentUtils.WriteGuid( writer, System.Guid.Empty );
            }

            Onyx.PersistentUtils.WriteInt( writer, m_persistentCompanionAttitude.m_companionDataList.Count );
            for ( int i = 0; i < m_persistentCompanionAttitude.m_companionDataList.Count; ++i )
            {
                //prepare for a temporary HACK :)
                Onyx.PersistentUtils.WriteGuid( writer, m_persistentCompanionAttitude.m_companionDataList[ i ].ID );
            }

            Onyx.PersistentUtils.WriteInt( writer, m_persistentCompanionAttitude.m_companionRelationshipList.Count );
            for ( int i = 0; i < m_persistentCompanionAttitude.m_companionRelationshipList.Count; ++i )
            {
                // Version and type ID come before the data so LoadVersion1 can create the right
                // type with Activator and pass the version to its Load.
                Onyx.PersistentUtils.WriteInt( writer, m_persistentCompanionAttitude.m_companionRelationshipList[ i ].GetSaveVersion() );
                Onyx.PersistentUtils.WriteGuid( writer, m_persistentCompanionAttitude.m_companionRelationshipList[ i ].GetTypeID() );
                m_persistentCompanionAttitude.m_companionRelationshipList[ i ].PreSave();
                m_persistentCompanionAttitude.m_companionRelationshipList[ i ].Save( writer );
            }

            Onyx.PersistentUtils.WriteInt( writer, m_persistentCompanionAttitude.m_playerRelationship.GetSaveVersion() );
            Onyx.PersistentUtils.WriteGuid( writer, m_persistentCompanionAttitude.m_playerRelationship.GetTypeID() );
            m_persistentCompanionAttitude.m_playerRelationship.PreSave();
            m_persistentCompanionAttitude.m_playerRelationship.Save( writer );
        }

        /// <summary>
        /// Writes a Companion GUID, the companion IDs as a string array and each relationship as a
        /// nested object. Then it writes the player relationship's Type GUID followed by its fields
        /// at this same level, not wrapped in an object of their own.
        /// </summary>
        public virtual void SaveJson( StringBuilder writer )
        {
            //This isn't a GameData so we need to save the GUID
            if ( m_persistentCompanionAttitude.Companion != null )
            {
                Onyx.PersistentUtils.WriteJsonGuid( writer, "Companion", m_persistentCompanionAttitude.Companion.ID );
            }
            else
            {
                Onyx.PersistentUtils.WriteJsonGuid( writer, "Companion", System.Guid.Empty );
            }

            Onyx.PersistentUtils.WriteJsonComma( writer );
            Onyx.PersistentUtils.WriteJsonArrayBegin( writer, "m_companionDataList" );

            for ( int iter = 0; iter < m_persistentCompanionAttitude.m_companionDataList.Count; ++iter )
            {
                // Commas go only between entries, never before the first.
                if ( iter != 0 )
                {
                    Onyx.PersistentUtils.WriteJsonComma( writer );
                }
                //prepare for a temporary HACK :)
                Onyx.PersistentUtils.WriteJsonArrayValue( writer, m_persistentCompanionAttitude.m_companionDataList[ iter ].ID.ToString() );
            }

            Onyx.PersistentUtils.WriteJsonArrayEnd( writer );
            Onyx.PersistentUtils.WriteJsonComma( writer );
            Onyx.PersistentUtils.WriteJsonArrayBegin( writer, "m_companionRelationshipList" );

            for ( int iter = 0; iter < m_persistentCompanionAttitude.m_companionRelationshipList.Count; ++iter )
            {
                if ( iter != 0 )
                {
                    Onyx.PersistentUtils.WriteJsonComma( writer );
                }

                Onyx.PersistentUtils.WriteJsonObjectBegin( writer );
                m_persistentCompanionAttitude.m_companionRelationshipList[ iter ].PreSave();
                m_persistentCompanionAttitude.m_companionRelationshipList[ iter ].SaveJson( writer );
                Onyx.PersistentUtils.WriteJsonObjectEnd( writer );
            }

            Onyx.PersistentUtils.WriteJsonArrayEnd( writer );
            Onyx.PersistentUtils.WriteJsonComma( writer );
            Onyx.PersistentUtils.WriteJsonGuid( writer, "Type", m_persistentCompanionAttitude.m_playerRelationship.GetTypeID() );
            m_persistentCompanionAttitude.m_playerRelationship.PreSave();
            m_persistentCompanionAttitude.m_playerRelationship.SaveJson( writer );
        }

        /// <summary>
        /// Registers with SaveLoadManager before the version is checked.
        /// </summary>
        public virtual void Load( BinaryReader reader, int version )
        {
            m_loadVersion = version;

            // Register with the save/load manager that this was loaded.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

            switch ( m_loadVersion )
            {
                case SaveVersion:
                    LoadVersion1( reader );
                    break;

                default:
                    throw new System.Exception( "Invalid version number " + version + " passed into CompanionAttitude." );
            }
        }

        /// <summary>
        /// Reads no fields and only registers the object, so relationship data written by SaveJson
        /// is not restored here.
        /// </summary>
        public virtual void LoadJson( JsonTextReader jsonReader )
        {
            // Register with the save/load manager that this was loaded.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, SaveVersion );
        }

        private void LoadVersion1( BinaryReader reader )
        {
            // IDs that no longer resolve to companion data become CompanionGameData.Empty, so the
            // loaded lists hold no nulls.
            m_persistentCompanionAttitude.Companion = ResourceManager.GetGameDataObject( Onyx.PersistentUtils.ReadGuid( reader ) ) as CompanionGameData;
            if ( m_persistentCompanionAttitude.Companion == null )
            {
                m_persistentCompanionAttitude.Companion = CompanionGameData.Empty;
            }

            // The lists are cleared first, so a load replaces anything left from PreSave instead
            // of appending to it.
            m_companionDataList.Clear();
            int companionDataCount = Onyx.PersistentUtils.ReadInt( reader );
            for ( int i = 0; i < companionDataCount; ++i )
            {
                m_persistentCompanionAttitude.m_companionDataList.Add( ResourceManager.GetGameDataObject( Onyx.PersistentUtils.ReadGuid( reader ) ) as CompanionGameData );
                if ( m_persistentCompanionAttitude.m_companionDataList[ i ] == null )
                {
                    m_persistentCompanionAttitude.m_companionDataList[ i ] = CompanionGameData.Empty;
                }
            }

            m_companionRelationshipList.Clear();
            int attitudeCount = Onyx.PersistentUtils.ReadInt( reader );
            for ( int i = 0; i < attitudeCount; ++i )
            {
                int objectVersion = Onyx.PersistentUtils.ReadInt( reader );
                System.Type attitudeType = SaveLoadManager.GetObjectTypeForIPersistentGuid( Onyx.PersistentUtils.ReadGuid( reader ) );
                // The saved type GUID decides which relationship class is created, so a saved
                // subclass is recreated as that subclass.
                CompanionRelationship iter = System.Activator.CreateInstance( attitudeType ) as CompanionRelationship;
                iter.Load( reader, objectVersion );
                m_persistentCompanionAttitude.m_companionRelationshipList.Add( iter );
            }

            // The player relationship comes last, matching the order in Save.
            int version = Onyx.PersistentUtils.ReadInt( reader );
            System.Guid guid = Onyx.PersistentUtils.ReadGuid( reader );
            System.Type objType = SaveLoadManager.GetObjectTypeForIPersistentGuid( guid );
            m_persistentCompanionAttitude.m_playerRelationship = System.Activator.CreateInstance( objType ) as CompanionRelationship;
            m_persistentCompanionAttitude.m_playerRelationship.Load( reader, version );
        }

        /// <summary>
        /// Add another relationship point for this Companion!
        /// </summary>
        /// <param name="companion"></param>
        /// <param name="value"></param>
        public void AddRelationship( CompanionGameData companion, int value, Axis axis, TopicGameData topic = null )
        {
            CompanionRelationship result;

            // The first points for a companion create its entry; until then the query methods
            // below return their defaults.
            if ( !m_companionRelationships.TryGetValue( companion, out result ) )
            {
                result = new CompanionRelationship();
                m_companionRelationships.Add( companion, result );
            }

            //If we just hit a new threshold, mark it down!
            RelationshipThreshold previousThreshold = result.CurrentThreshold;

            AddRelationshipInternal( result, value, axis, topic );

            // A threshold change is detected by comparing the value before and after;
            // CurrentThreshold itself comes from CompanionRelationship.
            if ( previousThreshold != result.CurrentThreshold )
            {
                //inform all of our listening companions as appropriate
                for ( int i = 0; i < Companion.CompanionRelationships.Length; ++i )
                {
                    // Only entries in this companion's own data that name the target companion are
                    // used; if none match, the change is kept but nothing is triggered.
                    CompanionThresholdInfo info = Companion.CompanionRelationships[ i ];
                    //we've found the info that we want!
                    if ( info.Companion == companion )
                    {
                        TriggerThreshold( result, info );
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current reputation value for the specified Companion.
        /// </summary>
        /// <param name="companion"></param>
        /// <returns></returns>
        public int GetRelationshipValue( CompanionGameData companion )
        {
            CompanionRelationship result;

            if ( m_companionRelationships.TryGetValue( companion, out result ) )
            {
                return result.Value;
            }
            // Zero when no points have ever been added for that companion.
            return 0;
        }

        /// <summary>
        /// Returns the current reputation threshold for the specified Companion.
        /// </summary>
        /// <param name="companion"></param>
        /// <returns></returns>
        public RelationshipThreshold GetRelationship( CompanionGameData companion )
        {
            int value = GetRelationshipValue( companion );
            // Maps the raw value through CompanionManager, so a companion with no entry gets
            // whatever threshold the value 0 maps to.
            return CompanionManager.GetRelationshipFromValue( value );
        }

        /// <summary>
        /// Returns whether the current relationship has been resolved to the specified Companion.
        /// </summary>
        /// <param name="companion"></param>
        /// <returns></returns>
        public bool IsRelationshipResolved( CompanionGameData companion )
        {
            CompanionRelationship result;

            if ( m_companionRelationships.TryGetValue( companion, out result ) )
            {
                return result.Resolved;
            }
            // An absent entry counts as unresolved.
            return false;
        }

        /// <summary>
        /// Resolve the current relationship to the specified Companion.
        /// Resolution will prevent anything from changing the current reputation!
        /// </summary>
        /// <param name="companion"></param>
        public void ResolveRelationship( CompanionGameData companion )
        {
            CompanionRelationship result;

            // No entry exists if no points were ever added, and then nothing is marked resolved.
            if ( m_companionRelationships.TryGetValue( companion, out result ) )
            {
                result.Resolved = true;
            }
        }


        /// <summary>
        /// Add another relationship point for the player!
        /// </summary>
        /// <param name="value"></param>
        public void AddPlayerRelationship( int value, Axis axis, TopicGameData topic = null )
        {
            //If we just hit a new threshold, mark it down!
            RelationshipThreshold previousThreshold = m_playerRelationship.CurrentThreshold;

            AddRelationshipInternal( m_playerRelationship, value, axis, topic );

            // Unlike a companion relationship, a change in the player threshold also updates
            // achievement stats before triggering.
            if ( previousThreshold != m_playerRelationship.CurrentThreshold )
            {
                HandleAchievementTracking( m_playerRelationship.CurrentThreshold );

                TriggerThreshold( m_playerRelationship );
            }
        }

        /// <summary>
        /// Updates the tracked maximum reputation stats, and does nothing when no
        /// AchievementTracker instance exists.
        /// </summary>
        private static void HandleAchievementTracking( RelationshipThreshold newThreshold )
        {
            if ( SingletonBehavior<AchievementTracker>.Instance )
            {
                int positiveStat = SingletonBehavior<AchievementTracker>.Instance.GetAchievementStatValue( TrackedAchievementStat.MaxPositiveCompanionReputationGained );
                int negativeStat = SingletonBehavior<AchievementTracker>.Instance.GetAchievementStatValue( TrackedAchievementStat.MaxNegativeCompanionReputationGained );

                if ( newThreshold == RelationshipThreshold.Negative || newThreshold == RelationshipThreshold.VeryNegative )
                {
                    //convert from the enum to an actual, useful value
                    int reputationValue = (int)newThreshold - (int)RelationshipThreshold.VeryNegative + 1;

                    // The conversion counts VeryNegative as 1, and Negative as one more than its
                    // enum distance from VeryNegative. This branch only ever raises the stat,
                    // never lowers it.
                    if ( reputationValue > negativeStat )
                    {
                        SingletonBehavior<AchievementTracker>.Instance.ForceSetTrackedStat( TrackedAchievementStat.MaxNegativeCompanionReputationGained, reputationValue );
                    }
                }
                else
                {
                    //no conversion necessary
                    int reputationValue = ( int )newThreshold;

                    if ( reputationValue > positiveStat )
                    {
                        SingletonBehavior<AchievementTracker>.Instance.ForceSetTrackedStat( TrackedAchievementStat.MaxPositiveCompanionReputationGained, reputationValue );
                    }

                    // we have hit an entirely new reputation, so clear the positive stat - achievements only care about highest reputation!
                    SingletonBehavior<AchievementTracker>.Instance.ForceSetTrackedStat( TrackedAchievementStat.MaxPositiveCompanionReputationGained, ( int )RelationshipThreshold.Neutral );
                }
            }
        }

        /// <summary>
        /// Returns the current reputation value for the player.
        /// </summary>
        /// <returns></returns>
        public int GetPlayerRelationshipValue()
        {
            return m_playerRelationship.Value;
        }

        /// <summary>
        /// Returns the current reputation threshold for the player.
        /// </summary>
        /// <returns></returns>
        public RelationshipThreshold GetPlayerRelationship()
        {
            int value = GetPlayerRelationshipValue();
            return CompanionManager.GetRelationshipFromValue( value );
        }

        /// <summary>
        /// Returns whether the current relationship has been resolved with the player.
        /// </summary>
        /// <returns></returns>
        public bool IsPlayerRelationshipResolved()
        {
            return m_playerRelationship.Resolved;
        }

        /// <summary>
        /// Resolve the current relationship with the player.
        /// Resolution will prevent anything from changing the current reputation!
        /// </summary>
        public void ResolvePlayerRelationship()
        {
            // Blocks later changes, because AddRelationshipInternal returns early for resolved
            // relationships.
            m_playerRelationship.Resolved = true;
        }

        /// <summary>
        /// Get the full reputation history for the specified Companion.
        /// </summary>
        /// <param name="companion"></param>
        /// <returns></returns>
        public List<RelationshipHistoryNode> GetRelationshipHistory( CompanionGameData companion )
        {
            CompanionRelationship result;

            if ( m_companionRelationships.TryGetValue( companion, out result ) )
            {
                // Returns the stored list itself, so callers that modify it change the kept
                // history.
                return result.RelationshipHistory;
            }
            // Null, not an empty list, when there is no entry.
            return null;
        }

        /// <summary>
        /// Get the full reputation history of the player.
        /// </summary>
        /// <returns></returns>
        public List<RelationshipHistoryNode> GetPlayerRelationshipHistory()
        {
            return m_playerRelationship.RelationshipHistory;
        }

        private void AddRelationshipInternal( CompanionRelationship relationship, int value, Axis axis, TopicGameData topic = null )
        {
            // A resolved relationship takes no points and gains no history entry.
            if ( relationship.Resolved )
            {
                return;
            }

            //change the reputation as appropriate
            if ( axis == Axis.Positive )
            {
                // The value is added on the Positive axis and subtracted on any other. Example:
                // Value 5 with 3 on a non-positive axis gives 2, while the history node keeps the
                // unsigned 3 together with the axis.
                relationship.Value += value;
            }
            else
            {
                relationship.Value -= value;
            }

            //track the change in history
            RelationshipHistoryNode change = new RelationshipHistoryNode();
            change.Axis = axis;
            change.Value = value;
            change.Topic = topic;
            // Records the map on which the change happened.
            change.Map = GameState.Instance.CurrentMap;

            //used for debugging
            Conversation conversation = ScriptManager.OwnerFlowChart as Conversation;
            // Text and speaker names are captured only while a conversation is the owning flow
            // chart and a player is set; otherwise those node fields keep their defaults.
            if ( conversation != null && ScriptManager.OwnerFlowChartPlayer != null )
            {
                change.Text = conversation.GetActiveNodeText( ScriptManager.OwnerFlowChartPlayer, Conversation.TextTagStyle.None );

                GameObject speaker = Conversation.GetSpeaker( ScriptManager.OwnerFlowChartPlayer, false );
                change.SpeakerName = speaker != null ? CharacterStatsUtility.Name( speaker ) : string.Empty;

                if ( conversation.PreviousDialogueNode != null )
                {
                    change.PreviousText = conversation.GetNodeText( ScriptManager.OwnerFlowChartPlayer, conversation.PreviousDialogueNode, Conversation.TextTagStyle.None );

                    GameObject previousSpeaker = Conversation.GetSpeaker( ScriptManager.OwnerFlowChartPlayer, conversation.PreviousDialogueNode.NodeID, false );
                    change.PreviousSpeakerName = previousSpeaker != null ? CharacterStatsUtility.Name( previousSpeaker ) : string.Empty;
                }
            }

            relationship.RelationshipHistory.Add( change );

            // A limit of 0 or less means the history is unlimited. Otherwise at most the single
            // oldest node is dropped per call, and since each call adds one, the list stays at the
            // limit. Example: limit 50, count 51 after the add, index 0 removed, back to 50.
            if ( SingletonBehavior<PartyManager>.Instance.MaxRelationshipHistoryNodes > 0 &&
                relationship.RelationshipHistory.Count > SingletonBehavior<PartyManager>.Instance.MaxRelationshipHistoryNodes )
            {
                relationship.RelationshipHistory.RemoveAt( 0 );
            }
        }

        /// <summary>
        /// Trigger a reputation threshold.
        /// A given threshold can only be triggered once per relationship!
        /// </summary>
        /// <param name="relationship"></param>
        /// <param name="companionInfo"></param>
        private void TriggerThreshold( CompanionRelationship relationship, CompanionThresholdInfo companionInfo = null )
        {
            //prevent constantly showing a reputation threshold over and over again
            if ( !relationship.HasThresholdBeenTriggered( relationship.CurrentThreshold ) )
            {
                // The threshold is marked as triggered before any conversation is queued, so it
                // counts as used even when its conversation is empty.
                relationship.TriggerThreshold( relationship.CurrentThreshold );
             
                RelationshipThreshold threshold = relationship.CurrentThreshold;
                if ( companionInfo != null )
                {
                    // The threshold arrays are indexed by the enum's integer value, so their order
                    // must follow RelationshipThreshold.
                    ThresholdInfo info = companionInfo.RelationshipThresholds[ (int)threshold ];
                    if ( !info.Conversation.IsEmpty() )
                    {
                        // Conversations are queued on PartyManager under this companion's special
                        // GUID, not played here.
                        System.Guid specialGuid = CompanionInstanceID.GetSpecialGuid( Companion );
                        SingletonBehavior<PartyManager>.Instance.AddPendingCompanionConversation( specialGuid, companionInfo.Companion, relationship.CurrentThreshold );
                    }
                }
                else
                {
                    // Without companion info, the player thresholds from this companion's own data
                    // are used.
                    ThresholdInfo info = Companion.PlayerRelationship[ (int)threshold ];
                    if ( !info.Conversation.IsEmpty() )
                    {
                        System.Guid specialGuid = CompanionInstanceID.GetSpecialGuid( Companion );
                        SingletonBehavior<PartyManager>.Instance.AddPendingPlayerCompanionConversation( specialGuid, relationship.CurrentThreshold );
                    }
                }
            }
        }


        /// <summary>
        /// This perpares data for save.
        /// This is necessary because we need to convert from a dictionary, which is not supported by our save system.
        /// </summary>
        public void PreSave()
        {
            // Appends without clearing; the lists are emptied by PostLoad and by LoadVersion1.
            foreach ( KeyValuePair<CompanionGameData, CompanionRelationship> iter in m_companionRelationships )
            {
                m_companionDataList.Add( iter.Key );
                m_companionRelationshipList.Add( iter.Value );
            }
        }

        /// <summary>
        /// this fixes up data after load.
        /// Again, this is necessary because we need to convert from a dictionary.
        /// </summary>
        public void PostLoad()
        {
            // Entry i of the companion list pairs with entry i of the relationship list. An
            // existing key is overwritten, so a companion listed twice keeps its last
            // relationship.
            for ( int i = 0; i < m_companionDataList.Count; ++i )
            {
                CompanionGameData companion = m_companionDataList[ i ];

                if ( m_companionRelationships.ContainsKey( companion ) )
                {
                    m_companionRelationships[ companion ] = m_companionRelationshipList[ i ];
                }
                else
                {
                    m_companionRelationships.Add( companion, m_companionRelationshipList[ i ] );
                }
            }

            // Emptied so that a later PreSave starts from empty lists.
            m_companionDataList.Clear();
            m_companionRelationshipList.Clear();
        }

        public string DebugLog()
        {
            string retVal = string.Empty;
            // The result is empty only when the player value is 0 and there are no companion
            // entries.
            if ( m_playerRelationship.Value == 0 && m_companionRelationships.Count == 0 )
            {
                return retVal;
            }

            retVal += Companion.DebugName + ":\n";

            if ( m_playerRelationship.Value != 0 )
            {
                retVal += "\tx Player: " + m_playerRelationship.Value + "\n";
            }

            foreach ( KeyValuePair<CompanionGameData, CompanionRelationship> iter in m_companionRelationships )
            {
                // Every companion entry is listed, including those whose value is 0.
                retVal += "\tx " + iter.Key.DebugName + ": " + iter.Value.Value + "\n";
            }

            return retVal;
        }
    }
}
