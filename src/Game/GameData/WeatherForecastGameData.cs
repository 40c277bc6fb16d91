/*
 * Pairs a weather-forecast data object with a serializable reference that resolves a GUID to such
 * an object on first use. The data object exposes one forecast component and that component's list
 * of random weather patterns, linking the component in AssignComponentLinks. If no such component
 * is attached, it substitutes the component's empty instance. When lookup fails, the reference
 * substitutes the shared empty data object and clears its ID during play.
 */
using System;

namespace Game.GameData {

	public class WeatherForecastGameData : Onyx.GameDataObject {
		public const string DataTypeID = "68068462-07d5-408a-84f3-50e451978709";
		public const string BundleName = "global";

        private static WeatherForecastGameData s_empty;
        /// <summary>
        /// Created on first access and then shared, so every failed reference lookup yields this
        /// same instance.
        /// </summary>
        public static WeatherForecastGameData Empty {
            get {
                if ( s_empty == null ) {
                    s_empty = new WeatherForecastGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public WeatherForecastComponent WeatherForecastComponent { get; private set; }
        public RandomWeatherPattern[] WeatherPatterns { get { return WeatherForecastComponent.WeatherPatterns; } }

        public override void AssignComponentLinks() {
            base.AssignComponentLinks();
            // The as cast turns a missing component into null. The check below then swaps in the
            // empty component, so once links are assigned, WeatherPatterns has a component to read
            // from.
            WeatherForecastComponent = GetComponent( typeof( WeatherForecastComponent ) ) as WeatherForecastComponent;
            if ( WeatherForecastComponent == null ) {
                WeatherForecastComponent = Game.GameData.WeatherForecastComponent.Empty;
            }
        }
	}

	[Serializable]
    public class WeatherForecastGameDataReference : Onyx.GameDataReference {

		private WeatherForecastGameData m_data;

        /// <summary>
        /// Built from the data class's DataTypeID constant, so the accepted type follows that
        /// constant.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
            new Guid(WeatherForecastGameData.DataTypeID),
        };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public WeatherForecastGameData Data {
            get {
                if ( m_data == null ) {
                    AssignReference();
                }
                return m_data;
            }
        }

        public override void AssignReference() {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject( ID ) as WeatherForecastGameData;
            // Covers both an unknown ID and an object of another type, since the as cast returns
            // null for either.
            if ( m_data == null ) {
                m_data = WeatherForecastGameData.Empty;
                // clear out invalid references while playing
                if ( UnityEngine.Application.isPlaying ) {
                    ID = Guid.Empty;
                }
            }
        }

        public WeatherForecastComponent WeatherForecastComponent {
            get {
                if ( m_data != null ) { return m_data.WeatherForecastComponent; }
                AssignReference();
                return m_data.WeatherForecastComponent;
            }
        }
        /// <summary>
        /// Reads through the component property, so the first use triggers the lookup. After a
        /// failed lookup, the patterns come from the empty object.
        /// </summary>
        public RandomWeatherPattern[] WeatherPatterns { get { return WeatherForecastComponent.WeatherPatterns; } }
	}
}
