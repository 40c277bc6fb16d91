/*
 * Describes a place on the world map as game data: a display name, available as a stored int or as
 * strings with or without gender, and a starting visibility, both read from one attached location
 * component. A serializable reference turns a stored GUID into the location lazily and caches it.
 * It accepts two data type IDs and otherwise follows the same fallback as the other references:
 * the shared empty location on a failed lookup, with the ID cleared while playing.
 */
using System;

namespace Game.GameData {
	public class WorldMapLocationGameData : Onyx.GameDataObject {
		public const string DataTypeID = "24230487-eb59-45b4-9dfb-23ab287dc840";
		public const string BundleName = "worldmap";

        private static WorldMapLocationGameData s_empty;
        /// <summary>
        /// Created on first access and then shared by every failed reference lookup.
        /// </summary>
        public static WorldMapLocationGameData Empty {
            get {
                if ( s_empty == null ) {
                    s_empty = new WorldMapLocationGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public WorldMapLocationComponent WorldMapLocationComponent { get; private set; }
        /// <summary>
        /// The int property returns the stored value as it is; the two methods return strings from
        /// the component, one of them for a given gender.
        /// </summary>
        public int DisplayName { get { return WorldMapLocationComponent.DisplayName; } }
        public string GetDisplayName() { return WorldMapLocationComponent.GetDisplayName(); }
        public string GetDisplayName( Gender gender ) { return WorldMapLocationComponent.GetDisplayName( gender ); }
        public MapVisibilityType StartingVisibility { get { return WorldMapLocationComponent.StartingVisibility; } }

        public override void AssignComponentLinks() {
            base.AssignComponentLinks();
            // A missing component becomes null through the as cast and is replaced by the empty
            // component, so the properties have an object to read once links are assigned.
            WorldMapLocationComponent = GetComponent( typeof( WorldMapLocationComponent ) ) as WorldMapLocationComponent;
            if ( WorldMapLocationComponent == null ) {
                WorldMapLocationComponent = Game.GameData.WorldMapLocationComponent.Empty;
            }
        }
	}

	[Serializable]
    public class WorldMapLocationGameDataReference : Onyx.GameDataReference {

		private WorldMapLocationGameData m_data;

        /// <summary>
        /// Holds two accepted type IDs: the location type from the data class constant and one
        /// further literal ID. The array is static, so one copy serves all instances and is
        /// returned directly by GetDataTypes.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
            new Guid(WorldMapLocationGameData.DataTypeID),
			new Guid("c9be807c-96ed-40f6-bb0d-30ede3b0d75c"),
        };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public WorldMapLocationGameData Data {
            get {
                if ( m_data == null ) {
                    AssignReference();
                }
                return m_data;
            }
        }

        public override void AssignReference() {
            base.AssignReference();
            // The result is cast to the location data class; anything that does not cast, or
            // nothing found for the ID, leaves null and takes the fallback.
            m_data = ResourceManager.GetGameDataObject( ID ) as WorldMapLocationGameData;
            if ( m_data == null ) {
                m_data = WorldMapLocationGameData.Empty;
                // clear out invalid references while playing
                if ( UnityEngine.Application.isPlaying ) {
                    // Cleared only while playing; outside play mode the unresolved ID is kept in
                    // the serialized field.
                    ID = Guid.Empty;
                }
            }
        }

        public WorldMapLocationComponent WorldMapLocationComponent {
            get {
                // After AssignReference, m_data holds at least the empty location, so the second
                // read never dereferences a null m_data.
                if ( m_data != null ) { return m_data.WorldMapLocationComponent; }
                AssignReference();
                return m_data.WorldMapLocationComponent;
            }
        }
        /// <summary>
        /// These read through the component property on each call, so the first access resolves the
        /// reference. After a failed lookup, they return the empty location's values.
        /// </summary>
        public int DisplayName { get { return WorldMapLocationComponent.DisplayName; } }
        public string GetDisplayName() { return WorldMapLocationComponent.GetDisplayName(); }
        public string GetDisplayName( Gender gender ) { return WorldMapLocationComponent.GetDisplayName( gender ); }
        public MapVisibilityType StartingVisibility { get { return WorldMapLocationComponent.StartingVisibility; } }
	}
}
