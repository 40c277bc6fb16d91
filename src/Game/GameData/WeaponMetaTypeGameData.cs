/*
 * Wraps a weapon category record that groups weapon types and carries a display name, all read
 * from one WeaponMetaTypeComponent. AssignComponentLinks must run before the forwarding members
 * are used, because it fills that component and puts WeaponMetaTypeComponent.Empty in its place
 * when the record has none. WeaponMetaTypeGameDataReference holds only an ID. The first time any
 * of its members is read, it resolves the record through ResourceManager, caches it and forwards
 * the same members, so callers can use the record or the reference the same way.
 */
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
    public class WeaponMetaTypeGameData : GameDataObject
    {
        public const string DataTypeID = "74eec3ff-eae5-47de-96fb-9664a9d70fe7";
        public const string BundleName = "global";

        /// <summary>
        /// Null until AssignComponentLinks runs. After that it is never null, because a missing
        /// component is replaced by WeaponMetaTypeComponent.Empty.
        /// </summary>
        public WeaponMetaTypeComponent WeaponMetaTypeComponent { get; private set; }
        
        public List<WeaponTypeGameData> WeaponTypes
        {
            get
            {
                return WeaponMetaTypeComponent.WeaponTypes;
            }
        }

        /// <summary>
        /// An int, not text; GetDisplayName turns the name into a string, with an optional Gender.
        /// </summary>
        public int DisplayName
        {
            get
            {
                return WeaponMetaTypeComponent.DisplayName;
            }
        }
        public string GetDisplayName()
        {
            return WeaponMetaTypeComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return WeaponMetaTypeComponent.GetDisplayName(gender);
        }
        
        
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            this.WeaponMetaTypeComponent = GetComponent(typeof(WeaponMetaTypeComponent)) as WeaponMetaTypeComponent;
            if (this.WeaponMetaTypeComponent == null)
            {
                this.WeaponMetaTypeComponent = WeaponMetaTypeComponent.Empty;
            }
        }
        static WeaponMetaTypeGameData s_empty;
        /// <summary>
        /// Lazily built placeholder shared by every caller. It is created once and set up with
        /// InitEmptyGameDataObject before it is first returned; 'new' hides the base Empty so the
        /// result is typed as this subclass.
        /// </summary>
        public new static WeaponMetaTypeGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponMetaTypeGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }



    }

    [System.Serializable]
    public class WeaponMetaTypeGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until first resolved. AssignReference then always stores either the found record or
        /// Empty, so later reads skip the lookup.
        /// </summary>
        private WeaponMetaTypeGameData m_data = null;
        
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        private static Guid[] s_dataTypeIDs = 
        { 
            new Guid( WeaponMetaTypeGameData.DataTypeID ),
        };
        public WeaponMetaTypeGameData Data
        {
            get {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// The lookup is checked by type: a record of another type fails the 'as' cast and is
        /// treated like a missing one. The ID is cleared only while the game is playing, so
        /// editor-time references keep the ID they were given.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as WeaponMetaTypeGameData;
            if (m_data == null)
            {
                m_data = WeaponMetaTypeGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        
        /// <summary>
        /// AssignReference always leaves m_data non-null, so the second return never reads through
        /// null.
        /// </summary>
        public WeaponMetaTypeComponent WeaponMetaTypeComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.WeaponMetaTypeComponent;
                }
                AssignReference();
                return m_data.WeaponMetaTypeComponent;
            }
        }

        
        // GENERATED accessors for component fields
        
        public List<WeaponTypeGameData> WeaponTypes
        {
            get
            {
                return WeaponMetaTypeComponent.WeaponTypes;
            }
        }

        
        
        // GENERATED accessors for component methods for definitions
        
        public int DisplayName
        {
            get
            {
                return WeaponMetaTypeComponent.DisplayName;
            }
        }
        public string GetDisplayName()
        {
            return WeaponMetaTypeComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return WeaponMetaTypeComponent.GetDisplayName(gender);
        }
        
        
    }

}
