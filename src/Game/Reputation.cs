using Game.GameData;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using OEIFormats.GlobalScripts;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game {
    /// <summary>
    /// Represents the players reputation with a given faction.
    /// <see cref="ReputationManager.m_playerReputations">ReputationManager.PlayerReputations</see>
    /// </summary>
    [Serializable]
    [ScriptEventType( ScriptEvent.ScriptEvents.OnReputationThresholdChange )]
    public class Reputation: IPersistentData, IPersistentDataJson {
        public const Int32 SaveVersion = 1;
        public static readonly Guid TypeID = new Guid( "30c08bfb-6995-47af-968a-5acd95950593" );
        [NonSerialized]
        private Int32 m_loadVersion;
        public FactionGameData Faction;

        [Serializable]
        private class PersistentData {
            [NonSerialized]
            public Int32 Positive;
            [NonSerialized]
            public Int32 Negative;
        }

        [HideInInspector]
        private PersistentData m_persistentReputation = new PersistentData();

        public Reputation() {
        }

        /// <summary>
        /// Construct a new Reputation object based on a faction
        /// </summary>
        public Reputation( FactionGameData faction ) {
            Faction = faction;
            Positive = Faction.Positive;
            Negative = Faction.Negative;
        }

        /// <summary>
        /// Gets the unique id that denotes this is a Reputation.
        /// </summary>
        /// <returns>Reputation.TypeID</returns>
        public Guid GetTypeID() {
            return TypeID;
        }

        /// <summary>
        /// Gets the version of the data.
        /// </summary>
        /// <returns><see cref="Reputation.SaveVersion">Reputation.SaveVersion</see></returns>
        public Int32 GetSaveVersion() {
            return SaveVersion;
        }

        public Int32 Positive {
            get {
                return m_persistentReputation.Positive;
            }
            set {
                m_persistentReputation.Positive = value;
            }
        }

        public Int32 Negative {
            get {
                return m_persistentReputation.Negative;
            }
            set {
                m_persistentReputation.Negative = value;
            }
        }

        /// <summary>
        /// This method allows the pdata to store temporary data in the persistent data so that it can be saved.
        /// </summary>
        public void PreSave() {

        }

        /// <summary>
        /// This method is called on object registered with load manager after the whole load is finished and it is a good time to get Ids and create links.
        /// </summary>
        public void PostLoad() {

        }

        /// <summary>
        /// This method determines if the current object should be saved (may have to consint data, etc.)
        /// </summary>
        /// <returns> true if everything needed for the object have been saved </returns>
        public Boolean ShouldSave() {
            return true;
        }

        /// <summary>
        /// Called to save the persistent data.
        /// </summary>
        /// <remarks>
        /// All ID's needed are already saved in the RegisterIPersistentDataObjectLoaded method.
        /// Make sure that the read and write methods stay consistant.
        /// </remarks>
        /// <param name="writer"></param>
        public void Save( BinaryWriter writer ) {
            PersistentUtils.WriteInt( writer, m_persistentReputation.Positive );
            PersistentUtils.WriteInt( writer, m_persistentReputation.Negative );
        }

        /// <summary>
        /// Called to save the persistent data using the json format.
        /// </summary>
        /// <remarks>
        /// All ID's needed are already saved in the RegisterIPersistentDataObjectLoaded method.
        /// Make sure that the read and write methods stay consistant.
        /// </remarks>
        /// <param name="writer"></param>
        public void SaveJson( StringBuilder writer ) {
            PersistentUtils.WriteJsonInt( writer, "Positive", m_persistentReputation.Positive );
            PersistentUtils.WriteJsonComma( writer );
            PersistentUtils.WriteJsonInt( writer, "Negative", m_persistentReputation.Negative );
        }

        /// <summary>
        /// Called to load the persistent data.
        /// </summary>
        /// <remarks>
        /// This methos will load the data and call the register method to let it know what ids are needed for this object.
        /// When the post load method is called the register method can fetch these ids and place them in the loaded object.
        /// </remarks>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        public void Load( BinaryReader reader, Int32 version ) {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

            switch ( m_loadVersion ) {
                default:
                    throw new System.Exception( "Invalid version number " + version + " passed into Reputation." );
                case 1:
                    LoadVersion1( reader );
                    break;
            }
        }

        public void LoadJson(JsonTextReader jsonReader) {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Load version one version of the save data.
        /// </summary>
        /// <param name="reader"></param>
        private void LoadVersion1( BinaryReader reader ) {
            m_persistentReputation.Positive = PersistentUtils.ReadInt( reader );
            m_persistentReputation.Negative = PersistentUtils.ReadInt( reader );
        }

        /// <summary>
        /// Tests for equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals( object obj ) {
            var rep = obj as Reputation;
            if( rep != null ) {
                return rep.Faction == Faction;
            } else if ( obj is FactionGameData ) {
                return Faction == ( FactionGameData )obj;
            } else if( obj is String ) {
                return Faction.ToString().EqualOrdinal( ( String )obj, true );
            } else {
                return base.Equals( obj );
            }
        }

        /// <summary>
        /// Derived from game data's display name
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            return Faction.DisplayName;
        }

        /// <summary>
        /// Add to the player's opinion of the faction. Could be negative.
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="strength"></param>
        public void AddReputation( Axis axis, ChangeStrengthGameData strength ) {
            if( strength.ReputationValue == 0 ) {
                return;
            }
            ReputationRankGameData oldRank = GetRank();

            switch ( axis ) {

                case Axis.Negative:
                    string negativeText = GuiStringTable.Format(1731, GuiStringTable.GetChangeStrengthString(strength));

                    if ( strength.ReputationValue >= 0) {
                        Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(1765, Gender.Neuter), Faction.GetDisplayName()) + negativeText, UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage));
                    } else {
                        Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(3659, Gender.Neuter), Faction.GetDisplayName()) + negativeText, UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage));
                    }
                        
                    Negative += strength.ReputationValue;
                    break;
                case Axis.Positive:
                    string positiveText = GuiStringTable.Format(1731, GuiStringTable.GetChangeStrengthString(strength));

                    if ( strength.ReputationValue >= 0) { 
                        Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(1766, Gender.Neuter), Faction.GetDisplayName()) + positiveText, UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage));
                    } else {
                        Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(3660, Gender.Neuter), Faction.GetDisplayName()) + positiveText, UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage));
                    }

                    Positive += strength.ReputationValue;
                    break;
            }

            TutorialManager.STriggerTutorialsOfType( TutorialEventType.ReputationGain );

            ReputationRankGameData newRank = GetRank();
            if( Faction.ReputationCanChangeRelationship ) {
                if( oldRank.ForceRelationChange || newRank.ForceRelationChange ) {
                    Relationship relationship = Relationship.Neutral;
                    switch( newRank.RankType ) {
                        case RankType.Good:
                            relationship = Relationship.Friendly;
                            break;

                        case RankType.Bad:
                            relationship = Relationship.Hostile;
                            break;
                    }
                    SingletonBehavior<TeamManager>.Instance.SetFactionRelationshipToPlayer( Faction, relationship );

                    //Execute this faction's scripts for reputation changes.
                    ScriptEvent scriptEvent = ReputationManager.Instance.GetComponent<ScriptEvent>();
                    if( scriptEvent ) {
                        scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnReputationThresholdChange );
                    }
                }
            }

            //we haven't reached a new threshold, do not execute scripts.
            if( !newRank.CallFactionScripts ) {
                return;
            }

            //call our faction's scripts.
            GlobalScriptReference scriptRef = Faction.ReputationScripts[( Int32 )newRank.RankType].Script;
            GlobalScriptData script = scriptRef.Data;
            if( script != null ) {
                List<ScriptCall> calls = script.ScriptCalls;
                for( Int32 i = 0; i < calls.Count; ++i ) {
                    ScriptManager.ExecuteScript( calls[i], ExceptionMode.Catch );
                }
            }
        }

        /// <summary>
        /// Get rep value as a percentage of scale value.  0 represents the minimum possible rep, 1 represents the maximum possible. 
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public float GetReputationPct( Axis axis ) {
            switch ( axis ) {
                case Axis.Positive:
                    return Positive / ( float )Faction.Scale;
                case Axis.Negative:
                    return Negative / ( float )Faction.Scale;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gets the players current good reputation number.
        /// This number represents what threshold the player has good rep for.
        /// Ex. Say the good threshold are 100, 200, 300
        /// If the player reached 200 good reputation then this method would return 200.
        /// If the player had not reached a threshold yet then this method would return 0.
        /// </summary>
        public Int32 GoodRank {
            get {
                var goodRepPct = GetReputationPct( Axis.Positive );
                if ( goodRepPct < float.Epsilon ) {
                    return 0;
                }

                var rank = GetRank();
                if ( rank.RankType == RankType.Good ) {
                    return rank.Rank;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the players current bad reputation number.
        /// This number represents what threshold the player has bad rep for.
        /// Ex. Say the bad threshold are 100, 200, 300
        /// If the player reached 200 bad reputation then this method would return 200.
        /// If the player had not reached a threshold yet then this method would return 0.
        /// </summary>
        public Int32 BadRank {
            get {
                var badRepPct = GetReputationPct( Axis.Negative );
                if ( badRepPct < float.Epsilon ) {
                    return 0;
                }

                var rank = GetRank();
                if ( rank.RankType == RankType.Bad ) {
                    return rank.Rank;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the current reputation rank info (includes info like the title, ranktype, mood, etc.
        /// </summary>
        /// <returns></returns>
        public ReputationRankGameData GetRank() {
            var goodRepPct = GetReputationPct( Axis.Positive );
            var badRepPct = GetReputationPct( Axis.Negative );
            return ReputationManager.Instance.GetRankInfo( goodRepPct, badRepPct );
        }

        /// <summary>
        /// Gets the current scale multiplier for a given faction and the prescribed minimum and maximum range of influence. 
        /// Equals difference between good and bad rep values, scaled from 0 to 1.  Will be used to determine gear and combat modifiers.
        /// </summary>
        public float ScaleMultiplier {
            get {
                //Have to lower this because of precision issues that are caused by floating point type, having it work is good for now
                return (Faction.Scale / 100f);
            }
        }

        public String Title {
            get {
                var rank = GetRank();
                if ( DataObject.IsNullOrEmpty( rank ) ) {
                    return GuiStringTable.GetText( 2455 );
                }

                return rank.GetTitle();
            }
        }

        public Reputation Clone() {
            Reputation clone = ( Reputation )MemberwiseClone();
            clone.m_persistentReputation = new PersistentData();
            clone.m_persistentReputation.Positive = m_persistentReputation.Positive;
            clone.m_persistentReputation.Negative = m_persistentReputation.Negative;
            return clone;
        }
    }
}
