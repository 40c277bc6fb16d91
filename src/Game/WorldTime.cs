/*
 * Keeps the game's world clock as a scene singleton and saves and loads it. Effect-time ticks from
 * TacticalModeManager are scaled into fractional game seconds and stored in UnappliedSeconds.
 * OnyxUpdate then applies only the whole seconds to CurrentTime and fires the day/night and
 * new-day events. Jumps through AdvanceTime or OverrideTime change CurrentTime at once and report
 * through NotifyTimeJump. The Begin/EndIncrementalTimeJump pair sums a run of AdvanceTimeBySeconds
 * calls into a single jump report.
 */
using System;
using System.IO;
using System.Text;

using Onyx;

using UnityEngine;

using Newtonsoft.Json;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class WorldTime : SingletonBehavior<WorldTime>, IPersistentData, IPersistentDataJson
    {
        #region Serialization

        #region General

        /// <summary>
        /// Written by the save system via GetSaveVersion; Load accepts only this value and throws
        /// on anything else.
        /// </summary>
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// Holds every value that Save, SaveJson and LoadVersion1 handle; the public properties
        /// below read and write through this instance.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public GameDateTime CurrentTime = default(GameDateTime);

            [NonSerialized]
            public GameDateTime AdventureStart = default(GameDateTime);

            [NonSerialized]
            public GameTimeInterval TimeInCombat = default(GameTimeInterval);

            [NonSerialized]
            public GameTimeInterval TimeSpentTraveling = default(GameTimeInterval);

            [NonSerialized]
            public float RealWorldPlayTime;
        }

        [HideInInspector]
        private PersistentData m_persistentWorldTime = new PersistentData();

        /// <summary>
        /// Fixed GUID returned by GetTypeID.
        /// </summary>
        public static readonly Guid TypeID = new Guid("5ae5db32-31f1-4f98-acaa-561b30af3353");

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        // Empty pass through to silence warnings.
        public virtual void PreSave() { }
        public virtual void PostLoad() { }
        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Each of the four time values is written as its own save version followed by its data,
        /// then the play-time float. LoadVersion1 reads them back in exactly this order, so any
        /// reorder or addition here must be mirrored there under a new SaveVersion.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentWorldTime.CurrentTime.GetSaveVersion());
            m_persistentWorldTime.CurrentTime.PreSave();
            m_persistentWorldTime.CurrentTime.Save(writer);

            PersistentUtils.WriteInt(writer, m_persistentWorldTime.AdventureStart.GetSaveVersion());
            m_persistentWorldTime.AdventureStart.PreSave();
            m_persistentWorldTime.AdventureStart.Save(writer);

            PersistentUtils.WriteInt(writer, m_persistentWorldTime.TimeInCombat.GetSaveVersion());
            m_persistentWorldTime.TimeInCombat.PreSave();
            m_persistentWorldTime.TimeInCombat.Save(writer);

            PersistentUtils.WriteInt(writer, m_persistentWorldTime.TimeSpentTraveling.GetSaveVersion());
            m_persistentWorldTime.TimeSpentTraveling.PreSave();
            m_persistentWorldTime.TimeSpentTraveling.Save(writer);

            PersistentUtils.WriteFloat(writer, m_persistentWorldTime.RealWorldPlayTime);
        }

        /// <summary>
        /// Writes the same five values as Save, with a comma after each of the first four. The last
        /// float has none, so a new field appended after it would need a comma inserted before it.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            m_persistentWorldTime.CurrentTime.PreSave();
            m_persistentWorldTime.CurrentTime.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);

            m_persistentWorldTime.AdventureStart.PreSave();
            m_persistentWorldTime.AdventureStart.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);

            m_persistentWorldTime.TimeInCombat.PreSave();
            m_persistentWorldTime.TimeInCombat.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);

            m_persistentWorldTime.TimeSpentTraveling.PreSave();
            m_persistentWorldTime.TimeSpentTraveling.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonFloat(writer, "RealWorldPlayTime", m_persistentWorldTime.RealWorldPlayTime);
        }

        /// <summary>
        /// The version is recorded and the object is registered as loaded before the switch, so
        /// registration happens even when an unknown version then throws.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
            case 1:
                LoadVersion1(reader);
                break;
            default:
                throw new Exception("Invalid version number " + version.ToString() + " passed into " + nameof(WorldTime) + ".");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Each nested time value reads its own version int first and passes it to its Load,
        /// matching the layout Save writes.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            int timeSaveVersion = PersistentUtils.ReadInt(reader);
            m_persistentWorldTime.CurrentTime.Load(reader, timeSaveVersion);

            int startTimeVersion = PersistentUtils.ReadInt(reader);
            m_persistentWorldTime.AdventureStart.Load(reader, startTimeVersion);

            int timeInCombatVersion = PersistentUtils.ReadInt(reader);
            m_persistentWorldTime.TimeInCombat.Load(reader, timeInCombatVersion);

            int timeSpentTravelingVersion = PersistentUtils.ReadInt(reader);
            m_persistentWorldTime.TimeSpentTraveling.Load(reader, timeSpentTravelingVersion);

            m_persistentWorldTime.RealWorldPlayTime = PersistentUtils.ReadFloat(reader);
        }

        #endregion General

        public GameDateTime CurrentTime
        {
            get { return m_persistentWorldTime.CurrentTime; }
            set { m_persistentWorldTime.CurrentTime = value; }
        }
        public GameDateTime AdventureStart
        {
            get { return m_persistentWorldTime.AdventureStart; }
            set { m_persistentWorldTime.AdventureStart = value; }
        }
        public GameTimeInterval TimeInCombat
        {
            get { return m_persistentWorldTime.TimeInCombat; }
            set { m_persistentWorldTime.TimeInCombat = value; }
        }
        public GameTimeInterval TimeSpentTraveling
        {
            get { return m_persistentWorldTime.TimeSpentTraveling; }
            set { m_persistentWorldTime.TimeSpentTraveling = value; }
        }
        public float RealWorldPlayTime
        {
            get { return m_persistentWorldTime.RealWorldPlayTime; }
            set { m_persistentWorldTime.RealWorldPlayTime = value; }
        }

        #endregion Serialization

        #region Properties

        /// <summary>
        /// Seconds elapsed within the current day, taken straight from CurrentTime.TotalDaySeconds.
        /// </summary>
        public int TotalSecondsToday { get { return this.CurrentTime.TotalDaySeconds; } }

        public int SecondsPerMinute { get { return 60; } }
        public int MinutesPerHour { get { return 60; } }
        /// <summary>
        /// Returns 27; AdvanceTimeToHour uses it when a jump has to wrap past midnight.
        /// </summary>
        public int HoursPerDay { get { return 27; } }

        /// <summary>
        /// Fractional game seconds not yet applied to CurrentTime. OnyxUpdate moves the
        /// whole-second part each frame and leaves the remainder for the next frame.
        /// </summary>
        public float UnappliedSeconds { get; private set; }
        /// <summary>
        /// The whole-second interval applied in the latest OnyxUpdate, which is also the amount
        /// added to TimeInCombat.
        /// </summary>
        public GameTimeInterval FrameWorldTime { get; private set; }

        private float m_realWorldPlayTimeStartTimestamp;
        /// <summary>
        /// Starts at 0, so the first update fires OnDayElapsed whenever CurrentTime.Day is not 0.
        /// </summary>
        private int m_cachedDay;

        #endregion Properties

        #region Events

        public OnyxEvent<GameTimeInterval, WorldTimeJumpType> OnTimeJump = new OnyxEvent<GameTimeInterval, WorldTimeJumpType>();
        public OnyxEvent<bool> OnDayNightChange = new OnyxEvent<bool>();
        public OnyxEvent OnDayElapsed = new OnyxEvent();

        #endregion Events

        #region Overrides

        /// <summary>
        /// Subscribes to game reset and time ticks. OnyxDestroy removes the same two handlers, so
        /// the pair must stay matched.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            GameState.OnReset.Subscribe(OnGameStateReset);
            TacticalModeManager.SubscribeTimeElapsed(null, OnTimeElapsed);
        }

        protected override void OnyxDestroy()
        {
            OnyxEventUtility.UnsubscribeSafe(GameState.OnReset, OnGameStateReset);
            TacticalModeManager.UnsubscribeTimeElapsed(null, OnTimeElapsed);

            base.OnyxDestroy();
        }

        /// <summary>
        /// Fills in only values that are still Empty and keeps any time already set. The real-time
        /// stopwatch always restarts here.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            if (this.CurrentTime == GameDateTime.Empty)
            {
                this.CurrentTime = new GameDateTime(WorldTimeSettings.TimeComponent.StartTime);
            }

            if (this.AdventureStart == GameDateTime.Empty)
            {
                this.AdventureStart = new GameDateTime(this.CurrentTime);
            }

            m_realWorldPlayTimeStartTimestamp = Time.realtimeSinceStartup;
        }

        protected override void Preactivate()
        {
            base.Preactivate();

            // Seeds the day/night flag from the current hour so the first OnyxUpdate does not
            // report a change that never happened.
            m_isDaytime = IsCurrentlyDaytime();
        }

        /// <summary>
        /// Restores every clock value and the play-time stopwatch to a fresh start; the reset style
        /// is not consulted.
        /// </summary>
        private void OnGameStateReset(GameState.ResetStyle resetStyle)
        {
            this.CurrentTime = new GameDateTime(WorldTimeSettings.TimeComponent.StartTime);
            this.AdventureStart = new GameDateTime(this.CurrentTime);
            this.TimeInCombat = new GameTimeInterval();
            this.TimeSpentTraveling = new GameTimeInterval();
            this.UnappliedSeconds = 0.0f;
            this.FrameWorldTime = new GameTimeInterval();
            this.RealWorldPlayTime = 0.0f;
            m_realWorldPlayTimeStartTimestamp = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Only effect time counts, and nothing accrues while the world map is open, while a
        /// conversation or SI runs, or before WorldMapGlobal exists. For example, with a ratio of
        /// 10, a 0.5 s tick adds 5 game seconds.
        /// </summary>
        private void OnTimeElapsed(TimeType timeType, float deltaTime)
        {
            if (timeType != TimeType.EffectTime)
            {
                return;
            }

            var worldMapGlobal = SingletonBehavior<WorldMapGlobal>.Instance;
            var conversationManager = SingletonBehavior<ConversationManager>.Instance;

            if (worldMapGlobal == null ||
                worldMapGlobal.IsWorldMapActive ||
                conversationManager.IsConversationOrSIRunning())
            {
                return;
            }

            float differential = deltaTime * WorldTimeSettings.TimeComponent.GameToRealTimeRatio;
            AdvanceTimeBySeconds(differential);
        }

        /// <summary>
        /// CurrentTime moves only here (apart from direct jumps), and only once WorldMapGlobal
        /// exists.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Wait for the world to load before updating gameplay time.
            if (SingletonBehavior<WorldMapGlobal>.Instance == null)
            {
                return;
            }

            // Update real time (gamplays does it's own objective tracking down the line)
            if (Time.realtimeSinceStartup - m_realWorldPlayTimeStartTimestamp >= 1)
            {
                // NOTE: frame runtimes can be slightly long. We may lose a little bit of time here. Adding back in the time for the second we just passed.
                RealWorldPlayTime += Time.realtimeSinceStartup - m_realWorldPlayTimeStartTimestamp;
                // The full elapsed gap is added, which may exceed one second, and then the stamp
                // restarts from now.
                m_realWorldPlayTimeStartTimestamp = Time.realtimeSinceStartup;
            }

            // Example: UnappliedSeconds of 2.7 applies 2 seconds to CurrentTime and leaves 0.7
            // carried into the next frame.
            int secondsThisFrame = Mathf.FloorToInt(UnappliedSeconds);
            FrameWorldTime = GameTimeInterval.FromSeconds(secondsThisFrame);
            CurrentTime += FrameWorldTime;
            UnappliedSeconds -= secondsThisFrame;

            // Only time applied through UnappliedSeconds counts toward combat time. Jumps made
            // through AdvanceTime skip this.
            if(GameState.InCombat)
            {
                TimeInCombat += FrameWorldTime;
            }

            // Check for day/night change
            if (m_isDaytime != IsCurrentlyDaytime())
            {
                // The flag is toggled rather than recomputed, so it stays in step with
                // IsCurrentlyDaytime and the change fires once.
                m_isDaytime = !m_isDaytime;
                OnDayNightChange.Trigger(m_isDaytime);
            }

            // Check for day change
            if (m_cachedDay != CurrentTime.Day)
            {
                m_cachedDay = CurrentTime.Day;
                OnDayElapsed.Trigger();
                ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnDayElapsed);
            }
        }

        #endregion Overrides

        #region Time Advancement

        /// <summary>
        /// A value of -1 means no batch is open. Any value of 0 or more is the running total since
        /// BeginIncrementalTimeJump.
        /// </summary>
        private float m_incrementBatchedSeconds = -1.0f;

        /// <summary>
        /// Opening a batch while one is open shows a warning and then restarts the total at 0,
        /// discarding what was batched.
        /// </summary>
        public void BeginIncrementalTimeJump()
        {
            if (m_incrementBatchedSeconds >= 0.0f)
            {
                UIDebug.LogOnScreenWarning("An incremental time jump was not cleaned up. PLEASE REPORT ME.", UIDebug.Department.Programming, 10.0f);
            }
            m_incrementBatchedSeconds = 0.0f;
        }

        /// <summary>
        /// The time itself is only queued for OnyxUpdate. The batch total exists so
        /// EndIncrementalTimeJump can report it as one jump.
        /// </summary>
        public void AdvanceTimeBySeconds(float seconds)
        {
            UnappliedSeconds += seconds;
            if (m_incrementBatchedSeconds >= 0.0f)
            {
                m_incrementBatchedSeconds += seconds;
            }
        }

        /// <summary>
        /// Reports the batched total without changing CurrentTime again, since those seconds
        /// already went through UnappliedSeconds. Fractions are dropped: 1.5 + 1.5 + 1.5 gives a
        /// 4-second interval. Without a prior Begin, the sentinel casts to -1 second, which
        /// NotifyTimeJump ignores.
        /// </summary>
        public void EndIncrementalTimeJump(WorldTimeJumpType jumpType)
        {
            GameTimeInterval timeElapsed = new GameTimeInterval((int)m_incrementBatchedSeconds);

            if (jumpType == WorldTimeJumpType.Travel || jumpType == WorldTimeJumpType.Teleport)
            {
                TimeSpentTraveling += timeElapsed;
            }

            NotifyTimeJump(timeElapsed, jumpType, true);
            m_incrementBatchedSeconds = -1.0f;
        }

        /// <summary>
        /// Sets the clock directly and resets AdventureStart to the configured start time. Only a
        /// positive difference from the old time reaches the jump listeners.
        /// </summary>
        public void OverrideTime(GameDateTime overrideTime)
        {
            GameTimeInterval timeElapsed = overrideTime - CurrentTime;
            CurrentTime = new GameDateTime(overrideTime);
            AdventureStart = new GameDateTime(WorldTimeSettings.TimeComponent.StartTime);
            NotifyTimeJump(timeElapsed, WorldTimeJumpType.Default, true);

            Console.AddMessage("Time has been overridden.");
        }

        public void AdvanceTimeByHours(float hours, WorldTimeJumpType jumpType)
        {
            // Fractional hours go through GameTimeInterval.FromHours, and the console message is
            // always logged.
            AdvanceTime(GameTimeInterval.FromHours(hours), jumpType, true);
        }

        /// <summary>
        /// The interval and jump type are stored on WorldMapNPC before the clock moves. CurrentTime
        /// changes at once, bypassing UnappliedSeconds, so day/night and new-day events fire on the
        /// next OnyxUpdate.
        /// </summary>
        public void AdvanceTime(GameTimeInterval interval, WorldTimeJumpType jumpType, bool logMessage)
        {
            WorldMapNPC.ElapsedTime = interval;
            WorldMapNPC.ElapsedTimeType = jumpType;

            CurrentTime += interval;
            NotifyTimeJump(interval, jumpType, logMessage);
        }

        public void AdvanceTimeToHour(int hour)
        {
            int hoursToAdvance = 0;

            // When the target hour is still ahead today, the gap is the one-indexed difference.
            if (CurrentTime.HourOneIndexed < hour)
            {
                hoursToAdvance = hour - CurrentTime.HourOneIndexed;
            }
            else // Advance past midnight
            {
                // Otherwise the gap wraps through HoursPerDay. Example: Hour 20 with target 5
                // gives 27 - 1 - 20 + 5 = 11 hours.
                hoursToAdvance = HoursPerDay - 1 - CurrentTime.Hour + hour;
            }

            AdvanceTime(GameTimeInterval.FromHours(hoursToAdvance), WorldTimeJumpType.Default, true);
        }

        /// <summary>
        /// Zero or negative intervals do nothing at all. Positive ones fire OnTimeJump, advance the
        /// weather by the interval in hours, and advance both AI schedule sets.
        /// </summary>
        private void NotifyTimeJump(GameTimeInterval interval, WorldTimeJumpType jumpType, bool logMessage)
        {
            if (interval.TotalSeconds > 0)
            {
                OnTimeJump.Trigger(interval, jumpType);

                float intervalHours = interval.TotalHours;
                SingletonBehavior<WeatherManager>.Instance.AdvanceTime(intervalHours);
                SingletonBehavior<AIScheduleManager>.Instance.AdvanceAISchedules(placeAIOnPath: true);
                SingletonBehavior<AIScheduleManager>.Instance.AdvanceTownieAISchedules(intervalHours);

                if (logMessage)
                {
                    // Formats GUI string 360 with the interval text and sends it to the console.
                    Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(360, GameData.Gender.Neuter), interval.ToStringObfuscate(TimeUnit.Years)), ConsoleState.Both);
                }
            }
        }

        #endregion Time Advancement

        #region Day vs Night

        /// <summary>
        /// Cached result of the last day/night check, compared against IsCurrentlyDaytime each
        /// frame in OnyxUpdate.
        /// </summary>
        private bool m_isDaytime = false;

        /// <summary>
        /// Has a side effect: an Empty CurrentTime is first replaced with the configured start
        /// time. Daytime covers hours from DaytimeStartHour up to, but not including,
        /// NighttimeStartHour.
        /// </summary>
        public bool IsCurrentlyDaytime()
        {
            if (this.CurrentTime == GameDateTime.Empty)
            {
                this.CurrentTime = new GameDateTime(WorldTimeSettings.TimeComponent.StartTime);
            }

            return this.CurrentTime.Hour < WorldTimeSettings.TimeComponent.NighttimeStartHour
                && this.CurrentTime.Hour >= WorldTimeSettings.TimeComponent.DaytimeStartHour;
        }

        /// <summary>
        /// Same test as IsCurrentlyDaytime but on a given value, without the Empty fallback.
        /// Example: with a day start of 6 and a night start of 20, hours 6 to 19 are day.
        /// </summary>
        public static bool IsDaytime(GameDateTime dateTime)
        {
            return dateTime.Hour < WorldTimeSettings.TimeComponent.NighttimeStartHour
                && dateTime.Hour >= WorldTimeSettings.TimeComponent.DaytimeStartHour;
        }

        /// <summary>
        /// The exact complement of IsCurrentlyDaytime, with the same Empty fallback that writes to
        /// CurrentTime.
        /// </summary>
        public bool IsCurrentlyNighttime()
        {
            if (this.CurrentTime == GameDateTime.Empty)
            {
                this.CurrentTime = new GameDateTime(WorldTimeSettings.TimeComponent.StartTime);
            }

            return this.CurrentTime.Hour >= WorldTimeSettings.TimeComponent.NighttimeStartHour
                || this.CurrentTime.Hour < WorldTimeSettings.TimeComponent.DaytimeStartHour;
        }

        /// <summary>
        /// Complement of IsDaytime: true at or after NighttimeStartHour or before DaytimeStartHour.
        /// </summary>
        public static bool IsNighttime(GameDateTime dateTime)
        {
            return dateTime.Hour >= WorldTimeSettings.TimeComponent.NighttimeStartHour
                || dateTime.Hour < WorldTimeSettings.TimeComponent.DaytimeStartHour;
        }

        #endregion

        #region Misc Methods

        public string GetTimeDisplayString()
        {
            return this.CurrentTime.GetTime();
        }

        public string GetDateDisplayString()
        {
            return this.CurrentTime.GetDate();
        }

        #endregion
    }
}
