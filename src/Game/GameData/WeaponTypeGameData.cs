/*
 * Describes one weapon type: its display name, the WeaponType value it stands for and the
 * equippable archetype it is built on, all read from one WeaponTypeComponent. AssignComponentLinks
 * fills that component, falling back to WeaponTypeComponent.Empty, and must run before the
 * forwarding properties are read. WeaponTypeGameDataReference stores an ID and resolves it through
 * ResourceManager the first time any member is read. It then caches the result and mirrors the
 * same properties.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    public class WeaponTypeGameData : GameDataObject
    {
        public const string DataTypeID = "ea99101c-43d5-43ad-85d2-3a43d1140a6c";
        public const string BundleName = "global";

        /// <summary>
        /// Null until AssignComponentLinks runs, and never null afterwards because of the Empty
        /// fallback.
        /// </summary>
        public WeaponTypeComponent WeaponTypeComponent { get; private set; }
        
        public int DisplayName
        {
            get
            {
                return WeaponTypeComponent.DisplayName;
            }
        }
        public string GetDisplayName()
        {
            return WeaponTypeComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return WeaponTypeComponent.GetDisplayName(gender);
        }

        /// <summary>
        /// Archetype is the resolved equippable and ArchetypeID its identifier. Both come straight
        /// from the component, with no lookup in this class.
        /// </summary>
        public EquippableGameData Archetype
        {
            get
            {
                return WeaponTypeComponent.Archetype;
            }
        }

        public Guid ArchetypeID
        {
            get
            {
                return WeaponTypeComponent.ArchetypeID;
            }
        }

        /// <summary>
        /// The WeaponType value this record stands for, taken from the component unchanged.
        /// </summary>
        public WeaponType Type
        {
            get
            {
                return WeaponTypeComponent.Type;
            }
        }
        
        /// <summary>
        /// Base links are assigned first, then this class's own component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            this.WeaponTypeComponent = GetComponent(typeof(WeaponTypeComponent)) as WeaponTypeComponent;
            if (this.WeaponTypeComponent == null)
            {
                this.WeaponTypeComponent = WeaponTypeComponent.Empty;
            }
        }
        static WeaponTypeGameData s_empty;
        /// <summary>
        /// Single placeholder instance, built on first use and set up with InitEmptyGameDataObject.
        /// It is returned when a reference cannot be resolved.
        /// </summary>
        public new static WeaponTypeGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponTypeGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }



    }

    [System.Serializable]
    public class WeaponTypeGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until the first read. After that it holds a record or Empty, so the lookup runs at
        /// most once per reference unless AssignReference is called again.
        /// </summary>
        private WeaponTypeGameData m_data = null;
        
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
            new Guid( WeaponTypeGameData.DataTypeID ),
        };
        public WeaponTypeGameData Data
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
        /// An ID that points at a record of a different type, such as a WeaponMetaTypeGameData,
        /// fails the cast and yields Empty. The ID is cleared only while the game is playing.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as WeaponTypeGameData;
            if (m_data == null)
            {
                m_data = WeaponTypeGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        
        /// <summary>
        /// After AssignReference m_data is always non-null, so the second return cannot dereference
        /// null.
        /// </summary>
        public WeaponTypeComponent WeaponTypeComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.WeaponTypeComponent;
                }
                AssignReference();
                return m_data.WeaponTypeComponent;
            }
        }

        
        
        // GENERATED accessors for component methods for definitions
        
        public int DisplayName
        {
            get
            {
                // Each forwarded member reads the WeaponTypeComponent getter above, so reading any
                // of them may perform the first lookup.
                return WeaponTypeComponent.DisplayName;
            }
        }
        public string GetDisplayName()
        {
            return WeaponTypeComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return WeaponTypeComponent.GetDisplayName(gender);
        }

        public EquippableGameData Archetype
        {
            get
            {
                return WeaponTypeComponent.Archetype;
            }
        }

        public Guid ArchetypeID
        {
            get
            {
                return WeaponTypeComponent.ArchetypeID;
            }
        }

        public WeaponType Type
        {
            get
            {
                return WeaponTypeComponent.Type;
            }
        }
        
    }

}
