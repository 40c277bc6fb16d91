/*
 * Exposes world-time settings by forwarding every value to a WorldTimeSettingsComponent: the
 * game-to-real-time ratio, start time, day and night start hours, and calendar names.
 * AssignComponentLinks attaches that component, or the shared Empty component when none is found,
 * and it must run before any forwarding getter is read. Instance lazily fetches the first loaded
 * settings object from ResourceManager. WorldTimeSettingsGameDataReference resolves an ID to a
 * settings object on first use, caches it, and forwards the same values through it.
 */
using System;

namespace Game.GameData
{
    public class WorldTimeSettingsGameData : Onyx.GameDataObject
    {
        public const string DataTypeID = "eb7dcc08-661d-4471-ad59-531adbfb924b";
        public const string BundleName = "global";

        /// <summary>
        /// Both statics are created lazily on first access and then shared by every caller.
        /// </summary>
        private static WorldTimeSettingsGameData s_empty = null;
        private static WorldTimeSettingsGameData s_instance = null;

        public WorldTimeSettingsGameData() :
            base()
        {
        }

        public static WorldTimeSettingsGameData Empty
        {
            get
            {
                // The empty object is built once and set up through InitEmptyGameDataObject, so
                // code that falls back to Empty gets an object instead of null.
                if (s_empty == null)
                {
                    s_empty = new WorldTimeSettingsGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public static WorldTimeSettingsGameData Instance
        {
            get
            {
                // If ResourceManager returns null, s_instance stays null and the lookup runs again
                // on the next access.
                if (s_instance == null)
                {
                    s_instance = ResourceManager.GetFirstGameDataObject<WorldTimeSettingsGameData>();
                }
                return s_instance;
            }
        }
        
        public WorldTimeSettingsComponent WorldTimeSettingsComponent
        {
            get;
            private set;
        }
        
        public float GameToRealTimeRatio
        {
            get
            {
                // This getter and the ones below dereference the component, so
                // AssignComponentLinks must have run first; after it, a missing component has been
                // replaced with the component type's Empty.
                return this.WorldTimeSettingsComponent.GameToRealTimeRatio;
            }
        }
        
        public GameDateTime StartTime
        {
            get
            {
                return this.WorldTimeSettingsComponent.StartTime;
            }
        }
        
        public int DaytimeStartHour
        {
            get
            {
                return this.WorldTimeSettingsComponent.DaytimeStartHour;
            }
        }
        
        public int NighttimeStartHour
        {
            get
            {
                return this.WorldTimeSettingsComponent.NighttimeStartHour;
            }
        }
        
        public int YearSuffix
        {
            get
            {
                return this.WorldTimeSettingsComponent.YearSuffix;
            }
        }
        public string GetYearSuffix()
        {
            return this.WorldTimeSettingsComponent.GetYearSuffix();
        }
        
        public string GetYearSuffix(Gender gender)
        {
            return this.WorldTimeSettingsComponent.GetYearSuffix(gender);
        }
        
        public FictionalLanguageText[] MonthTransitionNames
        {
            get
            {
                return this.WorldTimeSettingsComponent.MonthTransitionNames;
            }
        }
        
        public FictionalLanguageText[] NormalMonthNames
        {
            get
            {
                return this.WorldTimeSettingsComponent.NormalMonthNames;
            }
        }
        
        public FictionalLanguageText[] DayNames
        {
            get
            {
                return this.WorldTimeSettingsComponent.DayNames;
            }
        }
        
        public TimeOfDayStructure[] TimesOfDay
        {
            get
            {
                return this.WorldTimeSettingsComponent.TimesOfDay;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // GetComponent's result is cast with as, so a missing component or one of another type
            // yields null and leads to the Empty fallback below.
            this.WorldTimeSettingsComponent = (this.GetComponent(typeof(Game.GameData.WorldTimeSettingsComponent))) as Game.GameData.WorldTimeSettingsComponent;
            if (this.WorldTimeSettingsComponent == null)
            {
                this.WorldTimeSettingsComponent = Game.GameData.WorldTimeSettingsComponent.Empty;
            }
        }
    }
    
    [System.Serializable]
    public class WorldTimeSettingsGameDataReference : Onyx.GameDataReference
    {
        private WorldTimeSettingsGameData m_data = null;
        /// <summary>
        /// Built once for the type from DataTypeID; GetDataTypes hands back this same array on
        /// every call.
        /// </summary>
        static private System.Guid[] s_dataTypeIDs = new System.Guid[] {new System.Guid(Game.GameData.WorldTimeSettingsGameData.DataTypeID)};
        
        public override System.Guid[] GetDataTypes()
        {
            return WorldTimeSettingsGameDataReference.s_dataTypeIDs;
        }
        
        protected override Onyx.GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public WorldTimeSettingsGameData Data
        {
            get
            {
                // The cached object is reused; AssignReference runs only when nothing is cached
                // yet.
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
            // The lookup uses the current ID; a missing object or one of another type gives null.
            m_data = ResourceManager.GetGameDataObject(this.ID) as WorldTimeSettingsGameData;
            if (m_data == null)
            {
                m_data = WorldTimeSettingsGameData.Empty;
                // While the game is playing, an ID that failed to resolve is also cleared to
                // Guid.Empty; when not playing, the ID is kept.
                if (UnityEngine.Application.isPlaying)
                {
                    this.ID = System.Guid.Empty;
                }
            }
        }

        public Game.GameData.WorldTimeSettingsComponent WorldTimeSettingsComponent
        {
            get
            {
                // AssignReference leaves m_data set, to Empty at worst, so the read after it has
                // an object.
                if (m_data != null)
                {
                    return m_data.WorldTimeSettingsComponent;
                }
                this.AssignReference();
                return m_data.WorldTimeSettingsComponent;
            }
        }

        public float GameToRealTimeRatio
        {
            get
            {
                // Each forwarded value goes through the WorldTimeSettingsComponent property, which
                // resolves the reference on first use.
                return this.WorldTimeSettingsComponent.GameToRealTimeRatio;
            }
        }

        public Game.GameData.GameDateTime StartTime
        {
            get
            {
                return this.WorldTimeSettingsComponent.StartTime;
            }
        }

        public int DaytimeStartHour
        {
            get
            {
                return this.WorldTimeSettingsComponent.DaytimeStartHour;
            }
        }

        public int NighttimeStartHour
        {
            get
            {
                return this.WorldTimeSettingsComponent.NighttimeStartHour;
            }
        }

        public int YearSuffix
        {
            get
            {
                return this.WorldTimeSettingsComponent.YearSuffix;
            }
        }
        /// <summary>
        /// The year suffix text comes from the component; the gender overload passes the gender
        /// through for the lookup.
        /// </summary>
        public string GetYearSuffix()
        {
            return this.WorldTimeSettingsComponent.GetYearSuffix();
        }

        public string GetYearSuffix(Game.GameData.Gender gender)
        {
            return this.WorldTimeSettingsComponent.GetYearSuffix(gender);
        }

        public Game.GameData.FictionalLanguageText[] MonthTransitionNames
        {
            get
            {
                return this.WorldTimeSettingsComponent.MonthTransitionNames;
            }
        }

        public Game.GameData.FictionalLanguageText[] NormalMonthNames
        {
            get
            {
                return this.WorldTimeSettingsComponent.NormalMonthNames;
            }
        }

        public Game.GameData.FictionalLanguageText[] DayNames
        {
            get
            {
                return this.WorldTimeSettingsComponent.DayNames;
            }
        }

        public Game.GameData.TimeOfDayStructure[] TimesOfDay
        {
            get
            {
                return this.WorldTimeSettingsComponent.TimesOfDay;
            }
        }
    }
}
