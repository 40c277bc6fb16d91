/*
 * Companion record that forwards its component's identity, speaker, topic and relationship data
 * and adds lookups over them. AssignComponentLinks must run before any forwarder or method, as
 * they all read CompanionComponent. GetTopicReactionLine picks a random reaction line for an axis
 * and strength, and GetDataForTopic finds the companion's entry for a topic.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    public class CompanionGameData : Onyx.GameDataObject
    {
        public const string DataTypeID = "c9a4135e-485f-4605-9da3-f562951d0b6f";
        public const string BundleName = "characters";

        static private CompanionGameData s_empty;
        /// <summary>
        /// Created on first access and shared by every caller as a non-null placeholder companion.
        /// </summary>
        new static public CompanionGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CompanionGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public CompanionComponent CompanionComponent { get; private set; }
        public string CompanionGuidString { get { return CompanionComponent.CompanionGuidString; } }
        public string ScriptName { get { return CompanionComponent.ScriptName; } }
        public string Prefab { get { return CompanionComponent.Prefab; } }
        public SpeakerGameData Speaker { get { return CompanionComponent.Speaker; } }
        public Guid SpeakerID { get { return CompanionComponent.SpeakerID; } }
        public CompanionTopic[] Topics { get { return CompanionComponent.Topics; } }
        public CompanionTopicReaction[] TopicReactions { get { return CompanionComponent.TopicReactions; } }
        public ThresholdInfo[] PlayerRelationship { get { return CompanionComponent.PlayerRelationship; } }
        public CompanionThresholdInfo[] CompanionRelationships { get { return CompanionComponent.CompanionRelationships; } }
        public List<CharacterProgressionTableGameData> ProgressionTables { get { return CompanionComponent.ProgressionTables; } }
        public bool IsSidekick { get { return CompanionComponent.IsSidekick; } }

        /// <summary>
        /// Guid.Empty marks the value as not yet parsed from CompanionGuidString.
        /// </summary>
        private Guid m_companionGuid = Guid.Empty;

        /// <summary>
        /// Calls the base first, then falls back to the component type's Empty placeholder when
        /// this record has no CompanionComponent.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            CompanionComponent = GetComponent(typeof(CompanionComponent)) as CompanionComponent;
            if (CompanionComponent == null)
            {
                CompanionComponent = Game.GameData.CompanionComponent.Empty;
            }
        }

        // cached so the guid isn't converted from its string every time
        public Guid CompanionGuid
        {
            get
            {
                // new Guid throws when CompanionGuidString is null or not in a GUID format, so a
                // bad string surfaces on the first read.
                if (m_companionGuid == Guid.Empty)
                {
                    m_companionGuid = new Guid(CompanionGuidString);
                }

                return m_companionGuid;
            }
        }

        /// <summary>
        /// Scans TopicReactions in order and takes the first entry matching both strength and axis
        /// with at least one line, then picks one line at random; entries with empty Lines are
        /// passed over. With no match it returns visible error text instead of throwing; only a
        /// null changeStrength throws.
        /// </summary>
        public string GetTopicReactionLine(Axis axis, ChangeStrengthGameData changeStrength)
        {
            if (changeStrength == null)
            {
                throw new ArgumentNullException("changeStrength");
            }

            for (int i = 0; i < TopicReactions.Length; ++i)
            {
                if (TopicReactions[i].ChangeStrength == changeStrength && TopicReactions[i].Axis == axis && TopicReactions[i].Lines.Length > 0)
                {
                    return OEIRandom.Element(TopicReactions[i].Lines).GetString();
                }
            }

            return "*ERROR: " + DebugName + " has no reaction lines for strength '" + changeStrength.DebugName + "'.";
        }

        /// <summary>
        /// Returns the first entry for the topic, or null when the companion has none, so callers
        /// must check the result.
        /// </summary>
        public CompanionTopic GetDataForTopic(TopicGameData topic)
        {
            foreach (CompanionTopic t in Topics)
            {
                if (t.Topic == topic)
                {
                    return t;
                }
            }

            return null;
        }
    }
}
