/*
 * Holds the game's experience settings, which are read through one shared table object.
 * ExperienceTableGameData picks its ExperienceTableComponent in AssignComponentLinks, and each
 * setting property reads straight through to that component. Instance caches the first table that
 * ResourceManager finds, while Empty is a lazily built placeholder.
 * ExperienceTableGameDataReference turns a GUID into the table on first read, caches it, and
 * exposes the same settings.
 */
using System;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;
using Game.UI;

namespace Game.GameData
{
    public class ExperienceTableGameData : GameDataObject
    {
        /// <summary>
        /// Hides the base type's identifier. The reference class lists the same GUID as its only
        /// accepted data type.
        /// </summary>
        public new const string DataTypeID = "ec27d4be-f7b2-429e-a919-cd4e12c8c2a5";
        public new const string BundleName = "global";
        
        /// <summary>
        /// Stays null until Empty is first read.
        /// </summary>
        static private ExperienceTableGameData s_empty = null;
        /// <summary>
        /// Built once on first access and reused afterwards. A reference whose ID does not resolve
        /// falls back to this object, so its settings read as the empty component's values.
        /// </summary>
        static new public ExperienceTableGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ExperienceTableGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }
        
        /// <summary>
        /// Caches the table that Instance finds, so the resource lookup runs only once it has
        /// succeeded.
        /// </summary>
        static private ExperienceTableGameData s_instance = null;
        static public ExperienceTableGameData Instance
        {
            get
            { 
                // If the lookup returns null, nothing is cached, so the next read tries again
                // instead of keeping a missing table.
                if (s_instance == null)
                {
                    // Takes the first experience table that ResourceManager returns. If more than
                    // one exists, the first one found is used.
                    s_instance = ResourceManager.GetFirstGameDataObject<ExperienceTableGameData>();
                }
                
                return s_instance;
            }
        }
        
        /// <summary>
        /// Set only by AssignComponentLinks. The setting properties below all dereference it, so
        /// they are usable only after component links have been assigned.
        /// </summary>
        public ExperienceTableComponent ExperienceTableComponent { get; private set; }
        
        // Component References
        public ExperienceStructure[] ExperienceReference
        {
            // Each setting is read from the component on every access, so a value is never copied
            // into this object. A table without the component returns the defaults of
            // ExperienceTableComponent.Empty.
            get { return this.ExperienceTableComponent.ExperienceReference; }
        }
        
        public uint MajorQuestWeight
        {
            get { return this.ExperienceTableComponent.MajorQuestWeight; }
        }
        
        public uint StandardQuestWeight
        {
            get { return this.ExperienceTableComponent.StandardQuestWeight; }
        }
        
        public uint MinorQuestWeight
        {
            get { return this.ExperienceTableComponent.MinorQuestWeight; }
        }
        
        public int StoredExperiencePercent
        {
            get { return this.ExperienceTableComponent.StoredExperiencePercent; }
        }
        
        public int StoredExperienceHigherLevelPercent
        {
            get { return this.ExperienceTableComponent.StoredExperienceHigherLevelPercent; }
        }
        
        public int PartySizeBonusExperiencePercent
        {
            get { return this.ExperienceTableComponent.PartySizeBonusExperiencePercent; }
        }
        
        public int BestiaryExperience
        {
            get { return this.ExperienceTableComponent.BestiaryExperience; }
        }
        
        public int MapExplorationExperience
        {
            get { return this.ExperienceTableComponent.MapExplorationExperience; }
        }
        
        public int MapMarkerDiscoveryExperience
        {
            get { return this.ExperienceTableComponent.MapMarkerDiscoveryExperience; }
        }
        
        public int DisarmTrapExperienceModifier
        {
            get { return this.ExperienceTableComponent.DisarmTrapExperienceModifier; }
        }
        
        public int PickLockExperienceModifier
        {
            get { return this.ExperienceTableComponent.PickLockExperienceModifier; }
        }
        
        public float QuestXPMultiplier
        {
            get { return this.ExperienceTableComponent.QuestXPMultiplier; }
        }
        
        public float CombatXPMultiplier
        {
            get { return this.ExperienceTableComponent.CombatXPMultiplier; }
        }
        
        public float ExplorationXPMultiplier
        {
            get { return this.ExperienceTableComponent.ExplorationXPMultiplier; }
        }
        
        public float TrapLockXPMultiplier
        {
            get { return this.ExperienceTableComponent.TrapLockXPMultiplier; }
        }
        
        public ExperienceTableStructure[] WorldMapEncounterExperience
        {
            get { return this.ExperienceTableComponent.WorldMapEncounterExperience; }
        }
        // End of Component References
        
