/*
 * Picks and blends colour grading lookup tables, tint colour and light intensity from the world
 * clock each frame, and holds the result for shaders and other scripts. OnyxStart caches the
 * shader property IDs and initialises the four ColorGradeLUT components. OnyxUpdate turns the
 * world time into an hour and chooses two LUTs plus a fade factor, and SetGlobalShaderProperties
 * publishes that state. The current tint, intensity and light colour are exposed read-only, and
 * the component registers itself with the weather effects while enabled.
 */
using Game.GameData;
using UnityEngine;

namespace Game
{
    public class DayNightRender : Onyx.SingletonBehavior<DayNightRender>
    {
        /// <summary>
        /// Each of these four objects must carry a ColorGradeLUT; OnyxUpdate reads converted3DLut
        /// from whichever two the current hour selects.
        /// </summary>
        public GameObject colorGradeObjectDay;
        public GameObject colorGradeObjectDusk;
        public GameObject colorGradeObjectNight;
        public GameObject colorGradeObjectDawn;

        /// <summary>
        /// Length in hours of a whole transition, capped in OnyxUpdate by the gap between the day
        /// and night start hours; half of it falls before each start hour and half after.
        /// </summary>
        public float duskDawnTransitionTime = 1.0f;

        public Color lightColorDay = Color.white;
        public Color lightColorDusk = Color.white;
        public Color lightColorNight = Color.white;
        public Color lightColorDawn = Color.white;

        private Color m_currentTintColor = Color.white;

        public float lightIntensityDay = 1.6f;
        public float lightIntensityDusk = 1.0f;
        public float lightIntensityNight = 1.2f;
        public float lightIntensityDawn = 1.0f;

        private float twentyFourHourTime = 12.0f;

        /// <summary>
        /// Holds 0.8 until the first OnyxUpdate overwrites it.
        /// </summary>
        private float m_currentLightIntensity = 0.8f;

        /// <summary>
        /// x and y are a LUT scale and half-texel offset, z is the fade from m_lut0 to m_lut1, and
        /// w is always zero.
        /// </summary>
        private Vector4 m_controlParameters;

        /// <summary>
        /// Shader property IDs; they stay -1 until OnyxStart fills them in.
        /// </summary>
        private int m_Game_DayNight_Parameters = -1;
        private int m_Game_DayNight_TintColor = -1;
        private int m_Game_DayNight_ColorLut0 = -1;
        private int m_Game_DayNight_ColorLut1 = -1;

        private Texture3D m_lut0;  // first color grading lookup table
        private Texture3D m_lut1;  // second color grading lookup table

        private ColorGradeLUT colorGradeDay;
        private ColorGradeLUT colorGradeDusk;
        private ColorGradeLUT colorGradeNight;
        private ColorGradeLUT colorGradeDawn;

        private Color m_currentLightColor;
        public Color CurrentLightColor
        {
            get { return m_currentLightColor; }
        }

        public Color CurrentTintColor
        {
            get { return m_currentTintColor; }
        }

        public float CurrentIntensity
        {
            get { return m_currentLightIntensity; }
        }

        private Vector3 m_currentLightColorHSV;

