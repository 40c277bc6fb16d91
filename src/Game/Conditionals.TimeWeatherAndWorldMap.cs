/*
 * Conditional functions that flow charts and targeting filters call through their attributes, each
 * answering a yes/no question about a character's effects or surroundings, the time of day,
 * schedules, weather or the world map. Most resolve an object or component from a guid, return
 * false when the lookup finds nothing, and then pass a measured value and the caller's operator to
 * CompareFloat or CompareInt. HasBeneficialEffectWithDuration borrows the shared static list
 * s_statusEffectInstances and leaves it empty afterwards. Both schedule checks rely on
 * IsTimeWithinTimeSlice, which also handles slices that run past the end of the day. The weather
 * and world-map checks read the singleton instances directly.
 */
using OEIFormats.FlowCharts;
using Game.GameData;
using Onyx;
using System;
using UnityEngine;

namespace Game
{
    public static partial class Conditionals
    {
        [ConditionalScript("Has Beneficial Effect With Duration", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Game.GameData.Operator.GreaterThan)]
        [ScriptParam2("Duration", "The duration to compare against.", 1f)]
        public static bool HasBeneficialEffectWithDuration(System.Guid objectGuid, Game.GameData.Operator op, float durationCompare)
        {
            // A missing object, or one without a StatusEffectManager, fails the check whatever the
            // operator and duration.
            StatusEffectManager statusEffectManager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);
            if (statusEffectManager == null)
            {
                return false;
            }
            
            // s_statusEffectInstances is a static scratch list shared with other callers. It is
            // emptied first so that leftover entries from an earlier use are not counted as this
            // object's effects.
            s_statusEffectInstances.Clear();
            // Only effects that StatusEffectUtility.IsStatusEffectBeneficial accepts are
            // collected, so harmful effects never satisfy the comparison.
            statusEffectManager.FindStatusEffects(StatusEffectUtility.IsStatusEffectBeneficial, s_statusEffectInstances);

            int statusEffectCount = s_statusEffectInstances.Count;
            bool foundStatusEffect = false;
            // Each collected effect's TotalDuration is compared with durationCompare using op. The
            // loop stops at the first match, so the result is true if any beneficial effect
            // qualifies and false if none does or the list is empty.
            for (int i = 0; i < statusEffectCount; ++i)
            {
                StatusEffectInstance statusEffect = s_statusEffectInstances[i];
                if (Conditionals.CompareFloat(statusEffect.TotalDuration, durationCompare, op) == true)
                {
                    foundStatusEffect = true;
                    break;
                }
            }

            // Emptying the list again before returning means it does not keep references to status
            // effect instances between calls.
            s_statusEffectInstances.Clear();

            return foundStatusEffect;
        }

