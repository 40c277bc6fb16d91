/*
 * Holds the world map's layout data (scene name, total bounds and area-map size stages), all read
 * from one attached world-map component. A serializable reference resolves a stored GUID to that
 * data object on first use and caches it. When the lookup fails, it substitutes the shared empty
 * world map and clears the ID during play. The component link is set in AssignComponentLinks, and
 * a missing component is replaced by the component's empty instance.
 */
using System;

namespace Game.GameData {

	public class WorldMapGameData : Onyx.GameDataObject {
		public const string DataTypeID = "3f6e22e8-fade-45b9-b7c9-02dc2dd17f5b";
		public const string BundleName = "worldmap";

        private static WorldMapGameData s_empty;
        /// <summary>
        /// Lazily created once and then shared by every reference whose lookup fails.
        /// </summary>
        public static WorldMapGameData Empty {
            get {
                if ( s_empty == null ) {
                    s_empty = new WorldMapGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public WorldMapComponent WorldMapComponent { get; private set; }
        public string SceneName { get { return WorldMapComponent.SceneName; } }
        public RectData TotalBounds { get { return WorldMapComponent.TotalBounds; } }
        public WorldMapSizeStep[] AreaMapStages { get { return WorldMapComponent.AreaMapStages; } }

        public override void AssignComponentLinks() {
            base.AssignComponentLinks();
            // A missing component becomes null through the as cast and is replaced by the empty
            // component, so the three pass-through properties have an object to read once links
            // are assigned.
            WorldMapComponent = GetComponent( typeof( WorldMapComponent ) ) as WorldMapComponent;
            if ( WorldMapComponent == null ) {
                WorldMapComponent = Game.GameData.WorldMapComponent.Empty;
            }
        }
	}

	[Serializable]
    public class WorldMapGameDataReference : Onyx.GameDataReference {

		private WorldMapGameData m_data;

        /// <summary>
        /// Shared static list holding the one accepted type ID, taken from the data class constant.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
            new Guid(WorldMapGameData.DataTypeID),
        };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public WorldMapGameData Data {
            get {
                if ( m_data == null ) {
                    AssignReference();
                }
                return m_data;
            }
        }

        public override void AssignReference() {
            base.AssignReference();
            // The as cast yields null both for an unknown ID and for a different object type, and
            // both cases fall back to the empty world map.
            m_data = ResourceManager.GetGameDataObject( ID ) as WorldMapGameData;
            if ( m_data == null ) {
                m_data = WorldMapGameData.Empty;
                // clear out invalid references while playing
                if ( UnityEngine.Application.isPlaying ) {
                    // Cleared only during play, so outside play mode the unresolved ID remains in
                    // the serialized data.
                    ID = Guid.Empty;
                }
            }
        }

        public WorldMapComponent WorldMapComponent {
            get {
                // Checks the cache directly. After AssignReference, m_data is at least the empty
                // world map, so the following read has an object.
                if ( m_data != null ) { return m_data.WorldMapComponent; }
                AssignReference();
                return m_data.WorldMapComponent;
            }
        }
        /// <summary>
        /// Each property reads through the component property, so a first access also performs the
        /// lookup.
        /// </summary>
        public string SceneName { get { return WorldMapComponent.SceneName; } }
        public RectData TotalBounds { get { return WorldMapComponent.TotalBounds; } }
        public WorldMapSizeStep[] AreaMapStages { get { return WorldMapComponent.AreaMapStages; } }
	}
}