        /// <summary>
        /// True only when all four grading objects are assigned, which is what lets every branch of
        /// OnyxUpdate find its LUTs.
        /// </summary>
        public bool IsValid()
        {
            if (null != colorGradeObjectDay &&
                null != colorGradeObjectDusk &&
                null != colorGradeObjectNight &&
                null != colorGradeObjectDawn)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_Game_DayNight_Parameters = Shader.PropertyToID("Game_DayNight_Parameters");
            m_Game_DayNight_TintColor = Shader.PropertyToID("Game_DayNight_TintColor");
            m_Game_DayNight_ColorLut0 = Shader.PropertyToID("Game_DayNight_ColorLut0");
            m_Game_DayNight_ColorLut1 = Shader.PropertyToID("Game_DayNight_ColorLut1");

            // Each LUT is initialised once here; a missing object leaves its ColorGradeLUT field
            // null.
            if (null != colorGradeObjectDay)
            {
                colorGradeDay = colorGradeObjectDay.GetComponent<ColorGradeLUT>();
                colorGradeDay.Initialize();
            }

            if (null != colorGradeObjectDusk)
            {
                colorGradeDusk = colorGradeObjectDusk.GetComponent<ColorGradeLUT>();
                colorGradeDusk.Initialize();
            }

            if (null != colorGradeObjectNight)
            {
                colorGradeNight = colorGradeObjectNight.GetComponent<ColorGradeLUT>();
                colorGradeNight.Initialize();
            }

            if (null != colorGradeObjectDawn)
            {
                colorGradeDawn = colorGradeObjectDawn.GetComponent<ColorGradeLUT>();
                colorGradeDawn.Initialize();
            }

            m_controlParameters = new Vector4();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (WeatherManager.Instance.WeatherEffects)
            {
                WeatherManager.Instance.WeatherEffects.RegisterSceneColorLevels(this);
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // The manager itself is tested too, since a destroyed Unity object compares as false.
            if (WeatherManager.Instance && WeatherManager.Instance.WeatherEffects)
            {
                WeatherManager.Instance.WeatherEffects.UnregisterSceneColorLevels(this);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (!IsValid())
            {
                return;
            }

            // Scales the seconds elapsed today to hours and wraps the result into [0, 24); for
            // example, 48600 seconds gives 48600 / 97200 * 24 = 12.
            twentyFourHourTime = WorldTime.Instance.TotalSecondsToday / 97200f * 24f;
            twentyFourHourTime = Mathf.Repeat(twentyFourHourTime, 24f);

            float currentFadeValue = 0f;
            Color currentLutColor0 = Color.white;
            Color currentLutColor1 = Color.white;
            float lutIntensity0 = lightIntensityDay;
            float lutIntensity1 = lightIntensityDay;

            float daytimeStartTime = WorldTimeSettingsGameData.Instance.DaytimeStartHour;
            float nighttimeStartTime = WorldTimeSettingsGameData.Instance.NighttimeStartHour;
            // Caps the transition so it can't exceed the gap between the two start hours; with day
            // at 6, night at 20 and a 1-hour setting this is min(1, min(14, 13)) = 1, so each
            // half-fade lasts 0.5 h.
            float totalTransitionTime = Mathf.Min(duskDawnTransitionTime, Mathf.Min(Mathf.Abs(daytimeStartTime - nighttimeStartTime), Mathf.Abs(daytimeStartTime + 27f - nighttimeStartTime)));
            float halfTransitionTime = totalTransitionTime * 0.5f;

            // The chain assumes daytime starts before nighttime and walks the day in order: night,
            // night to dawn, dawn to day, day, day to dusk, dusk to night, night. If the half
            // transition is zero, the fade ranges are empty, so no branch divides by it.
            if (twentyFourHourTime < daytimeStartTime - halfTransitionTime)
            {
                // deep night macro block
                m_lut0 = colorGradeNight.converted3DLut;
                m_lut1 = colorGradeNight.converted3DLut;

                currentLutColor0 = lightColorNight;
                currentLutColor1 = lightColorNight;

                lutIntensity0 = lightIntensityNight;
                lutIntensity1 = lightIntensityNight;

                currentFadeValue = 0.0f;
            }
            else if (twentyFourHourTime < daytimeStartTime) // night to dawn
            {
                m_lut0 = colorGradeNight.converted3DLut;
                m_lut1 = colorGradeDawn.converted3DLut;

                currentLutColor0 = lightColorNight;
                currentLutColor1 = lightColorDawn;

                lutIntensity0 = lightIntensityNight;
                lutIntensity1 = lightIntensityDawn;

                // The fade runs from 0 to 1 across the half transition before daytime start; at
                // 5.75 with day at 6 and a half of 0.5 it is (5.75 - 5.5) / 0.5 = 0.5, an even
                // blend of night and dawn.
                currentFadeValue = Mathf.Clamp01((twentyFourHourTime - (daytimeStartTime - halfTransitionTime)) / halfTransitionTime);
            }
            else if (twentyFourHourTime < daytimeStartTime + halfTransitionTime) // dawn to day
            {
                m_lut0 = colorGradeDawn.converted3DLut;
                m_lut1 = colorGradeDay.converted3DLut;

                currentLutColor0 = lightColorDawn;
                currentLutColor1 = lightColorDay;

                lutIntensity0 = lightIntensityDawn;
                lutIntensity1 = lightIntensityDay;

                // Carries on from the dawn LUT at the start hour to full day half a transition
                // later.
                currentFadeValue = Mathf.Clamp01((twentyFourHourTime - daytimeStartTime) / halfTransitionTime);
            }
            else if (twentyFourHourTime < nighttimeStartTime - halfTransitionTime)
            {
                // daytime block
                m_lut0 = colorGradeDay.converted3DLut;
                m_lut1 = colorGradeDay.converted3DLut;

                currentLutColor0 = lightColorDay;
                currentLutColor1 = lightColorDay;

                lutIntensity0 = lightIntensityDay;
                lutIntensity1 = lightIntensityDay;

                currentFadeValue = 0.0f;
            }
            else if (twentyFourHourTime < nighttimeStartTime) // day to dusk
            {
                m_lut0 = colorGradeDay.converted3DLut;
                m_lut1 = colorGradeDusk.converted3DLut;

                currentLutColor0 = lightColorDay;
                currentLutColor1 = lightColorDusk;

                lutIntensity0 = lightIntensityDay;
                lutIntensity1 = lightIntensityDusk;

                currentFadeValue = Mathf.Clamp01((twentyFourHourTime - (nighttimeStartTime - halfTransitionTime)) / halfTransitionTime);
            }
            else if (twentyFourHourTime < nighttimeStartTime + halfTransitionTime) // dusk to night
            {
                m_lut0 = colorGradeDusk.converted3DLut;
                m_lut1 = colorGradeNight.converted3DLut;

                currentLutColor0 = lightColorDusk;
                currentLutColor1 = lightColorNight;

                lutIntensity0 = lightIntensityDusk;
                lutIntensity1 = lightIntensityNight;

                currentFadeValue = Mathf.Clamp01((twentyFourHourTime - nighttimeStartTime) / halfTransitionTime);
            }
            else
            {
                m_lut0 = colorGradeNight.converted3DLut;
                m_lut1 = colorGradeNight.converted3DLut;

                currentLutColor0 = lightColorNight;
                currentLutColor1 = lightColorNight;

                lutIntensity0 = lightIntensityNight;
                lutIntensity1 = lightIntensityNight;

                currentFadeValue = 0f;
            }

            // Only the first LUT's width is read, so both tables are taken to be the same size;
            // the wrap mode is forced to Clamp every frame.
            int width = m_lut0.width;
            m_lut0.wrapMode = TextureWrapMode.Clamp;
            m_lut1.wrapMode = TextureWrapMode.Clamp;

            // The scale and offset map 0 and 1 onto the centres of the end texels: for width 16, x
            // = 15/16 and y = 1/32, giving 1/32 and 31/32.
            m_controlParameters.x = (width - 1) / (1.0f * width);
            m_controlParameters.y = 1.0f / (2.0f * width);
            m_controlParameters.z = currentFadeValue;
            m_controlParameters.w = 0f;

            // Tint and intensity use the same fade as the LUTs, so colour grading and lighting
            // change together.
            m_currentTintColor = Color.Lerp(currentLutColor0, currentLutColor1, currentFadeValue);
            m_currentLightIntensity = Mathf.Lerp(lutIntensity0, lutIntensity1, currentFadeValue);

            // The light colour keeps the tint's hue and saturation but takes the blended intensity
            // as its HSV value.
            ColorSpace.RGBtoHSV(m_currentTintColor, out m_currentLightColorHSV);
            m_currentLightColorHSV.z = m_currentLightIntensity;
            ColorSpace.HSVtoRGB(m_currentLightColorHSV, out m_currentLightColor);

        }

        /// <summary>
        /// Pushes the state from the latest OnyxUpdate to global shader properties; if called
        /// before the first update, both textures are still null.
        /// </summary>
        public void SetGlobalShaderProperties()
        {
            ResourceManager.SetGlobalShaderVector(m_Game_DayNight_Parameters, m_controlParameters);
            ResourceManager.SetGlobalShaderColor(m_Game_DayNight_TintColor, m_currentTintColor);
            ResourceManager.SetGlobalShaderTexture(m_Game_DayNight_ColorLut0, m_lut0);
            ResourceManager.SetGlobalShaderTexture(m_Game_DayNight_ColorLut1, m_lut1);
        }
    }
}