        [ConditionalScript("Is Stunned", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsStunned(System.Guid objectGuid)
        {
            CharacterStats targetStats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (targetStats == null)
            {
                return false;
            }
            return false;
        }

        [ConditionalScript("(TODO) Has Move Rate Effect With Value", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Game.GameData.Operator.GreaterThan)]
        [ScriptParam2("Move Rate", "The move rate to compare against.", 1f)]
        public static bool HasMoveRateEffectWithValue(System.Guid objectGuid, Game.GameData.Operator op, float moveRateCompare)
        {
            CharacterStats targetStats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (targetStats == null)
            {
                return false;
            }
            float unknownRate = 0.0f;
            return Conditionals.CompareFloat(unknownRate, moveRateCompare, op);
        }

        [ConditionalScript("Is Ally Count", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Range", "The range to check.", 10f)]
        [ScriptParam2("Operator", "Operator to use.", Game.GameData.Operator.GreaterThan)]
        [ScriptParam3("Ally Count", "The ally count to compare against.", 1)]
        public static bool IsAllyCount(System.Guid objectGuid, float range, Game.GameData.Operator op, int allyCountCompare)
        {
            GameObject obj = InstanceID.GetObjectByID(objectGuid);
            if (obj == null)
            {
                return false;
            }

            // FriendliesInRange builds the search around obj with the given radius. The resulting
            // count goes to CompareInt with allyCountCompare as the value to compare against.
            CreaturesInRangeParams searchParams = CreaturesInRangeParams.FriendliesInRange(obj, range);
            int count = GameUtilities.CountCreaturesInRange(searchParams);

            return Conditionals.CompareInt(count, allyCountCompare, op);
        }

        [ConditionalScript("Is Enemy Count", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Range", "The range to check.", 10f)]
        [ScriptParam2("Operator", "Operator to use.", Game.GameData.Operator.GreaterThan)]
        [ScriptParam3("Enemy Count", "The enemy count to compare against.", 1)]
        public static bool IsEnemyCount(System.Guid objectGuid, float range, Game.GameData.Operator op, int enemyCountCompare)
        {
            GameObject obj = InstanceID.GetObjectByID(objectGuid);
            if (obj == null)
            {
                return false;
            }

            // This mirrors IsAllyCount but counts hostiles. With the default GreaterThan and 1, it
            // asks whether the count exceeds one.
            CreaturesInRangeParams searchParams = CreaturesInRangeParams.HostilesInRange(obj, range);
            int count = GameUtilities.CountCreaturesInRange(searchParams);

            return Conditionals.CompareInt(count, enemyCountCompare, op);
        }

        [ScriptRequiresPotentialTargetCache]
        [ConditionalScript("Is Number Of Targets In AOE (TARGETING ONLY)", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Target Type", "Target type.", AutoTargetingType.Hostile)]
        [ScriptParam2("Operator", "Comparison type to test number of targets in AOE against.", Game.GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Count", "Compare the number of targets in AOE against this count.", 2)]
        public static bool IsNumberOfTargetsInAOE(System.Guid objectGuid, AutoTargetingType targetType, Operator op, int count)
        {
            // The AOE count is measured from the object running the script (ThisGuid) toward the
            // object being checked. It relies on the potential target cache named in the attribute
            // above.
            GameObject thisObj = InstanceID.GetObjectByID(SpecialCharacterInstanceID.ThisGuid);

            GameObject obj = InstanceID.GetObjectByID(objectGuid);
            int? numberOfTargets = Preferences.GetNumberOfTargetsInAOE(thisObj, obj, targetType);
            // A null count means no number is available, so the condition fails for every
            // operator.
            if (numberOfTargets == null)
            {
                return false;
            }
            else
            {
                return Conditionals.CompareInt(numberOfTargets.Value, count, op);
            }
        }

        [ConditionalScript("Is Cast Time Remaining", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Game.GameData.Operator.GreaterThan)]
        [ScriptParam2("Time Remaining", "The cast time remaining.", 1f)]
        public static bool IsCastTimeRemaining(System.Guid objectGuid, Game.GameData.Operator op, float timeRemaining)
        {
            AIController target = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            // Unity's bool conversion treats both a missing component and a destroyed one as
            // false.
            if (target)
            {
                // Only an AttackIntroState on the current behavior counts as casting. In any other
                // state the check fails before any time comparison happens.
                AI.AttackIntroState attackingState = target.BehaviorStack.CurrentBehavior.CurrentState as AI.AttackIntroState;
                return attackingState != null &&
                       CompareFloat(attackingState.GetRemainingTime(), timeRemaining, op);
            }
            return false;
        }

        /// <summary>
        /// Both bounds are exclusive. For a slice from 8 to 17, a time of 12 is inside, but 8 and
        /// 17 exactly are not.
        /// </summary>
        private static bool IsTimeWithinTimeSlice(float time, Game.GameData.TimeSliceStructure timeSlice)
        {
            if (timeSlice.StartTime < timeSlice.EndTime)
            {
                if (time > timeSlice.StartTime && time < timeSlice.EndTime)
                {
                    return true;
                }
            }
            else if(time > timeSlice.StartTime || time < timeSlice.EndTime)
            {
                // When StartTime is not below EndTime, the slice wraps past midnight. For 22 to 6,
                // a time of 23 or 3 is inside and 12 is outside. When start equals end, every time
                // except that exact value is inside.
                return true;
            }
            return false;
        }
        
        [ConditionalScript("Is Currently Daytime", "Conditionals\\Time")]
        public static bool IsCurrentlyDaytime()
        {
            return IsDaytime();
        }
        
        [ConditionalScript("Is Currently Nighttime", "Conditionals\\Time")]
        public static bool IsCurrentlyNighttime()
        {
            return IsNighttime();
        }

        [ConditionalScript("Is Month and Day", "Conditionals\\Time")]
        [ScriptParam0("Month", "Zero based, including special sub-months", 0)]
        [ScriptParam1("Day", "One based", 1)]
        public static bool IsMonthAndDay(int month, int day)
        {
            // Without a WorldTime instance the date cannot be read, so the check fails.
            if (WorldTime.Instance != null)
            {
                GameDateTime now = WorldTime.Instance.CurrentTime;
                // The day must match one-based Day and the month must match InternalMonth. A wrong
                // value for either one fails the check.
                if (now.Day == day)
                {
                    if (WorldTime.Instance.CurrentTime.InternalMonth == month)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [ConditionalScript("Is Current Time of Day", "Conditionals\\Time")]
        [ScriptParam0("Operator", "Comparison operator.", Game.GameData.Operator.GreaterThan)]
        [ScriptParam1("Time (Hours)", "Time to compare to.", 0f)]
        public static bool IsCurrentTime(Operator comparisonOperator, float hours)
        {
            // This compares against HourOneIndexed, whereas the schedule checks use
            // GetTimeAsHours. Hour values meant for one kind of check are not directly
            // interchangeable with the other.
            float now = WorldTime.Instance.CurrentTime.HourOneIndexed;
            return Conditionals.CompareFloat(now, hours, comparisonOperator);
        }

        [ConditionalScript("Is Schedule Time", "Conditionals\\Time")]
        [ScriptParam0("Schedule", "Schedule to check.", "", "d2ecd5f8-861c-4bf4-8a18-b48d86948459", Scripts.BrowserType.GameData)]
        [ScriptParam1("Time Slice Index", "Time slice index to check against.", 0)]
        public static bool IsScheudleTime(System.Guid scheduleGuid, int timeSliceIndex)
        {
            // A schedule that cannot be found, or that IsNullOrEmpty reports as empty, fails the
            // check.
            ScheduleGameData schedule = ResourceManager.GetGameDataObject<ScheduleGameData>(scheduleGuid);
            if (DataObject.IsNullOrEmpty(schedule) == false)
            {
                float currentTime = WorldTime.Instance.CurrentTime.GetTimeAsHours();
                // An index at or beyond the end of TimeSlices fails the check instead of being
                // wrapped or clamped.
                if (timeSliceIndex < schedule.TimeSlices.Length)
                {
                    TimeSliceStructure timeSlice = schedule.TimeSlices[timeSliceIndex];
                    return IsTimeWithinTimeSlice(currentTime, timeSlice);
                }
            }

            return false;
        }

        [ConditionalScript("Is Character Schedule Time", "Conditionals\\Time")]
        [ScriptParam0("Schedule Character", "Character whose schedule we should check", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Time Slice Name", "Name of the time slice to check against.", "")]
        public static bool IsCharacterScheduleTime(System.Guid scheduleCharacter, string timeSliceName)
        {
            // The schedule is taken from the character's AIController through its
            // ScheduleReference. A character without one fails the check.
            var aiController = Scripts.GetComponentByGuid<AIController>(scheduleCharacter);
            if (aiController != null)
            {
                GameData.ScheduleComponent scheduleComponent = aiController.ScheduleReference.ScheduleComponent;
                if (scheduleComponent != null)
                {
                    // Slices are matched by an ordinal comparison of DisplayName with
                    // timeSliceName, and the slices are scanned in array order.
                    for (int i = 0; i < scheduleComponent.TimeSlices.Length; ++i)
                    {
                        Game.GameData.TimeSliceStructure timeSlice = scheduleComponent.TimeSlices[i];
                        if (StringUtility.EqualOrdinal(timeSliceName, timeSlice.DisplayName))
                        {
                            ConditionalExpression timeSliceConditional = timeSlice.Conditional;
                            // A slice with no conditional, or one whose conditional evaluates true
                            // against the character's GameObject, is then checked against the
                            // current hour. If the conditional fails, the break below ends the
                            // search, so a later slice with the same name is never tried and the
                            // result is false.
                            if (timeSliceConditional == null || ScriptManager.EvaluateExpression(timeSliceConditional, aiController.gameObject))
                            {
                                float currentTime = WorldTime.Instance.CurrentTime.GetTimeAsHours();
                                return IsTimeWithinTimeSlice(currentTime, timeSlice);
                            }
                            // first name match should be the only match
                            break;
                        }
                    }
                }
            }

            return false;
        }

        [ConditionalScript("Is Sunny", "Conditionals\\Weather")]
        public static bool IsSunny()
        {
            // Sunny means a precipitation object exists and is inactive. When Precipitation is
            // null, both IsSunny and IsRaining return false.
            if (WeatherManager.Instance.Precipitation != null && WeatherManager.Instance.Precipitation.IsActive == false)
            {
                return true;
            }
            return false;
        }

        [ConditionalScript("Is Raining", "Conditionals\\Weather")]
        public static bool IsRaining()
        {
            // Only active precipitation of type Rain counts. Active precipitation of any other
            // type returns false.
            if (WeatherManager.Instance.Precipitation != null &&
                WeatherManager.Instance.Precipitation.IsActive == true &&
                WeatherManager.Instance.Precipitation.Type == Game.GameData.PrecipitationType.Rain)
            {
                return true;
            }
            return false;
        }

        [ConditionalScript("Is Uncharted Discoveries", "Conditionals\\World Map")]
        [ScriptParam0("Count", "Count to check against.", 0)]
        [ScriptParam1("Operator", "Comparison operator.", Game.GameData.Operator.EqualTo)]
        public static bool IsUnchartedDiscoveries(int count, Operator comparisonOperator)
        {
            // The world map's tally of uncharted locations discovered is compared with count using
            // the given operator. The default EqualTo with 0 asks whether none have been found
            // yet.
            return Conditionals.CompareInt(WorldMapGlobal.Instance.UnchartedLocationsDiscovered, count, comparisonOperator);
        }

        [ConditionalScript("Is Map Visibility", "Conditionals\\World Map")]
        [ScriptParam0("MapType", "Count to check against.", MapType.None)]
        [ScriptParam1("Visibility", "Comparison operator.", MapVisibilityType.Unlocked)]
        public static bool IsMapVisibility(MapType map, MapVisibilityType visibility)
        {
            // The visibility must match exactly; no ordering between visibility levels is applied.
            return WorldMap.Instance.GetVisibility(map) == visibility;
        }
        
        [ConditionalScript("Is Embark Enabled", "Conditionals\\World Map")]
        public static bool IsEmbarkEnabled()
        {
            return WorldMap.Instance.EmbarkEnabled;
        }

        [ConditionalScript("Is World Map Transit Mode", "Conditionals\\World Map")]
        [ScriptParam0("Mode", "The mode to check for.", WorldMapTransitMode.Walking)]
        public static bool IsWorldMapTransitMode(WorldMapTransitMode mode)
        {
            // Unity null checks on the controller and on its Player make this return false when
            // either is missing, before the transit mode is read.
            return WorldMapController.Instance && WorldMapController.Instance.Player && WorldMapController.Instance.Player.CurrentTransitMode == mode;
        }

        [ConditionalScript("Is Sea Shanties Enabled", "Conditionals\\World Map")]
        public static bool IsSeaShantiesEnabled()
        {
            // This reads the player's game option directly, with no world-map state involved.
            return GameState.Option.GetOption(GameOption.BoolOption.SEA_SHANTIES);
        }

        [ConditionalScript("Has Player Named Feature", "Conditionals\\World Map")]
        [ScriptParam0("Feature", "The feature to check.", "", "920e7278-c1a7-4b0a-9a38-1ed5818d2f36", Scripts.BrowserType.GameData)]
        public static bool HasPlayerNamedFeature(System.Guid featureId)
        {
            // The guid is resolved to PlayerNamedFeatureGameData, and WorldMapGlobal is asked
            // whether the player has named that feature.
            return WorldMapGlobal.Instance.HasPlayerNamedFeature(Scripts.GetGameDataByGuid<Game.GameData.PlayerNamedFeatureGameData>(featureId));
        }
    }
}