        public override void AssignComponentLinks()
        {
            // The base links are assigned first, so inherited component references are ready
            // before the experience component is looked up.
            base.AssignComponentLinks();
            
            // Component References
            this.ExperienceTableComponent = this.GetComponent(typeof(ExperienceTableComponent)) as ExperienceTableComponent;
            // A table with no experience component gets the shared Empty component, so the setting
            // properties have an object to read from.
            if (this.ExperienceTableComponent == null)
            {
                this.ExperienceTableComponent = ExperienceTableComponent.Empty;
            }
            // End of Component References
        }
    }

    /// <summary>
    /// A serializable GUID handle for the experience table. It resolves through ResourceManager on
    /// first read and caches the result.
    /// </summary>
    [System.Serializable]
    public class ExperienceTableGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until the reference is first resolved. After a failed lookup it holds the Empty
        /// placeholder, not null.
        /// </summary>
        private ExperienceTableGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]{new System.Guid("ec27d4be-f7b2-429e-a919-cd4e12c8c2a5")}; //ToolGen
        public override System.Guid[] GetDataTypes()
        {
            return ExperienceTableGameDataReference.s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }
        /// <summary>
        /// The first read calls AssignReference. Later reads return the cached object, which is the
        /// Empty placeholder when the lookup failed.
        /// </summary>
        public ExperienceTableGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }
        
        /// <summary>
        /// Runs the base assignment, then looks up this ID. A missing object, or one that is not an
        /// experience table, resolves to the Empty placeholder.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            
            m_data = ResourceManager.GetGameDataObject(this.ID) as ExperienceTableGameData;
            
            if (m_data == null)
            {
                m_data = ExperienceTableGameData.Empty;
                
                // While the game is running, an ID that failed to resolve is cleared to
                // Guid.Empty. In the editor the serialized ID is left as it is.
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        
        // Shortcuts to components
        public ExperienceTableComponent ExperienceTableComponent
        {
            get
            {
                // Returns the cached table's component once the reference is resolved. Otherwise
                // it resolves the reference first.
                if (m_data != null)
                {
                    return m_data.ExperienceTableComponent;
                }
                
                // If we don't already have the data, assign it
                AssignReference();
                return m_data.ExperienceTableComponent;
            }
        }
        
        // Component References
        public ExperienceStructure[] ExperienceReference
        {
            // These forward through the component shortcut above, so reading any of them resolves
            // the reference if that has not been done yet.
            get { return this.ExperienceTableComponent.ExperienceReference; }
        }
        
        public uint MajorQuestWeight
        {
            get { return this.ExperienceTableComponent.MajorQuestWeight; }
        }
        
        public uint StandardQuestWeight
        {
            get { return this.ExperienceTableComponent.StandardQuestWeight; }
        }
        
        public uint MinorQuestWeight
        {
            get { return this.ExperienceTableComponent.MinorQuestWeight; }
        }
        
        public int StoredExperiencePercent
        {
            get { return this.ExperienceTableComponent.StoredExperiencePercent; }
        }
        
        public int StoredExperienceHigherLevelPercent
        {
            get { return this.ExperienceTableComponent.StoredExperienceHigherLevelPercent; }
        }
        
        public int PartySizeBonusExperiencePercent
        {
            get { return this.ExperienceTableComponent.PartySizeBonusExperiencePercent; }
        }
        
        public int BestiaryExperience
        {
            get { return this.ExperienceTableComponent.BestiaryExperience; }
        }
        
        public int MapExplorationExperience
        {
            get { return this.ExperienceTableComponent.MapExplorationExperience; }
        }
        
        public int MapMarkerDiscoveryExperience
        {
            get { return this.ExperienceTableComponent.MapMarkerDiscoveryExperience; }
        }
        
        public int DisarmTrapExperienceModifier
        {
            get { return this.ExperienceTableComponent.DisarmTrapExperienceModifier; }
        }
        
        public int PickLockExperienceModifier
        {
            get { return this.ExperienceTableComponent.PickLockExperienceModifier; }
        }
        
        public float QuestXPMultiplier
        {
            get { return this.ExperienceTableComponent.QuestXPMultiplier; }
        }
        
        public float CombatXPMultiplier
        {
            get { return this.ExperienceTableComponent.CombatXPMultiplier; }
        }
        
        public float ExplorationXPMultiplier
        {
            get { return this.ExperienceTableComponent.ExplorationXPMultiplier; }
        }
        
        public float TrapLockXPMultiplier
        {
            get { return this.ExperienceTableComponent.TrapLockXPMultiplier; }
        }
        
        public ExperienceTableStructure[] WorldMapEncounterExperience
        {
            get { return this.ExperienceTableComponent.WorldMapEncounterExperience; }
        }
        // End of Component References
    }
}
