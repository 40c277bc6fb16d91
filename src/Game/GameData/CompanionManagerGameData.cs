/*
 * Record of global companion settings such as relationship scale, thresholds, history size and
 * conversation delay. Besides the shared Empty placeholder it offers Instance, which fetches the
 * first object of this type from ResourceManager, and each setting is forwarded from
 * CompanionManagerComponent once AssignComponentLinks has run.
 */
using Newtonsoft.Json;

namespace Game.GameData
{
    public class CompanionManagerGameData : Onyx.GameDataObject
    {
        public const string DataTypeID = "ab2ef7ac-3b7f-4673-809d-2cc6f08d9e33";
        public const string BundleName = "characters";

        static private CompanionManagerGameData s_empty;
        /// <summary>
        /// Created on first access and shared afterwards; it is a separate object from Instance.
        /// </summary>
        new static public CompanionManagerGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CompanionManagerGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        static private CompanionManagerGameData s_instance;
        /// <summary>
        /// Looked up on first access and cached; if the lookup returns null the field stays null
        /// and the lookup runs again on the next read.
        /// </summary>
        static public CompanionManagerGameData Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = ResourceManager.GetFirstGameDataObject<CompanionManagerGameData>();
                }

                return s_instance;
            }
        }

        public CompanionManagerComponent CompanionManagerComponent { get; private set; }
        public int RelationshipScale { get { return CompanionManagerComponent.RelationshipScale; } }
        public CompanionRelationshipThreshold[] RelationshipThresholds { get { return CompanionManagerComponent.RelationshipThresholds; } }
        public float ConversationDelay { get { return CompanionManagerComponent.ConversationDelay; } }
        public int MaxRelationshipHistoryNodes { get { return CompanionManagerComponent.MaxRelationshipHistoryNodes; } }
        public int MinorRelationshipIconThreshold { get { return CompanionManagerComponent.MinorRelationshipIconThreshold; } }
        public int MajorRelationshipIconThreshold { get { return CompanionManagerComponent.MajorRelationshipIconThreshold; } }

        /// <summary>
        /// Calls the base first, then uses the component type's Empty placeholder when the record
        /// lacks a CompanionManagerComponent.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            CompanionManagerComponent = GetComponent(typeof(CompanionManagerComponent)) as CompanionManagerComponent;
            if (CompanionManagerComponent == null)
            {
                CompanionManagerComponent = Game.GameData.CompanionManagerComponent.Empty;
            }
        }
    }
}
