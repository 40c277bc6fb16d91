/*
 * Tracks one companion relationship: an integer value, a resolved flag, the thresholds already
 * triggered and a list of history nodes, all held in a PersistentData object behind the public
 * properties. Save writes these values in a fixed binary order, and LoadVersion2 reads them back
 * in the same order, rebuilding each history node from a type id stored beside it. Version-1 saves
 * carry no history. CurrentThreshold is derived rather than saved: the Value setter and PostLoad
 * recompute it, so PostLoad must run after Load before CurrentThreshold is read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game
{
	/// <summary>
    /// Holds the data and relationship tracking for a single companion's relationship with another character.
    /// </summary>
    [Serializable]
	public class CompanionRelationship : IPersistentData, IPersistentDataJson
	{
		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// This is the backing store for Value; Save and Load access it directly, which
			/// bypasses the CurrentThreshold update in the Value setter.
			/// </summary>
			[NonSerialized]
			public int m_value;
			[NonSerialized]
			public bool Resolved;
			/// <summary>
			/// The lists start empty rather than null, so Save, Contains and Clear work on a
			/// freshly created object.
			/// </summary>
			[NonSerialized]
			public List<RelationshipThreshold> TriggeredThresholds = new List<RelationshipThreshold>();
			[NonSerialized]
			public List<RelationshipHistoryNode> RelationshipHistory = new List<RelationshipHistoryNode>();
		}

        public static readonly Guid TypeID = new Guid("e82c2a63-f38d-4759-bd2a-e89bc62ab123");
        /// <summary>
        /// Version 2 added RelationshipHistory; a version-1 record ends after the threshold list.
        /// </summary>
        public const int SaveVersion = 2;

        [NonSerialized]
        private int m_loadVersion;

        [HideInInspector]
        private PersistentData m_persistentCompanionRelationship = new PersistentData();


        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// This private alias lets the Value property reach the persisted field.
        /// </summary>
        private int m_value
        {
            get { return m_persistentCompanionRelationship.m_value; }
            set { m_persistentCompanionRelationship.m_value = value; }
        }
		public bool Resolved 
		{ 
			get { return m_persistentCompanionRelationship.Resolved; }
			set { m_persistentCompanionRelationship.Resolved = value; } 
		}
		public List<RelationshipThreshold> TriggeredThresholds 
		{ 
			get { return m_persistentCompanionRelationship.TriggeredThresholds; }
			set { m_persistentCompanionRelationship.TriggeredThresholds = value; } 
		}
		public List<RelationshipHistoryNode> RelationshipHistory 
		{ 
			get { return m_persistentCompanionRelationship.RelationshipHistory; }
			set { m_persistentCompanionRelationship.RelationshipHistory = value; } 
		}

        public virtual void PreSave()
        {
        }

        /// <summary>
        /// Should this data to be serialized into the save file
        /// </summary>
        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// The layout is the value, Resolved, the threshold count and each threshold, then the
        /// history count and, for each node, its save version, its type id and its own data. An
        /// empty list writes only a zero count.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
			writer.WriteInt(m_persistentCompanionRelationship.m_value);
			writer.WriteBool(m_persistentCompanionRelationship.Resolved);
			writer.WriteInt(m_persistentCompanionRelationship.TriggeredThresholds.Count);
			for (int i = 0; i < m_persistentCompanionRelationship.TriggeredThresholds.Count; i++)
			{
				writer.WriteEnum(m_persistentCompanionRelationship.TriggeredThresholds[i]);
			}

			writer.WriteInt(m_persistentCompanionRelationship.RelationshipHistory.Count);
			for (int i = 0; i < m_persistentCompanionRelationship.RelationshipHistory.Count; i++)
			{
				// The version and type id come before the node's data because LoadVersion2 needs
				// both to create the right class and choose its layout before reading the node.
				writer.WriteInt(m_persistentCompanionRelationship.RelationshipHistory[i].GetSaveVersion());
				writer.WriteGuid(m_persistentCompanionRelationship.RelationshipHistory[i].GetTypeID());
				m_persistentCompanionRelationship.RelationshipHistory[i].PreSave();
				m_persistentCompanionRelationship.RelationshipHistory[i].Save(writer);
			}
        }

        public virtual void SaveJson(StringBuilder writer)
        {
			writer.WriteJsonInt("m_value", m_persistentCompanionRelationship.m_value);
			writer.WriteJsonComma();
			writer.WriteJsonBool("Resolved", m_persistentCompanionRelationship.Resolved);
			writer.WriteJsonComma();
			
			// Thresholds are written as their enum names, so Positive becomes the string Positive;
			// a comma goes before every element except the first.
			writer.WriteJsonArrayBegin("TriggeredThresholds");
			for (int i = 0, count = m_persistentCompanionRelationship.TriggeredThresholds.Count; i < count; i++)
			{
				if (i != 0)
				{
					writer.WriteJsonComma();
				}
				writer.WriteJsonArrayValue(m_persistentCompanionRelationship.TriggeredThresholds[i].ToString());
			}
			writer.WriteJsonArrayEnd();
			writer.WriteJsonComma();
			
			writer.WriteJsonArrayBegin("RelationshipHistory");
			for (int i = 0, count = m_persistentCompanionRelationship.RelationshipHistory.Count; i < count; i++)
			{
				if (i != 0)
				{
					writer.WriteJsonComma();
				}
				// Each node is wrapped in its own braces and has PreSave called first, as in the
				// binary path.
				writer.WriteJsonObjectBegin();
				m_persistentCompanionRelationship.RelationshipHistory[i].PreSave();
				m_persistentCompanionRelationship.RelationshipHistory[i].SaveJson(writer);
				writer.WriteJsonObjectEnd();
			}
			writer.WriteJsonArrayEnd();
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            // The object is registered before the version check, so an unknown version throws
            // after registration.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);


            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion2(reader);
                    break;
                    case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version.ToString() + " passed into CompanionRelationship.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }


        private void LoadVersion2(BinaryReader reader)
        {
			m_persistentCompanionRelationship.m_value = reader.ReadInt();
			m_persistentCompanionRelationship.Resolved = reader.ReadBool();
			// The lists are cleared before reading, so loading into an existing object replaces
			// their contents rather than adding to them.
			TriggeredThresholds.Clear();
			int thresholdCount = reader.ReadInt();
			for (int i = 0; i < thresholdCount; i++)
			{
				m_persistentCompanionRelationship.TriggeredThresholds.Add((RelationshipThreshold)reader.ReadEnum(typeof(RelationshipThreshold)));
			}

			RelationshipHistory.Clear();
			int historyCount = reader.ReadInt();
			for (int i = 0; i < historyCount; i++)
			{
				// The read order mirrors Save: the node's version first, then its type id, then
				// its data.
				int saveVersion = reader.ReadInt();
				Type nodeType = SaveLoadManager.GetObjectTypeForIPersistentGuid(reader.ReadGuid());
				// The type id is mapped to a class, which is created with its parameterless
				// constructor and then loads its own fields using the stored version.
				RelationshipHistoryNode node = Activator.CreateInstance(nodeType) as RelationshipHistoryNode;
				node.Load(reader, saveVersion);
				m_persistentCompanionRelationship.RelationshipHistory.Add(node);
			}
        }
        
        /// <summary>
        /// Version-1 saves hold no history, so RelationshipHistory is left as it was.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentCompanionRelationship.m_value = reader.ReadInt();
            m_persistentCompanionRelationship.Resolved = reader.ReadBool();

            TriggeredThresholds.Clear();
            int thresholdCount = reader.ReadInt();
            for (int i = 0; i < thresholdCount; i++)
            {
                m_persistentCompanionRelationship.TriggeredThresholds.Add((RelationshipThreshold)reader.ReadEnum(typeof(RelationshipThreshold)));
            }
        }

        //======================
        // Unserialized Data
        //======================
        public int Value 
		{
			get { return m_value; }
			// Setting Value also refreshes CurrentThreshold from CompanionManager, so the two stay
			// in step as long as changes go through this setter.
			set { m_value = value; CurrentThreshold = CompanionManager.GetRelationshipFromValue(m_value); }
		}
        public RelationshipThreshold CurrentThreshold { get; set; }

		/// <summary>
		/// Appends without checking for duplicates, so a threshold triggered twice is listed and
		/// saved twice.
		/// </summary>
		public void TriggerThreshold(RelationshipThreshold threshold)
		{
			TriggeredThresholds.Add(threshold);
		}

		public bool HasThresholdBeenTriggered(RelationshipThreshold threshold)
		{
			// Linear search of the triggered list; returns true if the threshold was ever added.
			return TriggeredThresholds.Contains(threshold);
		}

		public void PostLoad()
		{
			// Needed after Load, which writes the value field directly and leaves CurrentThreshold
			// unchanged.
			CurrentThreshold = CompanionManager.GetRelationshipFromValue(Value);
		}

        /// <summary>
        /// Maps the five thresholds onto -2 to 2, so Negative gives -1 and VeryPositive gives 2;
        /// any other value throws NotImplementedException.
        /// </summary>
        public static int RelationThresholdToInt(RelationshipThreshold threshold)
        {
            switch (threshold)
            {
                case RelationshipThreshold.VeryNegative: return -2;
                case RelationshipThreshold.Negative: return -1;
                case RelationshipThreshold.Neutral: return 0;
                case RelationshipThreshold.Positive: return 1;
                case RelationshipThreshold.VeryPositive: return 2;
                default: throw new System.NotImplementedException();
            }
        }
    }
}
