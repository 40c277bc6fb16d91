/*
 * Lets a serialized field name one weather-condition data object by GUID and resolves it on first
 * use through the resource manager, caching the result in a private field. The lookup happens in
 * AssignReference, and every accessor falls back to it when nothing is cached, so callers need no
 * separate setup call. A missing or wrongly typed object is replaced by the shared empty
 * weather-condition object, and during play the stored ID is also cleared. The component
 * properties, and the flat convenience properties built on them, all read through that cached
 * object.
 */
using System;
using UnityEngine;

namespace Game.GameData {
	[Serializable]
    public class WeatherConditionGameDataReference : Onyx.GameDataReference {

		/// <summary>
		/// Result of the last lookup. It is null until AssignReference runs and non-null
		/// afterwards, because a failed lookup stores the empty object instead.
		/// </summary>
		private WeatherConditionGameData m_data;

        /// <summary>
        /// Static, so one array serves every reference instance, and GetDataTypes returns that same
        /// array rather than a copy.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
            new Guid("c7d3e702-2b36-4870-87ec-670ccaa5210a"),
        };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        /// <summary>
        /// Going through Data means a request from the base class also triggers the lazy lookup
        /// when nothing is cached yet.
        /// </summary>
        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public WeatherConditionGameData Data {
            get {
                if ( m_data == null ) {
                    AssignReference();
                }
                return m_data;
            }
        }

        /// <summary>
        /// The base step runs first, then the ID is looked up. The as cast yields null both when
        /// nothing matches the ID and when the object is of another type, and both cases take the
        /// fallback below.
        /// </summary>
        public override void AssignReference() {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject( ID ) as WeatherConditionGameData;
            if ( m_data == null ) {
                m_data = WeatherConditionGameData.Empty;
                // clear out invalid references while playing
                if ( Application.isPlaying ) {
                    // The ID is cleared only while the application is playing, so outside play
                    // mode the unresolved ID stays in the serialized data.
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Each component property checks the cache itself rather than going through Data. After
        /// AssignReference, m_data holds at least the empty object, so the second read never
        /// dereferences a null m_data.
        /// </summary>
        public GeneralWeatherConditionComponent GeneralWeatherConditionComponent {
            get {
                if ( m_data != null ) { return m_data.GeneralWeatherConditionComponent; }
                AssignReference();
                return m_data.GeneralWeatherConditionComponent;
            }
        }
        public TemperatureComponent TemperatureComponent {
            get {
                if ( m_data != null ) { return m_data.TemperatureComponent; }
                AssignReference();
                return m_data.TemperatureComponent;
            }
        }
        public WindComponent WindComponent {
            get {
                if ( m_data != null ) { return m_data.WindComponent; }
                AssignReference();
                return m_data.WindComponent;
            }
        }
        public CloudinessComponent CloudinessComponent {
            get {
                if ( m_data != null ) { return m_data.CloudinessComponent; }
                AssignReference();
                return m_data.CloudinessComponent;
            }
        }
        public PrecipitationComponent PrecipitationComponent {
            get {
                if ( m_data != null ) { return m_data.PrecipitationComponent; }
                AssignReference();
                return m_data.PrecipitationComponent;
            }
        }
        public AirConditionsComponent AirConditionsComponent {
            get {
                if ( m_data != null ) { return m_data.AirConditionsComponent; }
                AssignReference();
                return m_data.AirConditionsComponent;
            }
        }
        public LightningComponent LightningComponent {
            get {
                if ( m_data != null ) { return m_data.LightningComponent; }
                AssignReference();
                return m_data.LightningComponent;
            }
        }

        // convenience functions

        public bool IsTreacherous { get { return GeneralWeatherConditionComponent.IsTreacherous; } }
        /// <summary>
        /// Every convenience property re-reads its component property on each call, so it also
        /// resolves the reference lazily. After a failed lookup, the values come from the empty
        /// object's components.
        /// </summary>
        public TemperatureType TemperatureType { get { return TemperatureComponent.TemperatureType; } }
        public float Temperature { get { return TemperatureComponent.Temperature; } }
        public WeatherStrengthType WindStrengthType { get { return WindComponent.WindStrengthType; } }
        public WindDirectionType WindDirectionType { get { return WindComponent.WindDirectionType; } }
        public float WindDirection { get { return WindComponent.WindDirection; } }
        public float WindStrength { get { return WindComponent.WindStrength; } }
        public float WindTurbulence { get { return WindComponent.WindTurbulence; } }
        public WeatherStrengthType CloudStrength { get { return CloudinessComponent.CloudStrength; } }
        public float CloudDensity { get { return CloudinessComponent.CloudDensity; } }
        public CloudSpeedType CloudSpeedType { get { return CloudinessComponent.CloudSpeedType; } }
        public float CloudSpeed { get { return CloudinessComponent.CloudSpeed; } }
        public PrecipitationType PrecipitationType { get { return PrecipitationComponent.PrecipitationType; } }
        public WeatherStrengthType PrecipitationStrengthType { get { return PrecipitationComponent.PrecipitationStrengthType; } }
        public float PrecipitationStrength { get { return PrecipitationComponent.PrecipitationStrength; } }
        public AirConditionType AirConditionType { get { return AirConditionsComponent.AirConditionType; } }
        public WeatherStrengthType AirConditionStrengthType { get { return AirConditionsComponent.AirConditionStrengthType; } }
        public float AirConditionsStrength { get { return AirConditionsComponent.AirConditionsStrength; } }
        public LightningType LightningType { get { return LightningComponent.LightningType; } }
        public DistanceType LightningDistance { get { return LightningComponent.LightningDistance; } }
        public WeatherSettingsStrengthType LightningStrengthType { get { return LightningComponent.LightningStrengthType; } }
	}
}
