/*
 * Defines the world calendar as constants and derives per-day, per-hour and per-year lengths from
 * them. Year length is the lazily cached sum of MonthLayout. Key times of day are computed from
 * the daytime and nighttime start hours in the WorldTimeSettingsGameData singleton. The names of
 * those key times come from GuiStringTable.
 */
using System;
using Game.GameData;

namespace Game
{
    public static class WorldTimeSettings
    {
        public const int ZeroYear = 2800;

        public const int SecondsPerMinute = 60;
        public const int MinutesPerHour = 60;
        /// <summary>
        /// With 27 hours per day, SecondsPerDay is 27 × 60 × 60 = 97200, and SecondsPerHour is
        /// 3600.
        /// </summary>
        public const int HoursPerDay = 27;
        public const int DaysPerMonth = 20;
        public const int MonthsPerYear = 16;

        public const int SecondsPerDay = HoursPerDay * MinutesPerHour * SecondsPerMinute;
        public const int SecondsPerHour = MinutesPerHour * SecondsPerMinute;

        /// <summary>
        /// These entries sum to 334 days. The sixteen 20s match MonthsPerYear × DaysPerMonth = 320,
        /// and the remaining entries add 14. SecondsPerYear is therefore 334 × 97200 = 32,464,800,
        /// which still fits in an int.
        /// </summary>
        public static readonly int[] MonthLayout =
        {
            1, 20, 20, 3, 20, 20, 20, 20, 3, 20, 20, 1, 20, 20, 3, 20, 20, 20, 20, 3, 20, 20
        };

        private static int s_DaysPerYear = 0;

        public static int SecondsPerYear
        {
            get { return DaysPerYear * SecondsPerDay; }
        }

        public static int DaysPerYear
        {
            get
            {
                // Zero means not yet computed. The sum runs on first access and is then reused,
                // and resetting the field to 0 first keeps the sum from being added on top of a
                // stale value.
                if (s_DaysPerYear <= 0)
                {
                    s_DaysPerYear = 0;
                    foreach (var m in MonthLayout)
                    {
                        s_DaysPerYear += m;
                    }
                }
                return s_DaysPerYear;
            }
        }

        public static WorldTimeSettingsGameData GameData
        {
            get { return WorldTimeSettingsGameData.Instance; }
        }

        //Short-hand convenience methods

        public static WorldTimeSettingsComponent TimeComponent
        {
            get { return GameData.WorldTimeSettingsComponent; }
        }

        public static int GetHourOfKeyTime(KeyTimeOfDay keyTime)
        {
            switch (keyTime)
            {
                case KeyTimeOfDay.Dawn:     return GameData.DaytimeStartHour;
                case KeyTimeOfDay.Noon:
                    // Noon is the midpoint of the daytime span, using integer division. With day 6
                    // and night 21 this gives (21+6)/2 = 13. If night starts before day, e.g. day
                    // 20 and night 5, daytime wraps past midnight, giving (27+5+20)/2 % 27 = 26.
                    if (GameData.NighttimeStartHour > GameData.DaytimeStartHour)
                    {
                        return (GameData.NighttimeStartHour + GameData.DaytimeStartHour) / 2;
                    }
                    else
                    {
                        return ((HoursPerDay + GameData.NighttimeStartHour + GameData.DaytimeStartHour) / 2) % HoursPerDay;
                    }
                case KeyTimeOfDay.Sunset:   return GameData.NighttimeStartHour;
                case KeyTimeOfDay.Midnight:
                    // Midnight is the midpoint of the nighttime span. With day 6 and night 21 this
                    // gives (27+21+6)/2 % 27 = 0. With day 20 and night 5 it gives (5+20)/2 = 12.
                    if (GameData.NighttimeStartHour > GameData.DaytimeStartHour)
                    {
                        return ((HoursPerDay + GameData.NighttimeStartHour + GameData.DaytimeStartHour) / 2) % HoursPerDay;
                    }
                    else
                    {
                        return (GameData.NighttimeStartHour + GameData.DaytimeStartHour) / 2;
                    }
                // Any enum value not handled above throws rather than returning an hour.
                default:                    throw new NotImplementedException();
            }
        }

        public static string GetNameOfKeyTime(KeyTimeOfDay keyTime)
        {
            return GuiStringTable.GetText(GetNameIdOfKeyTime(keyTime));
        }

        /// <summary>
        /// These are string-table ids resolved by GetNameOfKeyTime through GuiStringTable.GetText.
        /// </summary>
        public static int GetNameIdOfKeyTime(KeyTimeOfDay keyTime)
        {
            switch (keyTime)
            {
                case KeyTimeOfDay.Dawn:     return 2884;
                case KeyTimeOfDay.Noon:     return 2581;
                case KeyTimeOfDay.Sunset:   return 2885;
                case KeyTimeOfDay.Midnight: return 2578;
                default:                    throw new NotImplementedException();
            }
        }
    } //end class WorldTimeSettings
} //end namespace Game
