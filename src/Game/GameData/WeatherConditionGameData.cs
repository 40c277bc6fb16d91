/*
 * Describes one weather condition as seven separate components: general flags, temperature, wind,
 * clouds, precipitation, air conditions and lightning. AssignComponentLinks looks up each
 * component on its own. It puts that component type's Empty instance in place of any that is
 * missing, so a record with only some components still answers every property. The properties are
 * thin forwards, most of them pairing a category enum with a float for the same aspect, and they
 * rely on AssignComponentLinks having run first.
 */
using Onyx;

namespace Game.GameData
{
    public class WeatherConditionGameData : GameDataObject
    {
        public const string DataTypeID = "c7d3e702-2b36-4870-87ec-670ccaa5210a";
        public const string BundleName = "global";

        /// <summary>
        /// All seven component properties are null until AssignComponentLinks runs, and never null
        /// afterwards.
        /// </summary>
        public GeneralWeatherConditionComponent GeneralWeatherConditionComponent { get; private set; }
        
        public TemperatureComponent TemperatureComponent { get; private set; }
        
        public WindComponent WindComponent { get; private set; }
        
        public CloudinessComponent CloudinessComponent { get; private set; }
        
        public PrecipitationComponent PrecipitationComponent { get; private set; }
        
        public AirConditionsComponent AirConditionsComponent { get; private set; }
        
        public LightningComponent LightningComponent { get; private set; }
        
        /// <summary>
        /// The only value read from GeneralWeatherConditionComponent.
        /// </summary>
        public bool IsTreacherous
        {
            get
            {
                return GeneralWeatherConditionComponent.IsTreacherous;
            }
        }
        /// <summary>
        /// Temperature is given both as a category and as a float. The two are stored separately,
        /// and nothing here keeps them consistent with each other.
        /// </summary>
        public TemperatureType TemperatureType
        {
            get
            {
                return TemperatureComponent.TemperatureType;
            }
        }
        public float Temperature
        {
            get
            {
                return TemperatureComponent.Temperature;
            }
        }
        /// <summary>
        /// Wind carries two enums and three floats. Its direction is given both as
        /// WindDirectionType and as the float WindDirection.
        /// </summary>
        public WeatherStrengthType WindStrengthType
        {
            get
            {
                return WindComponent.WindStrengthType;
            }
        }
        public WindDirectionType WindDirectionType
        {
            get
            {
                return WindComponent.WindDirectionType;
            }
        }
        public float WindDirection
        {
            get
            {
                return WindComponent.WindDirection;
            }
        }
        public float WindStrength
        {
            get
            {
                return WindComponent.WindStrength;
            }
        }
        public float WindTurbulence
        {
            get
            {
                return WindComponent.WindTurbulence;
            }
        }
        /// <summary>
        /// Cloud, precipitation and air condition strengths use the same WeatherStrengthType as
        /// wind, each alongside its own float.
        /// </summary>
        public WeatherStrengthType CloudStrength
        {
            get
            {
                return CloudinessComponent.CloudStrength;
            }
        }
        public float CloudDensity
        {
            get
            {
                return CloudinessComponent.CloudDensity;
            }
        }
        public CloudSpeedType CloudSpeedType
        {
            get
            {
                return CloudinessComponent.CloudSpeedType;
            }
        }
        public float CloudSpeed
        {
            get
            {
                return CloudinessComponent.CloudSpeed;
            }
        }
        public PrecipitationType PrecipitationType
        {
            get
            {
                return PrecipitationComponent.PrecipitationType;
            }
        }
        public WeatherStrengthType PrecipitationStrengthType
        {
            get
            {
                return PrecipitationComponent.PrecipitationStrengthType;
            }
        }
        public float PrecipitationStrength
        {
            get
            {
                return PrecipitationComponent.PrecipitationStrength;
            }
        }
        public AirConditionType AirConditionType
        {
            get
            {
                return AirConditionsComponent.AirConditionType;
            }
        }
        public WeatherStrengthType AirConditionStrengthType
        {
            get
            {
                return AirConditionsComponent.AirConditionStrengthType;
            }
        }
        /// <summary>
        /// The name here is AirConditionsStrength, plural, while the strength type is
        /// AirConditionStrengthType.
        /// </summary>
        public float AirConditionsStrength
        {
            get
            {
                return AirConditionsComponent.AirConditionsStrength;
            }
        }
        public LightningType LightningType
        {
            get
            {
                return LightningComponent.LightningType;
            }
        }
        public DistanceType LightningDistance
        {
            get
            {
                return LightningComponent.LightningDistance;
            }
        }
        /// <summary>
        /// Lightning strength uses WeatherSettingsStrengthType rather than the WeatherStrengthType
        /// of the other components, and lightning has no float value.
        /// </summary>
        public WeatherSettingsStrengthType LightningStrengthType
        {
            get
            {
                return LightningComponent.LightningStrengthType;
            }
        }
        
        /// <summary>
        /// Each component is handled on its own. For example, a record without a wind component
        /// gets WindComponent.Empty, while the other six keep their real data.
        /// </summary>
        public override void AssignComponentLinks()
        {
            // Base links run before the seven lookups.
            base.AssignComponentLinks();

            this.GeneralWeatherConditionComponent = GetComponent(typeof(GeneralWeatherConditionComponent)) as GeneralWeatherConditionComponent;
            if (this.GeneralWeatherConditionComponent == null)
            {
                this.GeneralWeatherConditionComponent = GeneralWeatherConditionComponent.Empty;
            }

            this.TemperatureComponent = GetComponent(typeof(TemperatureComponent)) as TemperatureComponent;
            if (this.TemperatureComponent == null)
            {
                this.TemperatureComponent = TemperatureComponent.Empty;
            }

            this.WindComponent = GetComponent(typeof(WindComponent)) as WindComponent;
            if (this.WindComponent == null)
            {
                this.WindComponent = WindComponent.Empty;
            }

            this.CloudinessComponent = GetComponent(typeof(CloudinessComponent)) as CloudinessComponent;
            if (this.CloudinessComponent == null)
            {
                this.CloudinessComponent = CloudinessComponent.Empty;
            }

            this.PrecipitationComponent = GetComponent(typeof(PrecipitationComponent)) as PrecipitationComponent;
            if (this.PrecipitationComponent == null)
            {
                this.PrecipitationComponent = PrecipitationComponent.Empty;
            }

            this.AirConditionsComponent = GetComponent(typeof(AirConditionsComponent)) as AirConditionsComponent;
            if (this.AirConditionsComponent == null)
            {
                this.AirConditionsComponent = AirConditionsComponent.Empty;
            }

            this.LightningComponent = GetComponent(typeof(LightningComponent)) as LightningComponent;
            if (this.LightningComponent == null)
            {
                this.LightningComponent = LightningComponent.Empty;
            }

        }
        static WeatherConditionGameData s_empty;
        /// <summary>
        /// Shared placeholder with no components of its own, built once and set up with
        /// InitEmptyGameDataObject; 'new' gives callers this subclass type.
        /// </summary>
        public new static WeatherConditionGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeatherConditionGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }




    }
}
