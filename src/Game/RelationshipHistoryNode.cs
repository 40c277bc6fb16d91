using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game {
    /// <summary>
    /// The history information about a node in a relationship tree.  A history node keeps track of which path has been taken by a player.
    /// <see cref="BaseUIRelationshipWindow.History">BaseUIRelationshipWindow history list</see>.
    /// </summary>
    [Serializable]
    public class RelationshipHistoryNode : IPersistentData, IPersistentDataJson {
        public const Int32 SaveVersion = 3;
        public static readonly Guid TypeID = new Guid( "730d923b-fe80-450d-be3d-84e983e82901" );
        [NonSerialized]
        private Int32 m_loadVersion;

        [Serializable]
        private class PersistentData {
            [NonSerialized]
            public MapGameData Map = MapGameData.Empty;
            [NonSerialized]
            public Axis Axis;
            [NonSerialized]
            public TopicGameData Topic = TopicGameData.Empty;
            [NonSerialized]
            public Int32 Value;
            [NonSerialized]
            public String Text = String.Empty;
            [NonSerialized]
            public String PreviousText = String.Empty;
            [NonSerialized]
            public String SpeakerName = String.Empty;
            [NonSerialized]
            public String PreviousSpeakerName = String.Empty;
        }

        [HideInInspector]
        private PersistentData m_persistentRelationshipHistoryNode = new PersistentData();

        /// <summary>
        /// Gets the unique id that denotes this is a RelationshipHistoryNode.
        /// </summary>
        /// <returns>RelationshipHistoryNode.TypeID</returns>
        public Guid GetTypeID() {
            return TypeID;
        }

        /// <summary>
        /// Gets the version of the data.
        /// </summary>
        /// <returns><see cref="RelationshipHistoryNode.SaveVersion">RelationshipHistoryNode.SaveVersion</see></returns>
        public Int32 GetSaveVersion() {
            return SaveVersion;
        }

        public MapGameData Map {
            get {
                return m_persistentRelationshipHistoryNode.Map;
            }
            set {
                m_persistentRelationshipHistoryNode.Map = value;
            }
        }

        public Axis Axis {
            get {
                return m_persistentRelationshipHistoryNode.Axis;
            }
            set {
                m_persistentRelationshipHistoryNode.Axis = value;
            }
        }

        public TopicGameData Topic {
            get {
                return m_persistentRelationshipHistoryNode.Topic;
            }
            set {
                m_persistentRelationshipHistoryNode.Topic = value;
            }
        }

        public Int32 Value {
            get {
                return m_persistentRelationshipHistoryNode.Value;
            }
            set {
                m_persistentRelationshipHistoryNode.Value = value;
            }
        }

        public String Text {
            get {
                return m_persistentRelationshipHistoryNode.Text;
            }
            set {
                m_persistentRelationshipHistoryNode.Text = value;
            }
        }

        /// <summary>
        /// Gets/sets the dialogue text before this node.
        /// </summary>
        /// <remarks>
        /// Version 3: Added
        /// </remarks>
        public String PreviousText {
            get {
                return m_persistentRelationshipHistoryNode.PreviousText;
            }
            set {
                m_persistentRelationshipHistoryNode.PreviousText = value;
            }
        }

        /// <summary>
        /// Gets/sets the dialogue speaker of this node.
        /// </summary>
        /// <remarks>
        /// Version 3: Added
        /// </remarks>
        public String SpeakerName {
            get {
                return m_persistentRelationshipHistoryNode.SpeakerName;
            }
            set {
                m_persistentRelationshipHistoryNode.SpeakerName = value;
            }
        }

        /// <summary>
        /// Gets/sets the dialogue speaker before this node.
        /// </summary>
        /// <remarks>
        /// Version 3: Added
        /// </remarks>
        public String PreviousSpeakerName {
            get {
                return m_persistentRelationshipHistoryNode.PreviousSpeakerName;
            }
            set {
                m_persistentRelationshipHistoryNode.PreviousSpeakerName = value;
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
            if ( m_persistentRelationshipHistoryNode.Map != null ) {
                PersistentUtils.WriteGuid( writer, m_persistentRelationshipHistoryNode.Map.ID );
            } else {
                PersistentUtils.WriteGuid( writer, Guid.Empty );
            }

            PersistentUtils.WriteEnum( writer, m_persistentRelationshipHistoryNode.Axis );

            if ( m_persistentRelationshipHistoryNode.Topic != null ) {
                PersistentUtils.WriteGuid( writer, m_persistentRelationshipHistoryNode.Topic.ID );
            } else {
                PersistentUtils.WriteGuid( writer, Guid.Empty );
            }
            
            PersistentUtils.WriteInt( writer, m_persistentRelationshipHistoryNode.Value );
            PersistentUtils.WriteString( writer, m_persistentRelationshipHistoryNode.Text );
            PersistentUtils.WriteString( writer, m_persistentRelationshipHistoryNode.PreviousText );
            PersistentUtils.WriteString( writer, m_persistentRelationshipHistoryNode.SpeakerName );
            PersistentUtils.WriteString( writer, m_persistentRelationshipHistoryNode.PreviousSpeakerName );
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
            if ( m_persistentRelationshipHistoryNode.Map != null ) {
                PersistentUtils.WriteJsonGuid( writer, "Map", m_persistentRelationshipHistoryNode.Map.ID );
            } else {
                PersistentUtils.WriteJsonGuid( writer, "Map", Guid.Empty );
            }
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonEnum( writer, "Axis", m_persistentRelationshipHistoryNode.Axis );
            PersistentUtils.WriteJsonComma( writer );

            if ( m_persistentRelationshipHistoryNode.Topic != null ) {
                PersistentUtils.WriteJsonGuid( writer, "Topic", m_persistentRelationshipHistoryNode.Topic.ID );
            } else {
                PersistentUtils.WriteJsonGuid( writer, "Topic", Guid.Empty );
            }
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonInt( writer, "Value", m_persistentRelationshipHistoryNode.Value );
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonString( writer, "Text", m_persistentRelationshipHistoryNode.Text );
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonString( writer, "PreviousText", m_persistentRelationshipHistoryNode.PreviousText );
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonString( writer, "SpeakerName", m_persistentRelationshipHistoryNode.SpeakerName );
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonString( writer, "PreviousSpeakerName", m_persistentRelationshipHistoryNode.PreviousSpeakerName );
        }

        /// <summary>
        /// Called to load the persistent data.
        /// </summary>
        /// <remarks>
        /// This method will load the data and call the register method to let it know what ids are needed for this object.
        /// When the post load method is called the registered method can fetch these ids and place them in the loaded object.
        /// </remarks>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        public void Load( BinaryReader reader, Int32 version ) {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

            switch ( m_loadVersion ) {
                default:
                    throw new Exception( "Invalid version number " + version + " passed into RelationshipHistoryNode." );
                case 3:
                    LoadVersion3( reader );
                    break;
                case 2:
                    LoadVersion2( reader );
                    break;
                case 1:
                    LoadVersion1( reader );
                    break;
            }
        }

        public void LoadJson( JsonTextReader jsonReader ) {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
        }

        private void LoadVersion3( BinaryReader reader ) {
            m_persistentRelationshipHistoryNode.Map = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as MapGameData;
            //If loading an old save that was saved while the map guid within this node was empty,
            //The guid will still be empty, so we need to assign it to empty.
            if ( m_persistentRelationshipHistoryNode.Map == null ) {
                m_persistentRelationshipHistoryNode.Map = MapGameData.Empty;
            }

            m_persistentRelationshipHistoryNode.Axis = ( Axis )PersistentUtils.ReadEnum( reader, typeof( Axis ) );

            m_persistentRelationshipHistoryNode.Topic = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as TopicGameData;
            //If loading an old save that was saved while the topic guid within this node was empty,
            //The guid will still be empty, so we need to assign it to empty.
            if ( m_persistentRelationshipHistoryNode.Topic == null ) {
                m_persistentRelationshipHistoryNode.Topic = TopicGameData.Empty;
            }

            m_persistentRelationshipHistoryNode.Value = PersistentUtils.ReadInt( reader );
            m_persistentRelationshipHistoryNode.Text = PersistentUtils.ReadString( reader );
            m_persistentRelationshipHistoryNode.PreviousText = PersistentUtils.ReadString( reader );
            m_persistentRelationshipHistoryNode.SpeakerName = PersistentUtils.ReadString( reader );
            m_persistentRelationshipHistoryNode.PreviousSpeakerName = PersistentUtils.ReadString( reader );
        }

        private void LoadVersion2( BinaryReader reader ) {
            m_persistentRelationshipHistoryNode.Map = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as MapGameData;
            //If loading an old save that was saved while the map guid within this node was empty,
            //The guid will still be empty, so we need to assign it to empty.
            if ( m_persistentRelationshipHistoryNode.Map == null ) {
                m_persistentRelationshipHistoryNode.Map = MapGameData.Empty;
            }

            m_persistentRelationshipHistoryNode.Axis = ( Axis )PersistentUtils.ReadEnum( reader, typeof( Axis ) );

            m_persistentRelationshipHistoryNode.Topic = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as TopicGameData;
            //If loading an old save that was saved while the topic guid within this node was empty,
            //The guid will still be empty, so we need to assign it to empty.
            if ( m_persistentRelationshipHistoryNode.Topic == null ) {
                m_persistentRelationshipHistoryNode.Topic = TopicGameData.Empty;
            }

            m_persistentRelationshipHistoryNode.Value = PersistentUtils.ReadInt( reader );
            m_persistentRelationshipHistoryNode.Text = PersistentUtils.ReadString( reader );
        }

        private void LoadVersion1( BinaryReader reader ) {
            m_persistentRelationshipHistoryNode.Map = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as MapGameData;
            //If loading an old save that was saved while the map guid within this node was empty,
            //The guid will still be empty, so we need to assign it to empty.
            if ( m_persistentRelationshipHistoryNode.Map == null ) {
                m_persistentRelationshipHistoryNode.Map = MapGameData.Empty;
            }

            m_persistentRelationshipHistoryNode.Axis = ( Axis )PersistentUtils.ReadEnum( reader, typeof( Axis ) );

            m_persistentRelationshipHistoryNode.Topic = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as TopicGameData;
            //If loading an old save that was saved while the topic guid within this node was empty,
            //The guid will still be empty, so we need to assign it to empty.
            if ( m_persistentRelationshipHistoryNode.Topic == null ) {
                m_persistentRelationshipHistoryNode.Topic = TopicGameData.Empty;
            }

            m_persistentRelationshipHistoryNode.Value = PersistentUtils.ReadInt( reader );
        }
    }
}
