/*
 * Holds a single weather pattern as game data and lets serialized fields point at it by GUID. The
 * data object links its one pattern component in AssignComponentLinks and falls back to that
 * component's empty instance when none is attached. The reference resolves its ID lazily on first
 * access and caches the result. It falls back to the shared empty data object when the lookup
 * fails, clearing the ID while playing.
 */
using System;

namespace Game.GameData {

	public class WeatherPatternGameData : Onyx.GameDataObject {
		public const string DataTypeID = "d91905fb-7181-4b8f-8c18-9bb1b5c0481e";
		public const string BundleName = "global";

        private static WeatherPatternGameData s_empty;
        /// <summary>
        /// Created on first access and then shared by every reference whose lookup fails.
        /// </summary>
        public static WeatherPatternGameData Empty {
            get {
                if ( s_empty == null ) {
                    s_empty = new WeatherPatternGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public WeatherPatternComponent WeatherPatternComponent { get; private set; }
        public WeatherPattern WeatherPattern { get { return WeatherPatternComponent.WeatherPattern; } }

        public override void AssignComponentLinks() {
            base.AssignComponentLinks();
            // A missing component becomes null through the as cast and is replaced by the empty
            // component, so WeatherPattern has an object to read once links are assigned.
            WeatherPatternComponent = GetComponent( typeof( WeatherPatternComponent ) ) as WeatherPatternComponent;
            if ( WeatherPatternComponent == null ) {
                WeatherPatternComponent = Game.GameData.WeatherPatternComponent.Empty;
            }
        }
	}

	[Serializable]
    public class WeatherPatternGameDataReference : Onyx.GameDataReference {

		private WeatherPatternGameData m_data;

        /// <summary>
        /// One accepted type, taken from the data class constant, and shared by all instances.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
            new Guid(WeatherPatternGameData.DataTypeID),
        };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public WeatherPatternGameData Data {
            get {
                if ( m_data == null ) {
                    AssignReference();
                }
                return m_data;
            }
        }

        public override void AssignReference() {
            base.AssignReference();
            // The as cast returns null both for an unknown ID and for an object of another type,
            // and both cases fall through to the empty object.
            m_data = ResourceManager.GetGameDataObject( ID ) as WeatherPatternGameData;
            if ( m_data == null ) {
                m_data = WeatherPatternGameData.Empty;
                // clear out invalid references while playing
                if ( UnityEngine.Application.isPlaying ) {
                    // Cleared only during play; outside play mode the unresolved ID stays in the
                    // serialized field.
                    ID = Guid.Empty;
                }
            }
        }

        public WeatherPatternComponent WeatherPatternComponent {
            get {
                if ( m_data != null ) { return m_data.WeatherPatternComponent; }
                AssignReference();
                return m_data.WeatherPatternComponent;
            }
        }
        /// <summary>
        /// Goes through the component property, so a first read resolves the reference. After a
        /// failed lookup, the pattern comes from the empty object.
        /// </summary>
        public WeatherPattern WeatherPattern { get { return WeatherPatternComponent.WeatherPattern; } }
	}
}
