/*
 * Marks a corpse object. When it starts, it turns off occlusion on its AlphaControl and, once per
 * body, tells its Loot component to drop everything. Two flags, whether loot was dropped and
 * whether the body was interacted with, live in a nested PersistentData instance behind private
 * properties and are written by Save and SaveJson. Save version 2 stores both flags; version 1
 * stores only the loot flag, so loading an older save leaves the interaction flag false. A
 * restored true loot flag makes OnyxStart skip the drop.
 */
using UnityEngine;
using System;
using System.Text;
using Onyx;
using System.IO;

namespace Game
{
    /// <summary>
    /// This class is a dead body. The purpose of the class
    /// is to serve as a storyboard marker.
    /// </summary>
    [System.Serializable]
    public class DeadBody : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        //-----------------------
        // Persistence
        public const int SaveVersion = 2;

        /// <summary>
        /// Set from the version passed to Load and used only to choose the load path.
        /// </summary>
        [System.NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Fixed identity returned by GetTypeID for the dead body.
        /// </summary>
        public static readonly System.Guid TypeID = new Guid("54210c45-3977-4421-bb8c-081edbb2c4ed"); // DeadBody

        /// <summary>
        /// Both flags start false, so a freshly placed body has neither dropped loot nor been
        /// interacted with.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            [System.NonSerialized]
            public bool m_droppedLoot = false; // Sentinel
            [System.NonSerialized]
            public bool m_hasInteracted = false;
        }

        /// <summary>
        /// A single instance is created with the component. The properties below read and write its
        /// fields directly.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentDeadBody = new PersistentData();

        //------------------------------------------
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        //------------------------------------------
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Private accessor over the nested data; the loot flag has no public access.
        /// </summary>
        bool m_droppedLoot
        {
            get { return m_persistentDeadBody.m_droppedLoot; }
            set { m_persistentDeadBody.m_droppedLoot = value; }
        }

        /// <summary>
        /// Backing accessor for the public HasInteracted property.
        /// </summary>
        bool m_hasInteracted
        {
            get { return m_persistentDeadBody.m_hasInteracted; }
            set { m_persistentDeadBody.m_hasInteracted = value; }
        }

        //------------------------------------------
        public virtual void PreSave()
        {
            //EMPTY
        }

        //------------------------------------------
        public virtual void PostLoad()
        {
            //EMPTY
        }

        //------------------------------------------
        public virtual bool ShouldSave()
        {
            // Every dead body is saved, whatever its state.
            return true;
        }

        //------------------------------------------
        public virtual void Save(BinaryWriter writer)
        {
            // The order must match LoadVersion2: the loot flag first, then the interaction flag.
            PersistentUtils.WriteBool(writer, m_persistentDeadBody.m_droppedLoot);
            PersistentUtils.WriteBool(writer, m_persistentDeadBody.m_hasInteracted);
        }

        //------------------------------------------
        public virtual void SaveJson(StringBuilder writer)
        {
            // The JSON keys reuse the field names, and the comma separates the two entries.
            PersistentUtils.WriteJsonBool(writer, "m_droppedLoot", m_persistentDeadBody.m_droppedLoot);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "m_hasInteracted", m_persistentDeadBody.m_hasInteracted);
        }

        //------------------------------------------
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // The body is registered with the save manager before its data is read, for both
            // supported versions.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case SaveVersion: LoadVersion2(reader); break;
                // The version 1 layout holds only the loot flag.
                case 1: LoadVersion1(reader); break;
                default: throw new Exception("Invalid version number " + version + " passed into DeadBody.");
            }
        }

        //------------------------------------------
        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);

            //EMPTY
        }

        //------------------------------------------
        void LoadVersion2(BinaryReader reader)
        {
            m_persistentDeadBody.m_droppedLoot = PersistentUtils.ReadBool(reader);
            m_persistentDeadBody.m_hasInteracted = PersistentUtils.ReadBool(reader);
        }

        //------------------------------------------
        void LoadVersion1(BinaryReader reader)
        {
            // m_hasInteracted keeps its current value, which is false on a new component.
            m_persistentDeadBody.m_droppedLoot = PersistentUtils.ReadBool(reader);
        }
        
        //---------------
        protected override void OnyxStart()
        {
            base.OnyxStart();

            // Occlusion is disabled only when an AlphaControl is present; bodies without one are
            // unaffected.
            AlphaControl alphaControl = GetComponent<AlphaControl>();
            if (alphaControl)
            {
                alphaControl.EnableOcclusion(false);
            }
	
            // The flag is set only when a Loot component exists, so a body without one stays
            // unmarked and checks again when started. With a Loot component, items drop once, and
            // a saved true flag prevents a second drop after loading.
            if (!m_droppedLoot)
            {
                Loot loot = GetComponent<Loot>();
                if (loot)
                {
                    loot.DropAllItems();
                    m_droppedLoot = true;
                }
            }
        }

        //-----
        void CheckComponents()
        {
            CharacterStats characterStats = GetComponent<CharacterStats>();
            if (characterStats != null)
            {
                UIDebug.LogOnScreenWarning("Dead Body '" + name + "' should not have a CharacterStats component. Use NPC overrides for appearance.", this, UIDebug.Department.Design, 10.0f);
                ResourceManager.DestroyComponent(characterStats);
            }

            Health health = GetComponent<Health>();
            if (health != null)
            {
                UIDebug.LogOnScreenWarning("Dead Body '" + name + "' should not have a Health component", this, UIDebug.Department.Design, 10.0f);
                ResourceManager.DestroyComponent(health);
            }

            AbilityList abilityList = GetComponent<AbilityList>();
            if (abilityList != null)
            {
                UIDebug.LogOnScreenWarning("Dead Body '" + name + "' should not have an AbilityList component", this, UIDebug.Department.Design, 10.0f);
                ResourceManager.DestroyComponent(abilityList);
            }

            AIController ai = GetComponent<AIController>();
            if (ai)
            {
                UIDebug.LogOnScreenWarning("Dead Body '" + name + "' should not have an AIController component", this, UIDebug.Department.Design, 10.0f);
                ResourceManager.DestroyComponent(ai);
            }

            Mover mover = GetComponent<Mover>();
            if (mover)
            {
                UIDebug.LogOnScreenWarning("Dead Body '" + name + "' should not have a Mover component", this, UIDebug.Department.Design, 10.0f);
                ResourceManager.DestroyComponent(mover);
            }
        }

        //-----
        public bool HasInteracted
        {
            // Reads and writes the persisted interaction flag, so a value set here is included by
            // Save.
            get { return m_hasInteracted; }
            set { m_hasInteracted = value; }
        }
    }
} // namespace Game
