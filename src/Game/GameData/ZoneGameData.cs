/*
 * Describes a zone: its display-name string ID and text, its own map, and the list of maps inside
 * it. All of these are forwarded from a ZoneComponent that AssignComponentLinks attaches, or from
 * the Empty component when none is found. ContainsMap scans that map list for a given map type.
 * ZoneGameDataReference resolves an ID to a zone on first use, caches it, and forwards the same
 * values.
 */
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    public class ZoneGameData : Onyx.GameDataObject
    {
        public const string DataTypeID = "1e8f6cdd-b4c3-4ca5-93ef-e5600e9e9c96";
        public const string BundleName = "global";

        /// <summary>
        /// Built lazily on first access to Empty and then shared.
        /// </summary>
        private static ZoneGameData s_empty = null;

        public ZoneGameData() :
            base()
        {
        }

        public static ZoneGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ZoneGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public ZoneComponent ZoneComponent
        {
            get;
            private set;
        }
        
        public int DisplayName
        {
            get
            {
                // The forwarding getters need AssignComponentLinks to have run, since the
                // component is null before it.
                return this.ZoneComponent.DisplayName;
            }
        }
        public string GetDisplayName()
        {
            return this.ZoneComponent.GetDisplayName();
        }
        
        public string GetDisplayName(Gender gender)
        {
            return this.ZoneComponent.GetDisplayName(gender);
        }
        
        public MapGameData ZoneMap
        {
            get
            {
                return this.ZoneComponent.ZoneMap;
            }
        }
        
        public System.Guid ZoneMapID
        {
            get
            {
                return this.ZoneComponent.ZoneMapID;
            }
        }
        
        public System.Collections.Generic.List<MapGameData> MapsInZone
        {
            get
            {
                return this.ZoneComponent.MapsInZone;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // A missing or mismatched component becomes null through the as-cast and is replaced
            // with Empty below.
            this.ZoneComponent = (this.GetComponent(typeof(Game.GameData.ZoneComponent))) as Game.GameData.ZoneComponent;
            if (this.ZoneComponent == null)
            {
                this.ZoneComponent = Game.GameData.ZoneComponent.Empty;
            }
        }
        public bool ContainsMap(MapType mapType)
        {
            // A linear scan in list order that stops at the first map whose MapType matches; an
            // empty list gives false. For maps typed [X, Y], asking for Y returns true at index 1.
            for (int i = 0; i < MapsInZone.Count; ++i)
            {
                if (MapsInZone[i].MapType == mapType) return true;
            }
            return false;
        }
    }
    
    [System.Serializable]
    public class ZoneGameDataReference : Onyx.GameDataReference
    {
        private ZoneGameData m_data = null;
        /// <summary>
        /// Created once from DataTypeID; GetDataTypes returns this same array every time.
        /// </summary>
        static private System.Guid[] s_dataTypeIDs = new System.Guid[] {new System.Guid(Game.GameData.ZoneGameData.DataTypeID)};
        
        public override System.Guid[] GetDataTypes()
        {
            return ZoneGameDataReference.s_dataTypeIDs;
        }
        
        protected override Onyx.GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public ZoneGameData Data
        {
            get
            {
                // Only an empty cache triggers AssignReference; after that the stored zone is
                // returned.
                if (m_data != null)
                {
                    return m_data;
                }
                this.AssignReference();
                return m_data;
            }
        }
        
        public override void AssignReference()
        {
            base.AssignReference();
            // Looks the zone up by the current ID; an object of another type counts as not found.
            m_data = ResourceManager.GetGameDataObject(this.ID) as ZoneGameData;
            if (m_data == null)
            {
                m_data = ZoneGameData.Empty;
                // While playing, an unresolved ID is also reset to Guid.Empty, while m_data holds
                // the Empty zone.
                if (UnityEngine.Application.isPlaying)
                {
                    this.ID = System.Guid.Empty;
                }
            }
        }

        public Game.GameData.ZoneComponent ZoneComponent
        {
            get
            {
                if (m_data != null)
                {
                    // AssignReference assigns m_data, to Empty at worst, so the read after it has
                    // an object.
                    return m_data.ZoneComponent;
                }
                this.AssignReference();
                return m_data.ZoneComponent;
            }
        }

        public int DisplayName
        {
            get
            {
                // Every forwarded value goes through the ZoneComponent property, which resolves
                // the reference on first use.
                return this.ZoneComponent.DisplayName;
            }
        }

        public string GetDisplayName()
        {
            return this.ZoneComponent.GetDisplayName();
        }

        public string GetDisplayName(Game.GameData.Gender gender)
        {
            return this.ZoneComponent.GetDisplayName(gender);
        }

        public Game.GameData.MapGameData ZoneMap
        {
            get
            {
                return this.ZoneComponent.ZoneMap;
            }
        }

        public System.Guid ZoneMapID
        {
            get
            {
                return this.ZoneComponent.ZoneMapID;
            }
        }

        public List<Game.GameData.MapGameData> MapsInZone
        {
            get
            {
                return this.ZoneComponent.MapsInZone;
            }
        }
    }
}
