/*
 * Runs the turn queue for tactical combat. m_events holds the head at index 0, which becomes
 * CurrentEvent, then the rest of the current round, then a TacticalRoundStartEvent marker, then
 * next round's events. Methods such as EnterCombat, FinishTurn, DelayTurn, PushEvent and the
 * long-cast and projectile helpers edit that list and then call NotifyEventOrderChanged. That call
 * re-sorts both rounds, recomputes whether a party member is in combat and, when the head has
 * changed, ends the old CurrentEvent. OnyxUpdate then steps the old event's OnEnd routine, counts
 * down the new event's spin-up, starts it, and pops it when a time-out expires, while turn locks
 * held by other objects put a placeholder at the head.
 */
using Game.AI;
using Game.GameData;
using Game.TacticalMode;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class TacticalModeManager : SingletonBehavior<TacticalModeManager>, IPersistentData, IPersistentDataJson
    {
        #region Constants

        /// <summary>
        /// Identifies this object to the save system through GetTypeID.
        /// </summary>
        public static readonly Guid TypeID = new Guid("ba9df213-ea9d-42c0-8952-f6b6f2790e1c");
        /// <summary>
        /// Returned by GetSaveVersion; Load accepts versions 1 to 3 and throws on any other number.
        /// </summary>
        public const int SaveVersion = 3;

        /// <summary>
        /// Static events shared by all listeners. OnEventOrderChanged fires at the end of each
        /// NotifyEventOrderChanged pass that does not return early, and OnEventStart fires when
        /// FinishSpinUp starts the current event.
        /// </summary>
        public static readonly OnyxEvent OnEventOrderChanged = new OnyxEvent();
        public static readonly OnyxEvent<TacticalEvent> OnEventStart = new OnyxEvent<TacticalEvent>();

        /// <summary>
        /// OnCombatStart fires from OnTacticalCombatStart. The environment turn and time events are
        /// where the Subscribe and Unsubscribe helpers route callbacks when no AIController owner
        /// is given, and OnyxUpdate triggers OnEnvironmentTimeElapsed every frame.
        /// </summary>
        public static readonly OnyxEvent OnCombatStart = new OnyxEvent();
        public static readonly OnyxEvent<AIController> OnTurnStart = new OnyxEvent<AIController>();
        public static readonly OnyxEvent<AIController> OnTurnEnd = new OnyxEvent<AIController>();
        public static readonly OnyxEvent<AIController> OnEnvironmentTurnStart = new OnyxEvent<AIController>();
        public static readonly OnyxEvent<AIController> OnEnvironmentTurnEnd = new OnyxEvent<AIController>();
        public static readonly OnyxEvent<TimeType, float> OnEnvironmentTimeElapsed = new OnyxEvent<TimeType, float>();

        /// <summary>
        /// Movement a character must still have for GetCanDelayTurn to allow a delay.
        /// </summary>
        public static readonly float MovementTimePerRound = 3f;
        /// <summary>
        /// SecondsToRounds divides by this, so 6 seconds of effect time counts as one round.
        /// </summary>
        public static readonly float EffectTimePerRound = 6f; // Tactical rounds for effects.
        /// <summary>
        /// DelayTurn adds this to the initiative of the last current-round event, so the delayed
        /// turn sorts just after that event.
        /// </summary>
        public static readonly float ImmediateTimeThreshold = 1f;
        public static readonly float TimedTurnsDuration = 10f; //Used to threshold timed turns
        /// <summary>
        /// Base recovery that EnterCombat passes through AdjustRecoveryTime for a character joining
        /// combat.
        /// </summary>
        public static readonly float EnterCombatBaseRecovery = 6f;

        /// <summary>
        /// Seconds of Time.time after which OnyxUpdate drops a TurnLock with an on-screen warning.
        /// </summary>
        private const float LockTimeOut = 12.0f;

        /// <summary>
        /// Version passed to Load, used to pick the matching reader.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Holds the unlimited movement and unlimited action flags. Both fields are NonSerialized,
        /// so they reach the save only through Save and SaveJson, not through the [Serializable]
        /// serialization.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public bool UnlimitedMovement;

            [NonSerialized]
            public bool UnlimitedActions;

            /// <summary>
            /// Resets both flags. Every LoadVersion method calls this first, so older saves that
            /// lack the flags load them as false.
            /// </summary>
            public void Clear()
            {
                UnlimitedMovement                   = false;
                UnlimitedActions                    = false;
            }
        }

        /// <summary>
        /// Records which object holds a turn lock and when that lock expires.
        /// </summary>
        private struct TurnLock
        {
            public object Object;
            public float TimeOutTime;

            /// <summary>
            /// Sets the expiry LockTimeOut seconds after the current Time.time. For example, a lock
            /// taken at 100 s times out once Time.time passes 112 s.
            /// </summary>
            public TurnLock(object obj)
            {
                Object = obj;
                TimeOutTime = Time.time + LockTimeOut;
            }

            public bool IsTimedOut
            {
                // The comparison is strictly greater, so the lock still holds on the exact expiry
                // time.
                get { return Time.time > TimeOutTime; }
            }

            public override string ToString()
            {
                return Object.ToString() + " {TurnLock}";
            }
        }

        [HideInInspector]
        private PersistentData m_persistentTacticalModeManager = new PersistentData();

        #endregion // Constants

        /// <summary>
        /// The turn queue. Index 0 is the head that becomes CurrentEvent, and indices 1 to
        /// RoundStartIndex - 1 are the rest of the current round. The TacticalRoundStartEvent
        /// marker follows, then next round. NotifyEventOrderChanged keeps both round segments
        /// sorted.
        /// </summary>
        private List<TacticalEvent> m_events = new List<TacticalEvent>();
        /// <summary>
        /// Wrapper returned by Events, created the first time Events is read.
        /// </summary>
        private ReadOnlyCollection<TacticalEvent> m_eventsReadOnly;
        /// <summary>
        /// Scaled seconds the current event has been active, compared with TimeOutDuration.
        /// </summary>
        private float m_currentEventTimer;
        /// <summary>
        /// OnEnd enumerator of the event being ended; OnyxUpdate advances it while
        /// m_spinDownComplete is false.
        /// </summary>
        private IEnumerator m_spinDownRoutine;
        /// <summary>
        /// Seconds left before FinishSpinUp starts the new CurrentEvent.
        /// </summary>
        private float m_spinUpTimer;
        private bool m_hasRoundStart;
        private bool m_isPartyMemberInCombat;
        /// <summary>
        /// True when no spin-down routine is pending. It starts true, so the first head change can
        /// switch at once.
        /// </summary>
        private bool m_spinDownComplete = true;
        /// <summary>
        /// Objects currently holding the queue; any entry makes TurnLocked true.
        /// </summary>
        private List<TurnLock> m_turnLockedBy = new List<TurnLock>();
        /// <summary>
        /// While set, NotifyEventOrderChanged still sorts but does not switch CurrentEvent. This
        /// lets a method make several edits and switch only once, at the end.
        /// </summary>
        private bool m_refreshCurrentEventLocked;
        /// <summary>
        /// Game objects that already joined combat this round. EnterCombat uses it to put a
        /// returning character into next round. PushRoundStart rebuilds it and OnCombatEnd clears
        /// it.
        /// </summary>
        private HashSet<GameObject> m_hasBeenInCombatThisRound = new HashSet<GameObject>();
        /// <summary>
        /// Reused across GetDebugOutput calls and cleared at the start of each call.
        /// </summary>
        private StringBuilder m_debugBuilder = new StringBuilder();

        #region Persistense
        public Guid GetTypeID()
        {
            return TypeID;
        }
        public int GetSaveVersion()
        {
            return SaveVersion;
        }
        /// <summary>
        /// Backed by PersistentData, so Save writes the value and Load restores it.
        /// </summary>
        public bool UnlimitedMovement
        {
            get { return m_persistentTacticalModeManager.UnlimitedMovement; }
            set { m_persistentTacticalModeManager.UnlimitedMovement = value; }
        }

        public bool UnlimitedActions
        {
            get { return m_persistentTacticalModeManager.UnlimitedActions; }
            set { m_persistentTacticalModeManager.UnlimitedActions = value; }
        }

        public void PreSave()
        {
        }

        public void PostLoad()
        {
        }

        /// <summary>
        /// Always saved, even when both flags are false.
        /// </summary>
        public bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes the flags in the same order LoadVersion3 reads them.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteBool(writer, m_persistentTacticalModeManager.UnlimitedMovement);
            PersistentUtils.WriteBool(writer, m_persistentTacticalModeManager.UnlimitedActions);
        }

        /// <summary>
        /// Writes the same two flags as named JSON fields separated by a comma.
        /// </summary>
        public void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonBool(writer, "UnlimitedMovement", m_persistentTacticalModeManager.UnlimitedMovement);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "UnlimitedActions", m_persistentTacticalModeManager.UnlimitedActions);
        }

        /// <summary>
        /// Registers with the save manager before reading, then dispatches on the version. Version
        /// 3 reads both flags, version 2 only resets them, version 1 skips one string, and any
        /// other version throws.
        /// </summary>
        public void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 3: LoadVersion3(reader); break;
                case 2: LoadVersion2(reader); break;
                case 1: LoadVersion1(reader); break;

                default:
                    throw new Exception("Invalid version number " + version + " passed into TacticalModeManager.");
            }
        }

        /// <summary>
        /// Only registers with the save manager as version 1. Nothing is read from jsonReader, so
        /// the flags keep their current values.
        /// </summary>
        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        private void LoadVersion3(BinaryReader reader)
        {
            m_persistentTacticalModeManager.Clear();
            m_persistentTacticalModeManager.UnlimitedMovement   = PersistentUtils.ReadBool(reader);
            m_persistentTacticalModeManager.UnlimitedActions    = PersistentUtils.ReadBool(reader);
        }

        private void LoadVersion2(BinaryReader reader)
        {
            m_persistentTacticalModeManager.Clear();
        }

        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentTacticalModeManager.Clear();
            // Reads and discards a string stored by version 1, which leaves the reader past this
            // object's data.
            PersistentUtils.ReadString(reader);
        }
        #endregion

        /// <summary>
        /// Read-only view of the queue. The wrapper is created once and shows later changes to
        /// m_events, because AsReadOnly wraps the list rather than copying it.
        /// </summary>
        public IList<TacticalEvent> Events
        {
            get
            {
                if (m_eventsReadOnly == null)
                {
                    m_eventsReadOnly = m_events.AsReadOnly();
                }
                return m_eventsReadOnly;
            }
        }

        private static bool s_eventDebug = false;
        /// <summary>
        /// Turning this on places the TacticalCombat debug text at the top-left, and OnyxUpdate
        /// then refreshes that text every frame. Turning it off removes the text.
        /// </summary>
        public static bool EventDebug
        {
            get { return s_eventDebug; }
            set
            {
                s_eventDebug = value;
                if (s_eventDebug)
                {
                    UIDebug.Instance.SetTextPosition("TacticalCombat", 0, 0, IUIWidgetPivot.TopLeft);
                }
                else
                {
                    UIDebug.Instance.RemoveText("TacticalCombat");
                }
            }
        }

        /// <summary>
        /// Unscaled seconds the current event has been active, paused while a window hides the HUD;
        /// compared with TimeOutDurationRealTime.
        /// </summary>
        public float CurrentEventRealTimer { get; private set; }

        /// <summary>
        /// Also true once the game is over, so in that state RemoveEvent keeps inserting the locked
        /// placeholder at the head.
        /// </summary>
        public bool TurnLocked { get { return m_turnLockedBy.Count > 0 || GameState.GameOver; } }

        /// <summary>
        /// Actor of the head event, whether or not that event has started. WhoseTurn, by contrast,
        /// requires an active turn event.
        /// </summary>
        public AIController CurrentActor { get { return m_events.Count > 0 ? m_events[0].Actor : null; } }

        /// <summary>
        /// Needs a live instance and a TacticalMode option other than Disabled.
        /// </summary>
        public static bool IsTacticalModeEnabled
        {
            get
            {
                return Instance != null && GameState.Option.TacticalMode != GameData.TacticalMode.Disabled;
            }
        }

        public float EffectTime { get; set; }

        //This truncates to at least one round.
        public static int SecondsToRounds(float seconds)
        {
            // Worked examples: 3 s gives 0.5, which floors to 0 and is raised to 1; 13 s gives
            // 2.16, which floors to 2; 0 s stays 0. A negative value is not raised, so -3 s gives
            // -0.5 and floors to -1.
            float rawRounds = seconds / EffectTimePerRound;
            int flooredRounds = Mathf.FloorToInt(rawRounds);
            if (rawRounds > 0 && flooredRounds == 0)
            {
                flooredRounds = 1;
            }
            return flooredRounds;
        }

        /// <summary>
        /// Stored in the game options, not in this manager's save data.
        /// </summary>
        public bool AutoPassTurns
        {
            get { return GameState.Option.GetOption(GameOption.BoolOption.TACTICAL_AUTOPASS); }
            set { GameState.Option.SetOption(GameOption.BoolOption.TACTICAL_AUTOPASS, value); }
        }

        public AIController WhoseTurn
        {
            get
            {
                // Null unless the current event is a TacticalTurnEvent that has already been
                // started.
                TacticalTurnEvent turnEvent = CurrentEvent as TacticalTurnEvent;
                return turnEvent != null && turnEvent.IsActive ? turnEvent.Actor : null;
            }
        }

        public bool IsTakingTurn(GameObject character)
        {
            AIController ai = ComponentUtils.GetComponent<AIController>(character);
            return IsTakingTurn(ai);
        }

        public bool IsTakingTurn(AIController character)
        {
            // A null character never matches, and no one matches between turns or during a
            // non-turn event.
            return character != null && WhoseTurn != null && character == WhoseTurn;
        }

        /// <summary>
        /// Position of the first TacticalRoundStartEvent, scanning from the front. With no marker
        /// it returns the list length, so the whole list counts as the current round. For [A, B,
        /// RoundStart, C] the result is 2.
        /// </summary>
        private int RoundStartIndex
        {
            get
            {
                for (int i = 0; i < m_events.Count; ++i)
                {
                    if (m_events[i] is TacticalRoundStartEvent)
                    {
                        return i;
                    }
                }

                return Mathf.Max(0, m_events.Count);
            }
        }

        //Returns the last event before the next TacticalRoundStartEvent
        public TacticalEvent GetLastEventInRound()
        {
            // For [A, B, RoundStart, C] this returns B. It returns null when the marker is at
            // index 0 or the list is empty, and it returns the last event when no marker exists.
            if(RoundStartIndex > 0)
            {
                return m_events[RoundStartIndex - 1];
            }

            return null;
        }

        /// <summary>
        /// Set only by FinishSpinDown and ClearEvents, so it can lag behind the head while a
        /// spin-down routine is running.
        /// </summary>
        public TacticalEvent CurrentEvent { get; private set; }

        /// <summary>
        /// OnyxDestroy undoes the subscriptions made here.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            GameState.OnCombatEnd.Subscribe(OnCombatEnd);
            GameState.OnReset.Subscribe(OnGameStateReset);
            GameState.OnTacticalModeChanged.Subscribe(OnTacticalModeChanged);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            GameState.OnCombatEnd.Unsubscribe(OnCombatEnd);
            GameState.OnReset.Unsubscribe(OnGameStateReset);
            GameState.OnTacticalModeChanged.Unsubscribe(OnTacticalModeChanged);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Effect time and its event advance only while no tactical combat is running. Game
            // time is reported every frame regardless.
            if (!IsInTacticalCombat())
            {
                EffectTime += Time.deltaTime;
                OnEnvironmentTimeElapsed.Trigger(TimeType.EffectTime, Time.deltaTime);
            }
            OnEnvironmentTimeElapsed.Trigger(TimeType.GameTime, Time.deltaTime);

            if (EventDebug)
            {
                UIDebug.Instance.SetText("TacticalCombat", GetDebugOutput(), Color.cyan);
            }

            // Walks backwards so RemoveAt does not skip entries. Each expired lock is dropped, and
            // CheckPopLock clears the placeholder once no lock remains.
            for (int i = m_turnLockedBy.Count - 1; i >= 0; --i)
            {
                TurnLock turnLock = m_turnLockedBy[i];
                if (turnLock.IsTimedOut)
                {
                    object obj = m_turnLockedBy[i].Object;
                    UIDebug.LogOnScreenWarning("Turn order lock from " + GameUtilities.GetDebugName(obj) + " (" + obj.GetType().Name + ") timed out.", obj as UnityEngine.Object, UIDebug.Department.Programming, 10.0f);
                    m_turnLockedBy.RemoveAt(i);
                    CheckPopLock();
                }
            }

            // Both timers run only after the event has been started, so spin-up time does not
            // count toward a time-out.
            if (CurrentEvent != null && CurrentEvent.IsActive)
            {
                m_currentEventTimer += Time.deltaTime;
                if (!UIWindowManager.Instance.WindowHasHudHidden)
                {
                    CurrentEventRealTimer += Time.unscaledDeltaTime;
                }
                CurrentEvent.OnUpdate();
            }

            // Only one phase runs per frame: first a pending spin-down, then the spin-up
            // countdown, and the time-out check only when both are done. The spin-down routine
            // advances once per frame unless its current yield is a CustomYieldInstruction that
            // still wants to wait. When the routine finishes, FinishSpinDown moves to the new
            // head.
            if (!m_spinDownComplete)
            {
                CustomYieldInstruction customYieldInstruction = m_spinDownRoutine.Current as CustomYieldInstruction;
                if (customYieldInstruction == null || !customYieldInstruction.keepWaiting)
                {
                    m_spinDownComplete = !m_spinDownRoutine.MoveNext();
                }

                if (m_spinDownComplete)
                {
                    FinishSpinDown();
                }
            }
            else if (m_spinUpTimer > 0.0f)
            {
                m_spinUpTimer -= Time.deltaTime;
                if (m_spinUpTimer <= 0.0f)
                {
                    FinishSpinUp();
                }
            }
            else if (CurrentEvent != null)
            {
                // A zero or negative duration disables that check. For example, with
                // TimeOutDuration 10, a scaled timer at 10.02 pops the event even if the real-time
                // limit is 0.
                float timeOutDuration = CurrentEvent.TimeOutDuration;
                float timeOutDurationRealTime = CurrentEvent.TimeOutDurationRealTime;
                if ((timeOutDuration > 0.0f && m_currentEventTimer >= timeOutDuration) || (timeOutDurationRealTime > 0.0f && CurrentEventRealTimer >= timeOutDurationRealTime))
                {
                    // An active turn that times out first gets its next turn scheduled, as
                    // FinishTurn does, so the actor keeps a place in the queue.
                    if (CurrentEvent is TacticalTurnEvent && CurrentEvent.IsActive)
                    {
                        ScheduleNextTurn(CurrentEvent.Actor);
                    }
                    PopEvent();
                }
            }
        }

        /// <summary>
        /// Builds the on-screen dump of the current lock holders and the queue in order, head
        /// first.
        /// </summary>
        private string GetDebugOutput()
        {
            m_debugBuilder.Clear();
            m_debugBuilder.AppendLine("== Turn Locked By ==");
            foreach (TurnLock turnLock in m_turnLockedBy)
            {
                object obj = turnLock;
                m_debugBuilder.Append(" • ");
                m_debugBuilder.AppendLine(GameUtilities.GetDebugName(obj));
            }
            m_debugBuilder.AppendLine();

            m_debugBuilder.AppendLine("== Events ==");
            foreach (TacticalEvent evt in m_events)
            {
                m_debugBuilder.Append(" • ");
                m_debugBuilder.AppendLine(evt.ToString());
            }
            return m_debugBuilder.ToString();
        }

        /// <summary>
        /// EnterCombat calls this when a join makes IsInTacticalCombat turn true.
        /// </summary>
        private void OnTacticalCombatStart()
        {
            PartyManager.Instance.DeselectAllPartyMembers();

            // Start by round interval.
            m_events.Insert(0, new TacticalDelayEvent(1.0f));
            // Index 0 is never sorted, so the new one-second delay stays at the head and the
            // notify switches CurrentEvent to it. The previous head drops to index 1 and is sorted
            // with the rest of the round.
            NotifyEventOrderChanged();

            OnCombatStart.Trigger();
        }

        /// <summary>
        /// Handles GameState.OnCombatEnd by destroying all events, forgetting this round's joiners
        /// and reselecting the party.
        /// </summary>
        private void OnCombatEnd()
        {
            ClearEvents();

            m_hasBeenInCombatThisRound.Clear();
            PartyManager.Instance.SelectAllPartyMembers();
        }

        /// <summary>
        /// ClearEvents runs first. After it, the spin, timer, effect-time and lock state are all
        /// reset, so no old routine or lock carries over.
        /// </summary>
        private void OnGameStateReset(GameState.ResetStyle resetStyle)
        {
            ClearEvents();
            m_spinUpTimer = 0;
            m_spinDownRoutine = null;
            m_spinDownComplete = true;
            m_currentEventTimer = 0f;
            CurrentEventRealTimer = 0f;
            EffectTime = 0.0f;
            m_turnLockedBy.Clear();
        }

        /// <summary>
        /// Only a switch to Disabled clears the queue; other modes keep it.
        /// </summary>
        private void OnTacticalModeChanged(GameData.TacticalMode mode)
        {
            if (mode == GameData.TacticalMode.Disabled)
            {
                ClearEvents();
            }
        }

        /// <summary>
        /// True when tactical mode is enabled and the last NotifyEventOrderChanged found a turn
        /// event of an active party member.
        /// </summary>
        public static bool IsInTacticalCombat()
        {
            return IsTacticalModeEnabled && Instance.m_isPartyMemberInCombat;
        }

        /// <summary>
        /// A null object, or one without an AIController, falls back to the global check. Otherwise
        /// the character's own TacticalTurnEventCount decides.
        /// </summary>
        public static bool IsInTacticalCombat(GameObject character)
        {
            if (character == null)
            {
                return IsInTacticalCombat();
            }
            AIController ai = character.GetComponentUnlikely<AIController>();
            return ai != null ? (ai.TacticalTurnEventCount > 0) : IsInTacticalCombat();
        }

        public static bool IsInTacticalCombat(AIController character)
        {
            return character != null ? (character.TacticalTurnEventCount > 0) : IsInTacticalCombat();
        }

        /// <summary>
        /// True only while the projectile sits in the list of some TacticalProjectileTurnEvent.
        /// </summary>
        public static bool IsInTacticalCombat(Projectile projectile)
        {
            if (!IsInTacticalCombat() || Instance == null)
            {
                return false;
            }
            foreach (TacticalEvent evt in Instance.m_events)
            {
                TacticalProjectileTurnEvent pte = evt as TacticalProjectileTurnEvent;
                if (pte != null && pte.Projectiles.Contains(projectile))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The owner's own event receives the callback, and a null owner routes it to the
        /// environment event. The turn start and turn end helpers below follow the same rule.
        /// </summary>
        public static void SubscribeTimeElapsed(AIController owner, Action<TimeType, float> callback)
        {
            if (owner != null)
            {
                owner.OnTimeElapsed.Subscribe(callback);
            }
            else
            {
                OnEnvironmentTimeElapsed.Subscribe(callback);
            }
        }

        public static void UnsubscribeTimeElapsed(AIController owner, Action<TimeType, float> callback)
        {
            if (owner != null)
            {
                owner.OnTimeElapsed.Unsubscribe(callback);
            }
            else
            {
                OnEnvironmentTimeElapsed.Unsubscribe(callback);
            }
        }

        public static void SubscribeTurnStart(AIController owner, Action<AIController> callback)
        {
            if (owner != null)
            {
                owner.OnTurnStart.Subscribe(callback);
            }
            else
            {
                OnEnvironmentTurnStart.Subscribe(callback);
            }
        }

        public static void UnsubscribeTurnStart(AIController owner, Action<AIController> callback)
        {
            if (owner != null)
            {
                owner.OnTurnStart.Unsubscribe(callback);
            }
            else
            {
                OnEnvironmentTurnStart.Unsubscribe(callback);
            }
        }

        public static void SubscribeTurnEnd(AIController owner, Action<AIController> callback)
        {
            if (owner != null)
            {
                owner.OnTurnEnd.Subscribe(callback);
            }
            else
            {
                OnEnvironmentTurnEnd.Subscribe(callback);
            }
        }

        public static void UnsubscribeTurnEnd(AIController owner, Action<AIController> callback)
        {
            if (owner != null)
            {
                owner.OnTurnEnd.Unsubscribe(callback);
            }
            else
            {
                OnEnvironmentTurnEnd.Unsubscribe(callback);
            }
        }

        /// <summary>
        /// Adds a character to the queue unless it already has a turn event, whether a preview or
        /// not.
        /// </summary>
        public void EnterCombat(AIController character)
        {
            if (!IsTacticalModeEnabled)
            {
                return;
            }

            foreach (TacticalEvent evt in m_events)
            {
                TacticalTurnEvent pte = evt as TacticalTurnEvent;
                if (pte != null && pte.Actor == character)
                {
                    return;
                }
            }

            // A controllable party member has its current action cancelled as it joins.
            if (PartyManager.IsControllablePartyMember(character.PartyMember))
            {
                GameState.PlayerCharacter.CancelAction(character.gameObject);
            }

            bool wasInCombat = IsInTacticalCombat();
            int roundStart = RoundStartIndex;
            int insertIndex;
            // A character joining for the first time this round is inserted just before the
            // marker, into the current round, and is remembered. A character that already joined
            // this round goes just after the marker, into next round. For example, with [A, B,
            // RoundStart] a newcomer goes to index 2 and a returning character to index 3; the
            // notify then sorts it within that segment.
            if (m_hasBeenInCombatThisRound.Contains(character.gameObject))
            {
                insertIndex = roundStart + 1;
            }
            else
            {
                insertIndex = roundStart;
                m_hasBeenInCombatThisRound.Add(character.gameObject);
            }

            // Recovery is raised to the adjusted base only if it is currently lower; it is never
            // shortened.
            float baseDelayEnterCombat = (float)character.CharacterStats.AdjustRecoveryTime(EnterCombatBaseRecovery, null);
            if (character.CharacterStats.RecoveryTimer < baseDelayEnterCombat)
            {
                character.CharacterStats.StartRecovery(null, baseDelayEnterCombat);
            }

            m_events.Insert(insertIndex, new TacticalTurnEvent(character.gameObject));
            NotifyEventOrderChanged();

            // Combat start fires only when this join changes IsInTacticalCombat from false to
            // true.
            if (!wasInCombat && IsInTacticalCombat())
            {
                OnTacticalCombatStart();
            }
        }

        /// <summary>
        /// Removes every event whose Actor is the character, including previews and cast events,
        /// and destroys each one. Walking backwards keeps RemoveAt from skipping entries, and the
        /// single notify afterwards handles any head change.
        /// </summary>
        public void ExitCombat(AIController character)
        {
            if (!IsTacticalModeEnabled)
            {
                return;
            }
            bool bTurnEventRemoved = false;
            for (int i = m_events.Count - 1; i >= 0; --i)
            {
                TacticalEvent evt = m_events[i];

                if (evt.Actor == character)
                {
                    evt.OnDestroy();
                    m_events.RemoveAt(i);
                    bTurnEventRemoved = true;
                }
            }

            if (bTurnEventRemoved)
            {
                NotifyEventOrderChanged();
            }
        }

        /// <summary>
        /// Adding a lock is idempotent per object, compared by reference. A repeated call does not
        /// extend the existing time-out.
        /// </summary>
        public void LockTurn(object obj)
        {
            foreach (TurnLock lck in m_turnLockedBy)
            {
                if (lck.Object == obj)
                {
                    return;
                }
            }
            m_turnLockedBy.Add(new TurnLock(obj));
        }

        /// <summary>
        /// Removes only the first matching lock found from the end. CheckPopLock then clears the
        /// placeholder if nothing else holds the queue.
        /// </summary>
        public void UnlockTurn(object obj)
        {
            for (int i = m_turnLockedBy.Count - 1; i >= 0; --i)
            {
                if (m_turnLockedBy[i].Object == obj)
                {
                    m_turnLockedBy.RemoveAt(i);
                    CheckPopLock();
                    return;
                }
            }
        }

        /// <summary>
        /// Ignored unless the character owns the current turn event and that event has started.
        /// </summary>
        public void FinishTurn(AIController character, PassTurnStyle style)
        {
            if (!IsTacticalModeEnabled)
            {
                return;
            }
            TacticalTurnEvent turnEvent = CurrentEvent as TacticalTurnEvent;
            if (turnEvent == null || turnEvent.Actor != character || !turnEvent.IsActive)
            {
                return;
            }

            turnEvent.PassStyle = style;
            try
            {
                // Both ScheduleNextTurn and RemoveEvent notify; the lock makes those calls only
                // sort. The notify after finally then switches to the new head once.
                m_refreshCurrentEventLocked = true;
                ScheduleNextTurn(character);
                RemoveEvent(m_events.IndexOf(turnEvent));
            }
            finally
            {
                m_refreshCurrentEventLocked = false;
            }
            NotifyEventOrderChanged();
        }

        /// <summary>
        /// A delay needs an action left, at least a full round of movement, no Terrified behaviour,
        /// and at least one event after the character's turn in the current round. With [A, B,
        /// RoundStart], A may delay but B may not.
        /// </summary>
        public bool GetCanDelayTurn(AIController character)
        {
            AIBehaviorType behaviorType = character.GetCurrentBehaviorType();
            if (!character.AvailableAction || character.AvailableMovement < MovementTimePerRound ||
                behaviorType == AIBehaviorType.Terrified)
            {
                return false;
            }

            int index = GetTurnEventIndex(character);
            return index >= 0 && index < RoundStartIndex - 1;
        }

        public void DelayTurn(AIController character, PassTurnStyle style)
        {
            if (!GetCanDelayTurn(character))
            {
                return;
            }

            m_refreshCurrentEventLocked = true;
            try
            {
                int index = GetTurnEventIndex(character);
                if (index < 0)
                {
                    Debug.LogError("DelayTurn: Failed to find character turn.", character);
                }
                else
                {
                    GameState.PlayerCharacter.CancelAction(character.gameObject);

                    // Read before the turn is removed: the initiative of the last current-round
                    // event, which the delayed turn will follow.
                    float delayInit = m_events[RoundStartIndex - 1].InitiativeDelay;
                    TacticalTurnEvent turnEvent = (TacticalTurnEvent)m_events[index];
                    turnEvent.SkipTurnEnd = true;                               // This prevents Mind_TurnEnds event from being triggered.
                    turnEvent.OnDestroy();
                    // Uses RemoveAt on the list rather than RemoveEvent, so no notify runs and no
                    // lock placeholder is added here.
                    m_events.RemoveAt(index);

                    TacticalTurnEvent preview = FindNextTurnPreview(character);
                    if (preview == null)
                    {
                        preview = new TacticalTurnEvent(character.gameObject);
                    }
                    preview.SkipTurnStart = true;                               // This prevents Mind_TurnBegns event from being triggered on the next turn.

                    // Removing the turn moved the marker down by one. A preview already last in
                    // the current round keeps its own initiative; any other preview, or a newly
                    // created one that is not in the list, gets delayInit + 1 and is placed at the
                    // end of the current round. Example: with [A, B 2, C 4, RoundStart], delaying
                    // A reads 4, removes A and puts A's turn at 5 before the marker, giving [B, C,
                    // A, RoundStart].
                    if (m_events.IndexOf(preview) == RoundStartIndex - 1)
                    {
                        preview.SetOverrideInitiative(preview.InitiativeDelay);
                        preview.SetPreview(false);
                    }
                    else
                    {
                        preview.SetOverrideInitiative(delayInit + ImmediateTimeThreshold);

                        // Manually insert into the list. It looks like the insertion point gets
                        // determined by comparison and if we compare equal it keeps looking even
                        // though we want it to insert into that spot.
                        m_events.Remove(preview);
                        preview.SetPreview(false);
                        m_events.Insert(RoundStartIndex, preview);
                    }
                }
            }
            finally
            {
                m_refreshCurrentEventLocked = false;
            }
            NotifyEventOrderChanged();
        }

        // This adds a new turn to the end of the turn order list for the next time the specified character gets a turn.
        private void ScheduleNextTurn(AIController character)
        {
            // Reuses the character's preview in place by making it a real turn. A new turn is
            // appended after the marker only when no preview exists.
            TacticalTurnEvent nextTurn = FindNextTurnPreview(character);
            if (nextTurn == null)
            {
                nextTurn = new TacticalTurnEvent(character.gameObject);
                m_events.Add(nextTurn);
            }
            nextTurn.SetPreview(false);
            NotifyEventOrderChanged();
        }

        //This is used by the Tactical Bar to make a preview for characters with no turn.
        private TacticalTurnEvent CreateNextTurnPreview(AIController character)
        {
            // Returns the existing preview, or a new preview that is not yet in the list; callers
            // decide where it goes. Single-argument calls in this class bind here rather than to
            // the public overload, because C# prefers a candidate that needs no default arguments.
            TacticalTurnEvent turnPreview = FindNextTurnPreview(character);
            if (turnPreview == null)
            {
                turnPreview = new TacticalTurnEvent(character.gameObject);
                turnPreview.SetPreview(true);
            }
            return turnPreview;
        }

        // This creates a preview for this character's next turn exactly like what will happen when they pass.
        // It is marked to never push down the other events even if the preview gets an OverrideInit/FixInit.
        // Don't add an Init Modifier for this one since they will not evaluate stats during this creation event.
        public TacticalTurnEvent CreateDelayedTurnPreview(AIController character, float initiativeMod)
        {
            // Returns null while tactical mode is off. Otherwise the preview, which may be new,
            // ends up in the current round.
            if (!IsTacticalModeEnabled)
            {
                return null;
            }

            //Get the character's next turn:
            TacticalTurnEvent turnPreview = CreateNextTurnPreview(character);

            //If it exists, add a preview modifier to it and return:
            turnPreview.PreviewInitiativeModifier = initiativeMod;

            //Move the character to right after the current active turn:
            if (m_events.IndexOf(turnPreview) != RoundStartIndex - 1)
            {
                //This will also work for new turn previews:
                m_events.Remove(turnPreview);
                // RoundStartIndex is read after Remove, so it still points at the marker.
                // Inserting there makes the preview the last entry of the current round before the
                // notify sorts it.
                m_events.Insert(RoundStartIndex, turnPreview);
                NotifyEventOrderChanged();
            }

            return turnPreview;
        }

        // This creates a preview for this character's next turn exactly like what will happen when they pass.
        // Unlike CreateDelayedTurnPreview, this will push down subsequent events if OverrideInit/FixInit extends past them,
        //  as well as try to give this character an initiative to end the round but no more.
        // This should not be used by the tactical bar
        public TacticalTurnEvent CreateNextTurnPreview(AIController character, float initiativeMod = 0)
        {
            if (!IsTacticalModeEnabled)
            {
                return null;
            }

            //Get the character's next turn:
            TacticalTurnEvent turnPreview = CreateNextTurnPreview(character);

            //Remove the previews and add it to the end:
            m_events.Remove(turnPreview);
            // The end of the list lies past the marker, so the notify sorts the preview among next
            // round's events.
            m_events.Add(turnPreview);
            turnPreview.PreviewInitiativeModifier = initiativeMod;

            NotifyEventOrderChanged();

            return turnPreview;
        }

        public TacticalCastFinishedEvent CreateLongCastPreview(AttackBase attack, AIController character)
        {
            if (!IsTacticalModeEnabled)
            {
                return null;
            }

            // An existing preview for the same attack and caster is returned as it is. Otherwise
            // any other cast preview is dropped first, and the new preview starts from the
            // caster's turn initiative, or from 0 when the caster has no turn event.
            TacticalCastFinishedEvent evt = FindLongCastPreview(attack, character);
            if (evt == null)
            {
                RemoveLongCastPreviews();

                float startInitiative = 0.0f;
                TacticalTurnEvent turn = GetTurnEvent(character);
                if (turn != null)
                {
                    startInitiative = turn.InitiativeDelay;
                }

                evt = new TacticalCastFinishedEvent(attack, character.gameObject, startInitiative, false);
                AddCastFinishedEvent(evt);
            }

            return evt;
        }

        /// <summary>
        /// Attaches the running attack state either to a matching preview or to a new cast event.
        /// The new event is built the same way as in CreateLongCastPreview, with the surprise-round
        /// flag passed through.
        /// </summary>
        public TacticalCastFinishedEvent StartLongCast(AttackBaseState attackState, bool isSurpriseRound)
        {
            TacticalCastFinishedEvent evt = FindLongCastPreview(attackState.Attack, attackState.OwnerAI);
            if (evt == null)
            {
                float startInitiative = 0.0f;
                TacticalTurnEvent turn = GetTurnEvent(attackState.OwnerAI);
                if (turn != null)
                {
                    startInitiative = turn.InitiativeDelay;
                }

                evt = new TacticalCastFinishedEvent(attackState.Attack, attackState.Owner, startInitiative, isSurpriseRound);
                evt.SetAttackState(attackState);
                AddCastFinishedEvent(evt);
            }
            else
            {
                evt.SetAttackState(attackState);
            }

            return evt;
        }

        /// <summary>
        /// Searches only the current round, [0, RoundStartIndex), for the sorted position; a
        /// negative result is the complement of the insertion point. If that point is at or past
        /// the marker, the cast falls after everything this round. Its delay is then adjusted by
        /// minus the last current-round event's InitiativeDelay and the cast is appended to next
        /// round. Otherwise it is inserted into the current round.
        /// </summary>
        private void AddCastFinishedEvent(TacticalCastFinishedEvent castEvent)
        {
            int roundStartIndex = RoundStartIndex;
            int eventIndex = m_events.BinarySearch(0, roundStartIndex, castEvent, TacticalEventComparer.Instance);
            if (eventIndex < 0)
            {
                eventIndex = ~eventIndex;
            }

            if (eventIndex >= roundStartIndex)
            {
                castEvent.AdjustInitiativeDelay(-m_events[roundStartIndex - 1].InitiativeDelay);
                m_events.Add(castEvent);
            }
            else
            {
                m_events.Insert(eventIndex, castEvent);
            }

            NotifyEventOrderChanged();
        }

        /// <summary>
        /// Searches from the end and matches only previews with the same attack and caster.
        /// </summary>
        private TacticalCastFinishedEvent FindLongCastPreview(AttackBase attack, AIController character)
        {
            for (int i = m_events.Count - 1; i >= 0; --i)
            {
                TacticalCastFinishedEvent evt = m_events[i] as TacticalCastFinishedEvent;
                if (evt != null && evt.IsPreview && evt.Attack == attack && evt.Actor == character)
                {
                    return evt;
                }
            }
            return null;
        }


        /// <summary>
        /// Clears nonzero initiative modifiers on turn previews, and notifies only if one changed.
        /// </summary>
        public void ResetTurnPreviewInitative()
        {
            bool changed = false;
            for (int i = m_events.Count - 1; i >= 0; --i)
            {
                TacticalTurnEvent evt = m_events[i] as TacticalTurnEvent;
                if (evt != null && evt.IsPreview && evt.PreviewInitiativeModifier != 0.0f)
                {
                    evt.PreviewInitiativeModifier = 0.0f;
                    changed = true;
                }
            }
            if (changed)
            {
                NotifyEventOrderChanged();
            }
        }

        /// <summary>
        /// Removes all cast previews while holding back the head switch, then notifies once. The
        /// return value tells NotifyEventOrderChanged that this nested notify has already handled
        /// the head change.
        /// </summary>
        public bool RemoveLongCastPreviews()
        {
            bool changed = false;
            m_refreshCurrentEventLocked = true;
            try
            {
                for (int i = m_events.Count - 1; i >= 0; --i)
                {
                    TacticalCastFinishedEvent evt = m_events[i] as TacticalCastFinishedEvent;
                    if (evt != null && evt.IsPreview)
                    {
                        RemoveEvent(i);
                        changed = true;
                    }
                }
            }
            finally
            {
                m_refreshCurrentEventLocked = false;
            }

            if (changed)
            {
                NotifyEventOrderChanged();
            }

            return changed;
        }

        /// <summary>
        /// Removes every cast event tied to this attack state; each RemoveEvent call notifies on
        /// its own.
        /// </summary>
        public void FinishLongCast(AttackBaseState attackState)
        {
            for (int i = m_events.Count - 1; i >= 0; --i)
            {
                TacticalCastFinishedEvent evt = m_events[i] as TacticalCastFinishedEvent;
                if (evt != null && evt.AttackState == attackState)
                {
                    RemoveEvent(i);
                }
            }
        }

        /// <summary>
        /// Takes the projectile out of every projectile turn. Because of the short-circuit, an
        /// event is removed only when this call emptied its list.
        /// </summary>
        public void RemoveProjectileTurn(Projectile projectile)
        {
            for (int i = m_events.Count - 1; i >= 0; --i)
            {
                TacticalProjectileTurnEvent evt = m_events[i] as TacticalProjectileTurnEvent;
                if (evt != null && evt.Projectiles.Remove(projectile) && evt.Projectiles.Count == 0)
                {
                    RemoveEvent(i);
                }
            }
        }

        /// <summary>
        /// Rebuilds this round's joiner set from every queued turn event, previews included, then
        /// makes sure a round marker exists.
        /// </summary>
        public void PushRoundStart()
        {
            m_hasBeenInCombatThisRound.Clear();

            foreach (TacticalEvent evt in m_events)
            {
                TacticalTurnEvent turnEvt = evt as TacticalTurnEvent;
                if (turnEvt != null && turnEvt.Actor != null)
                {
                    m_hasBeenInCombatThisRound.Add(turnEvt.Actor.gameObject);
                }
            }

            CheckForRoundEvent();
        }

        /// <summary>
        /// Returns the first turn event for the owner, scanning from the front, which may be a
        /// preview; returns null when there is none.
        /// </summary>
        public TacticalTurnEvent GetTurnEvent(AIController owner)
        {
            int idx = GetTurnEventIndex(owner);
            return idx < 0 ? null : (TacticalTurnEvent)m_events[idx];
        }

        private int GetTurnEventIndex(AIController owner)
        {
            for (int i = 0; i < m_events.Count; ++i)
            {
                TacticalTurnEvent turnEvent = m_events[i] as TacticalTurnEvent;
                if (turnEvent != null && turnEvent.Actor == owner)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scans from the back for the character's preview turn, so it finds the one latest in the
        /// list.
        /// </summary>
        private TacticalTurnEvent FindNextTurnPreview(AIController character)
        {
            for (int i = m_events.Count - 1; i >= 0; --i)
            {
                TacticalTurnEvent turnEvent = m_events[i] as TacticalTurnEvent;
                if (turnEvent != null && turnEvent.Actor == character && turnEvent.IsPreview)
                {
                    return turnEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Groups projectiles with the same origin into one event. Immediate projectiles search the
        /// current round after the head, indices 1 to RoundStartIndex - 1, while others search
        /// after the marker. With no marker the non-immediate range is empty, because it starts
        /// past the end. A new immediate event gets zero initiative delay and joins this round; a
        /// new normal event is appended.
        /// </summary>
        public void PushNewProjectileTurn(Projectile projectile, bool immediate)
        {
            if (!IsTacticalModeEnabled)
            {
                return;
            }

            int startIdx = immediate ? 1 : RoundStartIndex + 1;
            int endIdx = immediate ? RoundStartIndex - 1 : m_events.Count - 1;

            for (int i = startIdx; i <= endIdx; ++i)
            {
                TacticalProjectileTurnEvent evt = m_events[i] as TacticalProjectileTurnEvent;
                if (evt != null && evt.HasSameOrigin(projectile))
                {
                    evt.Projectiles.Add(projectile);
                    return;
                }
            }
            TacticalProjectileTurnEvent turnEvt = new TacticalProjectileTurnEvent(projectile);
            if (immediate)
            {
                turnEvt.OverrideInitiativeDelay = 0.0f;
                PushEventThisRound(turnEvt);
            }
            else
            {
                PushEvent(turnEvt);
            }
        }

        /// <summary>
        /// Appends to the end, which is next round when a marker exists; the notify then sorts the
        /// event there.
        /// </summary>
        public void PushEvent(TacticalEvent evt)
        {
            if (!IsTacticalModeEnabled)
            {
                // Blow off the event.
                return;
            }

            m_events.Add(evt);
            NotifyEventOrderChanged();
        }

        /// <summary>
        /// Inserts just before the marker, so the event is sorted into the current round.
        /// </summary>
        public void PushEventThisRound(TacticalEvent evt)
        {
            if (!IsTacticalModeEnabled)
            {
                // Blow off the event.
                return;
            }

            m_events.Insert(RoundStartIndex, evt);
            NotifyEventOrderChanged();
        }

        /// <summary>
        /// Once nothing holds a lock and the game is not over, every TacticalTurnLockedEvent
        /// placeholder is removed, letting the next real event become the head.
        /// </summary>
        private void CheckPopLock()
        {
            if (!TurnLocked)
            {
                bool popped = false;
                for (int i = m_events.Count - 1; i >= 0; --i)
                {
                    if (m_events[i] is TacticalTurnLockedEvent)
                    {
                        m_events.RemoveAt(i);
                        popped = true;
                    }
                }

                if (popped)
                {
                    NotifyEventOrderChanged();
                }
            }
        }

        /// <summary>
        /// Removes the head; an empty queue is ignored.
        /// </summary>
        public void PopEvent()
        {
            if (m_events.Count > 0)
            {
                RemoveEvent(0);
            }
        }

        /// <summary>
        /// Destroys the event, removes it and notifies; out-of-range indices throw. When the head
        /// is removed while TurnLocked, a TacticalTurnLockedEvent takes the head instead, and the
        /// queue waits on it until CheckPopLock removes it.
        /// </summary>
        private void RemoveEvent(int index)
        {
            if (index < 0 || index >= m_events.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
            TacticalEvent evt = m_events[index];
            evt.OnDestroy();
            m_events.RemoveAt(index);

            if (index == 0 && TurnLocked)
            {
                m_events.Insert(0, new TacticalTurnLockedEvent());
            }

            NotifyEventOrderChanged();
        }

        /// <summary>
        /// CurrentEvent is cleared before the notify, so the empty head matches it and no OnEnd
        /// spin-down runs for the destroyed events.
        /// </summary>
        private void ClearEvents()
        {
            foreach (TacticalEvent evt in m_events)
            {
                evt.OnDestroy();
            }
            CurrentEvent = null;
            m_events.Clear();
            NotifyEventOrderChanged();
        }

        /// <summary>
        /// Central refresh after any queue edit. The marker must exist before RoundStartIndex is
        /// read for the sort ranges, so CheckForRoundEvent runs first.
        /// </summary>
        public void NotifyEventOrderChanged()
        {
            CheckForRoundEvent();

            int roundStart = RoundStartIndex;
            int idx = 1;

            // Index 0 is excluded, so sorting never moves the head. The current round is [1,
            // roundStart) and next round is everything after the marker. Both sorts are stable,
            // keeping insertion order between events that compare equal.
            m_events.StableSort(idx, roundStart - idx, TacticalEventComparer.Instance.Compare);

            idx = roundStart + 1;
            m_events.StableSort(idx, m_events.Count - idx, TacticalEventComparer.Instance.Compare);

            // A cast-finished event that sorts after a turn of its own caster is moved to just
            // before the first such turn after the head. For example, [X, A turn, B turn, A cast]
            // becomes [X, A cast, A turn, B turn].
            for (int i = 1; i < m_events.Count; ++i)
            {
                TacticalCastFinishedEvent castEvt = m_events[i] as TacticalCastFinishedEvent;
                if (castEvt != null)
                {
                    for (int playerIdx = 1; playerIdx < i; ++playerIdx)
                    {
                        TacticalTurnEvent turnEvt = m_events[playerIdx] as TacticalTurnEvent;
                        if (turnEvt != null && turnEvt.Actor == castEvt.Actor)
                        {
                            m_events.RemoveAt(i);
                            m_events.Insert(playerIdx, castEvt);
                            break;
                        }
                    }
                }
            }

            // Previews count too, since any TacticalTurnEvent of an active party member sets the
            // flag.
            m_isPartyMemberInCombat = false;
            foreach (TacticalEvent evt in m_events)
            {
                TacticalTurnEvent turnEvent = evt as TacticalTurnEvent;
                if (turnEvent != null && PartyManager.Instance.IsActivePartyMember(turnEvent.Actor.PartyMember))
                {
                    m_isPartyMemberInCombat = true;
                    break;
                }
            }

            TacticalEvent first = m_events.FirstOrDefault();
            // The head has changed and no caller is batching edits.
            if (first != CurrentEvent && !m_refreshCurrentEventLocked)
            {
                // Any head change drops cast previews. If some were removed, that call's own
                // notify has already ended the old event and fired OnEventOrderChanged, so this
                // pass stops here.
                if (RemoveLongCastPreviews())
                {
                    return;
                }

                // A started event is deactivated and its OnEnd routine advanced once. If the
                // routine finishes at once the switch happens now; otherwise OnyxUpdate keeps
                // stepping it. An event still spinning up is not ended, and its pending spin-up is
                // cancelled.
                if (CurrentEvent != null && CurrentEvent.IsActive)
                {
                    CurrentEvent.IsActive = false;
                    m_spinDownRoutine = CurrentEvent.OnEnd();
                    m_spinDownComplete = !m_spinDownRoutine.MoveNext();
                }
                m_spinUpTimer = 0f;

                if (m_spinDownComplete)
                {
                    FinishSpinDown();
                }
            }

            OnEventOrderChanged.Trigger();
        }

        /// <summary>
        /// Completes the switch. It tells the camera the old actor is done, makes the head current
        /// with fresh timers and runs OnPreStart. It then starts the event at once when its spin-up
        /// duration is zero or less.
        /// </summary>
        private void FinishSpinDown()
        {
            if (CurrentEvent != null && CurrentEvent.Actor != null)
            {
                SmartCamera.Instance.OnStopsBeingCurrentActor(CurrentEvent.ActorGameObject);
            }

            CurrentEvent = m_events.FirstOrDefault();
            m_currentEventTimer = 0f;
            CurrentEventRealTimer = 0f;
            if (CurrentEvent != null)
            {
                m_spinUpTimer = CurrentEvent.SpinUpDuration;
                CurrentEvent.OnPreStart();
            }
            else
            {
                m_spinUpTimer = 0.0f;
            }

            if (m_spinUpTimer <= 0.0f)
            {
                FinishSpinUp();
            }
        }

        /// <summary>
        /// Starts the current event only once. CurrentEvent is read again before the camera call,
        /// because OnStart or OnEventStart listeners may edit the queue and replace or clear it.
        /// </summary>
        private void FinishSpinUp()
        {
            if (CurrentEvent != null)
            {
                if (!CurrentEvent.IsActive)
                {
                    CurrentEvent.IsActive = true;
                    CurrentEvent.OnStart();
                    OnEventStart.Trigger(CurrentEvent);
                }

                if (CurrentEvent != null && CurrentEvent.ActorGameObject != null)
                {
                    SmartCamera.Instance.OnBecomesCurrentActor(CurrentEvent.ActorGameObject);
                }
            }
        }

        /// <summary>
        /// Records whether a marker exists, and appends one at the end only when there is no marker
        /// yet and at least one turn event is queued. With no turn events no marker is added, and
        /// an existing marker is never removed here.
        /// </summary>
        private void CheckForRoundEvent()
        {
            m_hasRoundStart = false;
            bool hasCombatants = false;
            foreach (TacticalEvent evt in m_events)
            {
                if (evt is TacticalRoundStartEvent)
                {
                    m_hasRoundStart = true;
                }
                else if (evt is TacticalTurnEvent)
                {
                    hasCombatants = true;
                }
            }

            if (!m_hasRoundStart)
            {
                if (hasCombatants)
                {
                    m_events.Add(new TacticalRoundStartEvent());
                    m_hasRoundStart = true;
                }
            }
        }
    }
}
