/*
 * Moves the camera toward a focus point built from lists of tracked objects: party members,
 * enemies, the current tactical actor, barking NPCs, points of interest and scripted objects. Each
 * LateUpdate prunes dead entries, ticks timers and refilters the primary list on a schedule. It
 * also caches a focus point projected onto the plane through the camera's transform, and
 * GetCameraFocusLocation moves the camera toward that point with a damped spring. Party, combat
 * and level events rebuild the lists and switch following on or off, and camera pans suspend
 * tracking for a while. A kill cam can briefly take over focus, zoom and time scale when party
 * members or enemies die, are knocked down or are gibbed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.AI;

using Game.GameData;
using Game.UI;
using Onyx;
using Debug = UnityEngine.Debug;

namespace Game
{
    /// <summary>
    /// A single instance is reached through the singleton base. ShouldUseSmartCameraFocusLocation
    /// reports whether the focus computed here should drive the camera, and GetCameraFocusLocation
    /// returns the next spring-smoothed position. The public On... hooks and the Add/Remove follow
    /// methods feed it events and objects.
    /// </summary>
    public class SmartCamera : SingletonBehavior<SmartCamera>
    {
        /// <summary>
        /// Each value keys one list in m_trackedObjects. Values must run without gaps from zero up
        /// to Count, because InitializeDefaultValues, OnyxDisable, OnyxLateUpdate and
        /// DrawCameraDebug walk the dictionary by casting the integers 0..Count-1 back to this
        /// enum.
        /// </summary>
        public enum TrackingTargetType
        {
            SelectedPartyMember = 0,
            ActivePartyMember = 1,
            Enemy = 2,
            Mouse = 3,
            Projectile = 4,
            NPCBark = 5,
            PointOfInterest = 6,
            ScriptedObject = 7,
            CurrentActor = 8,

            // Must be last
            Count = 9,
        }

        /// <summary>
        /// Set through SetCameraTrackingState. ForceDisabled and ForceEnabled decide
        /// ShouldUseSmartCameraFocusLocation outright once the loading, cutscene and pausing-window
        /// checks have passed. UsingSmartSettings falls through to the kill cam, follow flag, style
        /// and pan-hold rules.
        /// </summary>
        public enum TrackingState
        {
            ForceEnabled = 0,
            ForceDisabled = 1,
            UsingSmartSettings = 2,
        }

        /// <summary>
        /// Recomputed by GetCameraTrackingStyle on every refilter. It picks the primary list
        /// (SelectedPartyMember, ActivePartyMember or CurrentActor) and decides which extra targets
        /// may widen the focus bounds.
        /// </summary>
        public enum CameraTrackingStyle
        {
            Normal = 0,
            Combat = 1,
            TacticalCombat = 2
        }

        /// <summary>
        /// Kill-cam triggers handled by HandleOverrideTrackingEvent. Each has its own frequency
        /// option, cooldown pair, rule for being "last", and on-screen text.
        /// </summary>
        public enum CombatTrackingEvent
        {
            HostileDeath = 0,
            HostileGibbed = 1,
            FriendlyKnockedDown = 2,
            FriendlyPermanentDeath = 3,
        }

        /// <summary>
        /// Raised with the new value only when the follow flag actually flips, from StartFollow,
        /// CancelFollow or OnPartyMoveCommand.
        /// </summary>
        public OnyxEvent<bool> OnFollowActiveChanged = new OnyxEvent<bool>();

        /// <summary>
        /// When AllowTrackingDuringCombat is false, ShouldUseSmartCameraFocusLocation returns false
        /// in both Combat and TacticalCombat styles, unless the state is forced or a kill cam is
        /// running.
        /// </summary>
        [Header("Global Settings")]
        public bool AllowTrackingDuringCombat = false;
        [HideInInspector]
        public bool AutoTrackProjectiles = false;
        /// <summary>
        /// Divides the squared tune to get spring stiffness. With tune 5 and factor 4 the stiffness
        /// is 25 / 4 = 6.25 per axis.
        /// </summary>
        public float SpringDampFactor = 4f;
        /// <summary>
        /// Gates the Normal style only; combat styles use AllowTrackingDuringCombat instead.
        /// </summary>
        public bool AllowTrackingOutOfCombat = true;

        [Header("Mouse Look Ahead - Hold Z")]
        public bool ApplyMouseLookAhead = true;

        [Header("Party Look Ahead")]
        public bool ApplyPartyWalkLookAhead = true;

        [Header("NPC Barks")]
        public bool ApplyNPCBarkFocus = true;

        [Header("Points of Interest")]
        public bool ApplyPointOfInterestFocus = false;

        [Header("Designer Scripted Focus")]
        public bool ApplyScriptedObjectFocus = false;

        [HideInInspector]
        public bool LerpFocusPosition = false;

        [Header("Combat")]
        public bool ApplyEnemyFocus = false;

        /// <summary>
        /// FilterPrimaryTargetsToTrack compares this against a squared distance from the lead
        /// member to the group centre. The default 64 therefore starts dropping members once the
        /// centre is more than 8 units from the lead.
        /// </summary>
        public float MaxDistanceFromPartyLeaderBeforeDropping = 64f;

        /// <summary>
        /// MouseHedgePercentage is the weight of the cursor point in a weighted average with the
        /// bounds centre. At 0.65 the focus lands 0.65 / 1.65, about 39 percent, of the way from
        /// the centre to the cursor.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float MouseHedgePercentage = 0.65f;

        /// <summary>
        /// Caps the push along the last move direction. The push is half the distance from the
        /// party bounds to the clicked point, so a click 6 units out gives 3, and one 20 units out
        /// is capped at 5.
        /// </summary>
        public float MaxMovementLookAhead = 5f;
        /// <summary>
        /// Seconds the walk look-ahead stays on after a move command. The timer only counts down on
        /// frames when no selected party member is moving.
        /// </summary>
        public float TimeToAllowMovementLookAheadAfterNoMovement = 3f;

        /// <summary>
        /// The nearest barking NPC counts only if Distance2DSquared from the primary centre is at
        /// most the square of this value.
        /// </summary>
        public float MaxDistanceToTrackBarks = 15f;

        /// <summary>
        /// Fraction of the way from the primary centre toward the nearest barking NPC that is added
        /// to the bounds. At 0.33, an NPC 9 units away adds a point 2.97 units out.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float BarkHedgePercentage = 0.33f;

        /// <summary>
        /// Same check as the bark distance, applied to the nearest point of interest.
        /// </summary>
        public float MaxDistanceToTrackPOIs = 15f;

        /// <summary>
        /// Same hedge as BarkHedgePercentage, applied to the nearest point of interest.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float POIHedgePercentage = 0.33f;

        /// <summary>
        /// Applied to every scripted object in the list, not just the nearest, and with no distance
        /// limit.
        /// </summary>
        public float ScriptedObjectHedgePercentage = 0.33f;

        /// <summary>
        /// Used only when LerpFocusPosition is set. The blend per frame is Clamp01(deltaTime *
        /// strength), so at 60 fps a strength of 10 closes about 17 percent of the remaining gap
        /// each frame.
        /// </summary>
        [HideInInspector]
        public float CurrentFocusLerpStrengh = 10f;

        /// <summary>
        /// Measured as a squared distance from the last party bounds, not their centre. It also
        /// decides whether hostile deaths and gibs may trigger the kill cam.
        /// </summary>
        public float MaxDistanceToTrackEnemies = 15f;

        /// <summary>
        /// When RefocusOnMovementSelection is set, a move command shortens any pan hold to at most
        /// 0.1 seconds.
        /// </summary>
        [Space(10)]
        [Header("Follow On / Off Toggles")]
        public bool RefocusOnMovementSelection = true;
        /// <summary>
        /// When set, a pan also clears the follow flag. Tracking then stays off after the
        /// PanDisableTime hold ends, until something calls StartFollow or a move command turns
        /// follow back on.
        /// </summary>
        public bool DisableFollowOnCameraPan = true;
        /// <summary>
        /// When set, OnPartyMoveCommand turns the follow flag on without resetting the pan hold the
        /// way StartFollow does.
        /// </summary>
        public bool EnableFollowOnPartyMoveCommand = true;
        /// <summary>
        /// PanDisableTime is the number of seconds tracking is held off after a pan, a point focus
        /// or a level load with the smart camera enabled.
        /// </summary>
        [Header("Timers")]
        public float PanDisableTime = 5f;
        /// <summary>
        /// Seconds the stiffer MovementSpringTune stays in use. Move commands, selection changes,
        /// the look-ahead key and new current actors reset it; it decays only while no selected
        /// member is moving.
        /// </summary>
        public float TimeToAllowStrongSpringMovementAfterNoMovement = 3f;
        /// <summary>
        /// m_followActive is the follow flag exposed by IsFollowActive. Because it is static, every
        /// instance of the class shares it.
        /// </summary>
        [Space(10)]
        [SerializeField]
        private static bool m_followActive = false;
        /// <summary>
        /// Per-axis tune values. A larger tune gives both a stiffer spring and stronger damping in
        /// GetCameraFocusLocation.
        /// </summary>
        [Header("Springs")]
        public Vector3 MovementSpringTune = new Vector3(10f, 10f, 10f);
        public Vector3 NoMovementSpringTune = new Vector3(5f, 5f, 5f);

        public bool IsFollowActive { get { return m_followActive; } }

        /// <summary>
        /// While positive, the smart path in ShouldUseSmartCameraFocusLocation returns false. It
        /// counts down in scaled time and is cleared by holding the look-ahead key.
        /// </summary>
        float m_preventTrackingTimer = 0f;
        /// <summary>
        /// While positive, SpringTune returns MovementSpringTune instead of NoMovementSpringTune.
        /// </summary>
        float m_timeToUseStrongSpring = 0;
        /// <summary>
        /// While positive and outside combat styles, GetFocusWorldLocation pushes the focus along
        /// m_movementLookAheadDirection.
        /// </summary>
        float m_timeToAllowMovementLookAhead = 0f;
        /// <summary>
        /// Spring velocity carried from one GetCameraFocusLocation call to the next.
        /// </summary>
        Vector3 m_smoothTrackingVelocity;
        /// <summary>
        /// Distance from the selected party bounds to the move target; it is zero when the click
        /// falls inside the bounds.
        /// </summary>
        float m_lastMovementCommandDistanceDistanceFromParty = 0f;
        /// <summary>
        /// Unit vector from the selected party centre toward the last move target.
        /// </summary>
        Vector3 m_movementLookAheadDirection;

        TrackingState m_cameraTrackingState = TrackingState.UsingSmartSettings;
        /// <summary>
        /// Vector3.zero is treated as "not yet computed" by GetCameraFocusLocation.
        /// </summary>
        Vector3 m_currentFocusPosition = new Vector3();

        /// <summary>
        /// Holds one list per tracking type. All lists are created up front in
        /// InitializeDefaultValues, so the indexer lookups used throughout never miss.
        /// </summary>
        Dictionary<TrackingTargetType, List<GameObject>> m_trackedObjects = DictionaryHelper.CreateWithEnumKey<TrackingTargetType, List<GameObject>>();

        /// <summary>
        /// Priority order: the look-ahead key doubles the movement tune; otherwise a running
        /// strong-spring timer selects the movement tune; otherwise the softer tune is used.
        /// </summary>
        public Vector3 SpringTune
        {
            get
            {
                // If we're doing the look ahead then obviously strong spring is required.
                if (m_mouseBiasBeingTracked)
                {
                    return MovementSpringTune * 2;
                }
                else if (m_timeToUseStrongSpring > 0)
                {
                    return MovementSpringTune;
                }
                else
                {
                    return NoMovementSpringTune;
                }
            }
        }

        /// <summary>
        /// Written by GetFocusWorldLocation on frames with a positive delta time. OnyxLateUpdate
        /// reads it before the new focus is computed, so it sees the previous frame's value.
        /// </summary>
        bool m_mouseBiasBeingTracked = false;

        /// <summary>
        /// Set by a pan during a combat style. It blocks combat tracking until combat starts or
        /// ends, a new current actor arrives, or the style leaves combat.
        /// </summary>
        bool m_disableFollowDueToUserCombatCameraAction = false;
        /// <summary>
        /// When the filtered primary list is empty, the focus bounds collapse to this point, so the
        /// camera holds its last target.
        /// </summary>
        Vector3 m_lastTrackedPartyPosition;
        /// <summary>
        /// Used by EnemyInViewToTrack to measure enemy distance from the party's box rather than
        /// from a single point.
        /// </summary>
        Bounds m_lastTrackedPartyBounds;
        /// <summary>
        /// Copy of the primary list after filtering and leader-distance dropping.
        /// GetFocusWorldLocation builds its base bounds from it.
        /// </summary>
        List<GameObject> m_filteredPrimaryTargetList = new List<GameObject>();

        /// <summary>
        /// These three lists run in parallel: the same index is one pending removal (hash, type,
        /// seconds left). They must always be added to and removed from together.
        /// </summary>
        List<int> m_delayedRemoveObjectHashes = new List<int>();
        List<TrackingTargetType> m_delayedRemoveObjectTypes = new List<TrackingTargetType>();
        List<float> m_delayedRemoveObjectTimers = new List<float>();

        /// <summary>
        /// Counts down in unscaled time; FilterPrimaryTargetsToTrack resets it to 1.25 seconds.
        /// </summary>
        float m_timeUntilRefilterPrimaryTargets = 0f;
        CameraTrackingStyle m_cameraTrackingStyle = CameraTrackingStyle.Normal;
        
        /// <summary>
        /// When set, OnyxLateUpdate sends a text dump of the tracking lists to UIDebug every frame.
        /// </summary>
        public static bool DrawDebug = false;

        /// <summary>
        /// m_killCamOverrideDurationToUse is the number of unscaled seconds a kill cam holds the
        /// camera, passed to HandleOverrideFocus as the duration.
        /// </summary>
        [Space(10)]
        [SerializeField]
        private float m_killCamOverrideDurationToUse = 4f;
        /// <summary>
        /// Remaining unscaled seconds of the active kill cam. RevertOverrideGameObjectTracking sets
        /// it to zero.
        /// </summary>
        private float m_killCamTimeToTrackOverrideObject = 3f;
        /// <summary>
        /// m_killCamOverrideZoomToUse is the zoom level applied for the length of a kill cam.
        /// </summary>
        [SerializeField]
        private float m_killCamOverrideZoomToUse = .7f;
        /// <summary>
        /// Zoom read just before a kill cam starts, and restored when it ends.
        /// </summary>
        private float m_killCamZoomPriorToOverrideZoom = 1f;
        /// <summary>
        /// m_killCamOverrideTimescaleToUse is the value set on TimeController.OverrideTime while a
        /// kill cam runs.
        /// </summary>
        [SerializeField]
        private float m_killCamOverrideTimescaleToUse = .25f;

        /// <summary>
        /// GuiStringTable IDs. One is picked at random when a tracked hostile dies and others
        /// remain.
        /// </summary>
        private int[] KillCamEnemyKilledStringIDs = new int[] 
        {
            5110,
            5109,
            5108
        };

        /// <summary>
        /// GuiStringTable IDs. One is picked at random for any qualifying gib.
        /// </summary>
        private int[] KillCamEnemyGibbedStringIDs = new int[]
        {
            5107,
            5106,
            5105
        };

        /// <summary>
        /// GuiStringTable IDs. One is picked at random when the dying hostile is the only one left
        /// in the enemy list.
        /// </summary>
        private int[] KillCamEncounterCompleteStringIDs = new int[]
        {
            5101,
            5100,
            5099
        };

        /// <summary>
        /// m_killCamTrackingOverrideObject is true while a kill cam runs. HandleOverrideFocus
        /// refuses to start another, and ShouldUseSmartCameraFocusLocation returns true regardless
        /// of follow and style.
        /// </summary>
        [Header("Kill Cam")]
        bool m_killCamTrackingOverrideObject = false;
        /// <summary>
        /// GetFocusWorldLocation returns this object's position, ignoring all other targets,
        /// whenever it is set.
        /// </summary>
        Transform m_killCamOverrideObjectToTrack = null;
        /// <summary>
        /// When present, its TooltipHeight raises the kill-cam focus by half that height, toward
        /// the body's middle.
        /// </summary>
        Faction m_killCamOverrideObjectToTrackFaction = null;

        /// <summary>
        /// These frequency properties read the player's options on every use, so option changes
        /// apply to the very next event.
        /// </summary>
        private GameMode.KillCamFrequency m_killCamEnemyDeathTrackingType
        {
            get { return GameState.Option.KillCamEnemyKilledFrequency; }
        }

        private GameMode.KillCamFrequency m_killCamPartyKnockdownTrackingType
        {
            get { return GameState.Option.KillCamFriendlyKnockedOutFrequency; }
        }

        private GameMode.KillCamFrequency m_killCamPartyPermanentDeathTrackingType
        {
            get { return GameState.Option.KillCamFriendlyKilledFrequency; }
        }

        private GameMode.KillCamFrequency m_killCamEnemyGibTrackingType
        {
            get { return GameState.Option.KillCamEnemyGibbedFrequency; }
        }

        /// <summary>
        /// All five remaining-cooldown counters tick down in unscaled time in OnyxLateUpdate and
        /// never drop below zero.
        /// </summary>
        float m_killCamGlobalCooldownRemaining = 0;

        float m_killCamHostileGibbedCooldownRemaining = 0;
        float m_killCamHostileDeathCooldownRemaining = 0;
        float m_killCamFriendlyKnockdownCooldownRemaining = 0;
        float m_killCamFriendlyPermanentDeathCooldownRemaining = 0;

        /// <summary>
        /// Cooldown lengths. A value of 0 re-arms at once. A value of -1 makes
        /// HandleOverrideTrackingEvent skip its cooldown check for that event, so knockdowns and
        /// permanent deaths also ignore the global cooldown.
        /// </summary>
        private float m_killCamGlobalCooldown
        {
            get { return 0; }
        }

        private float m_killCamHostileGibbedCooldown
        {
            get { return 0; }
        }

        private float m_killCamHostileDeathCooldown
        {
            get { return 0; }
        }

        private float m_killCamFriendlyKnockdownCooldown
        {
            get { return -1; }
        }

        private float m_killCamFriendlyPermanentDeathCooldown
        {
            get { return -1; }
        }

        // the default values that we don't wanna malloc
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            // Count is excluded, so the dictionary ends up with exactly nine keys, 0 through 8.
            for (int i = 0; i < (int)TrackingTargetType.Count; ++i)
            {
                List<GameObject> typeObjects = new List<GameObject>();
                m_trackedObjects.Add((TrackingTargetType)i, typeObjects);
            }
        }

        /// <summary>
        /// The combat-event hook is attached only if CombatEventManager already exists at this
        /// moment; the other subscriptions go to static events.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
            GameState.OnCombatStart.Subscribe(OnCombatStateChanged);
            GameState.OnCombatEnd.Subscribe(OnCombatStateChanged);
            PartyManager.OnAnySelectionChanged.Subscribe(OnPartySelectionChanged);
            PartyManager.OnActivePartyMembersChanged.Subscribe(OnActivePartyMembersChanged);
            PartyManager.OnPartyMemberRevived.Subscribe(OnPartyMemberRevived);
            PartyManager.OnPartyMemberPermanentDeath.Subscribe(OnPartyMemberPermanentDeath);
            WorldMapPlayer.OnInstanceFound.Subscribe(OnWorldMapPlayerFound);

            if (CombatEventManager.Instance)
            {
                CombatEventManager.Instance.OnCombatEvent += HandleCombatEvent;
            }

            // Builds the tracked party lists right away instead of waiting for the first selection
            // event.
            OnPartySelectionChanged();
        }

        /// <summary>
        /// Clears every queue and tracked list so a later enable starts empty, and ends any running
        /// kill cam.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            GameState.OnLevelLoaded.Unsubscribe(OnLevelLoaded);
            GameState.OnCombatStart.Unsubscribe(OnCombatStateChanged);
            GameState.OnCombatEnd.Unsubscribe(OnCombatStateChanged);

            m_delayedRemoveObjectHashes.Clear();
            m_delayedRemoveObjectTimers.Clear();
            m_delayedRemoveObjectTypes.Clear();
            for (int i = 0; i < (int)TrackingTargetType.Count; ++i)
            {
                m_trackedObjects[(TrackingTargetType)i].Clear();
            }
            m_timeToAllowMovementLookAhead = 0f;

            m_preventTrackingTimer = 0f;
            if (CombatEventManager.Instance)
            {
                CombatEventManager.Instance.OnCombatEvent -= HandleCombatEvent;
            }

            // If a kill cam was running when the component is disabled, this restores the zoom and
            // time-scale override it changed.
            RevertOverrideGameObjectTracking();

            PartyManager.OnAnySelectionChanged.Unsubscribe(OnPartySelectionChanged);
            PartyManager.OnActivePartyMembersChanged.Unsubscribe(OnActivePartyMembersChanged);
            PartyManager.OnAnySelectionChanged.Unsubscribe(OnPartySelectionChanged);
            PartyManager.OnActivePartyMembersChanged.Unsubscribe(OnActivePartyMembersChanged);
            PartyManager.OnPartyMemberRevived.Unsubscribe(OnPartyMemberRevived);
            PartyManager.OnPartyMemberPermanentDeath.Unsubscribe(OnPartyMemberPermanentDeath);
            WorldMapPlayer.OnInstanceFound.Unsubscribe(OnWorldMapPlayerFound);
        }

        /// <summary>
        /// Order matters here: timers tick first, then dead entries are pruned, delayed removals
        /// run, the primary list is refiltered, and only then is the focus point recomputed from
        /// the updated lists.
        /// </summary>
        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();

            // Kill-cam cooldowns use unscaled time so they keep real-time length while a kill cam
            // has slowed the game.
            m_killCamHostileGibbedCooldownRemaining = Mathf.Max(0, m_killCamHostileGibbedCooldownRemaining - TimeController.UnscaledDeltaTime);
            m_killCamHostileDeathCooldownRemaining = Mathf.Max(0, m_killCamHostileDeathCooldownRemaining - TimeController.UnscaledDeltaTime);
            m_killCamFriendlyKnockdownCooldownRemaining = Mathf.Max(0, m_killCamFriendlyKnockdownCooldownRemaining - TimeController.UnscaledDeltaTime);
            m_killCamFriendlyPermanentDeathCooldownRemaining = Mathf.Max(0, m_killCamFriendlyPermanentDeathCooldownRemaining - TimeController.UnscaledDeltaTime);
            m_killCamGlobalCooldownRemaining = Mathf.Max(0, m_killCamGlobalCooldownRemaining - TimeController.UnscaledDeltaTime);
            
            // The pan hold uses scaled time, so slowed or paused time stretches it.
            m_preventTrackingTimer = Mathf.Max(0.0f, m_preventTrackingTimer - Time.deltaTime);
            // Holding the look-ahead key ends any pan hold at once and re-arms the strong spring
            // every frame it is held.
            if (GameInput.GetControl(MappedControl.MOUSE_CAMERA_LOOKAHEAD))
            {
                m_preventTrackingTimer = 0.0f;
                m_timeToUseStrongSpring = TimeToAllowStrongSpringMovementAfterNoMovement;    
            }

            // Both timers freeze while any selected member moves. For example, after a 10-second
            // walk, look-ahead stays on for those 10 seconds and then for 3 more.
            if (!IsAnyPartyMemberMoving())
            {
                m_timeToUseStrongSpring = Mathf.Max(0.0f, m_timeToUseStrongSpring - Time.deltaTime);
                m_timeToAllowMovementLookAhead = Mathf.Max(0.0f, m_timeToAllowMovementLookAhead - Time.deltaTime);
            }
            // Keeps at least 2 seconds of strong spring after the key is released, since the flag
            // still holds last frame's value.
            if (m_mouseBiasBeingTracked)
            {
                m_timeToUseStrongSpring = Mathf.Max(m_timeToUseStrongSpring, 2.0f);
            }

            // Drops destroyed or self-inactive objects from every list. Walking backward keeps the
            // remaining indices valid during RemoveAt.
            for(int i = 0; i < m_trackedObjects.Count; ++i)
            {
                List<GameObject> trackingType = m_trackedObjects[(TrackingTargetType)i];

                for (int j = trackingType.Count - 1; j >= 0; j--)
                {
                    if (trackingType[j] == null || !trackingType[j].activeSelf)
                    {
                        trackingType.RemoveAt(j);
                    }
                }
            }

            if (m_killCamTrackingOverrideObject)
            {
                // Unscaled, so a 4-second kill cam lasts 4 real seconds even with time slowed to
                // 0.25. A player pause also ends it early.
                m_killCamTimeToTrackOverrideObject -= TimeController.UnscaledDeltaTime;

                if(m_killCamTimeToTrackOverrideObject <= 0 || SingletonBehavior<TimeController>.Instance.IsPlayerPaused)
                { 
                    RevertOverrideGameObjectTracking();
                }
            }

            // Objects queued to be removed after a cooldown.
            for (int i = m_delayedRemoveObjectHashes.Count - 1; i >= 0; --i)
            {
                // Delayed removals count down in scaled time. Walking backward lets the three
                // parallel lists be trimmed at the same index safely.
                m_delayedRemoveObjectTimers[i] -= Time.deltaTime;
                if(m_delayedRemoveObjectTimers[i] <= 0)
                {
                    // Removes every entry in that type's list whose hash code matches, not just
                    // the first.
                    RemoveGameObjectToFollow(m_delayedRemoveObjectHashes[i], m_delayedRemoveObjectTypes[i]);

                    m_delayedRemoveObjectHashes.RemoveAt(i);
                    m_delayedRemoveObjectTimers.RemoveAt(i);
                    m_delayedRemoveObjectTypes.RemoveAt(i);
                }
            }

            // Ensures the primary list is rebuilt at least every 1.25 unscaled seconds, even when
            // no party or combat event fires.
            m_timeUntilRefilterPrimaryTargets -= TimeController.UnscaledDeltaTime;
            if(m_timeUntilRefilterPrimaryTargets <= 0)
            {
                FilterPrimaryTargetsToTrack();
            }

            if(LerpFocusPosition)
            {
                // GetDeltaTime is zero while loading or during a paused cutscene, which freezes
                // the blend on those frames.
                Vector3 position = GetHitPoint(GetFocusWorldLocation());
                m_currentFocusPosition = Vector3.Lerp(m_currentFocusPosition, position, Mathf.Clamp01(GetDeltaTime() * CurrentFocusLerpStrengh));
            }
            else
            {
                m_currentFocusPosition = GetHitPoint(GetFocusWorldLocation());
            }

            if(DrawDebug)
            {
                DrawCameraDebug();
            }
        }

        /// <summary>
        /// Turns combat script events into kill-cam requests. Friendly events count only for
        /// Primary members and animal companions, as found through PartyManager.
        /// </summary>
        public void HandleCombatEvent(ScriptEvent.ScriptEvents evnt, GameObject source)
        {
            switch (evnt)
            {
                // A friendly death and a friendly gib are both treated as a permanent death for
                // kill-cam purposes.
                case ScriptEvent.ScriptEvents.OnFriendlyDeath:
                case ScriptEvent.ScriptEvents.OnFriendlyGibbed:
                    if (SingletonBehavior<PartyManager>.Instance)
                    {
                        PartyMemberData memberData = SingletonBehavior<PartyManager>.Instance.GetPartyMemberData(source);

                        if (memberData != null)
                        {
                            if (memberData.MemberType == (PartyMemberType.Primary) || memberData.MemberType == (PartyMemberType.AnimalCompanion))
                            {
                                HandleOverrideTrackingEvent(CombatTrackingEvent.FriendlyPermanentDeath, source);
                            }
                        }
                    }
                    break;
                case ScriptEvent.ScriptEvents.OnFriendlyKnockout:
                    if (SingletonBehavior<PartyManager>.Instance)
                    {
                        PartyMemberData memberData = SingletonBehavior<PartyManager>.Instance.GetPartyMemberData(source);

                        if (memberData != null)
                        {
                            if (memberData.MemberType == (PartyMemberType.Primary) || memberData.MemberType == (PartyMemberType.AnimalCompanion))
                            {
                                HandleOverrideTrackingEvent(CombatTrackingEvent.FriendlyKnockedDown, source);
                            }
                        }
                    }
                    break;
                // Hostile events are forwarded without filtering; HandleOverrideTrackingEvent
                // checks enemy-list membership, visibility and distance.
                case ScriptEvent.ScriptEvents.OnHostileDeath:
                    HandleOverrideTrackingEvent(CombatTrackingEvent.HostileDeath, source);
                    break;
                case ScriptEvent.ScriptEvents.OnHostileGibbed:
                    HandleOverrideTrackingEvent(CombatTrackingEvent.HostileGibbed, source);
                    break;
            }
        }

        /// <summary>
        /// Even when follow is already on, this clears the pan hold and re-arms the strong spring;
        /// the event fires only on a change.
        /// </summary>
        public void StartFollow()
        {
            bool oldVal = m_followActive;
            m_followActive = true;
            m_preventTrackingTimer = 0f;
            m_timeToUseStrongSpring = TimeToAllowStrongSpringMovementAfterNoMovement;

            if (oldVal != m_followActive)
            {
                OnFollowActiveChanged.Trigger(m_followActive);
            }
        }

        /// <summary>
        /// Leaves the timers untouched; only the flag and its change event are affected.
        /// </summary>
        public void CancelFollow()
        {
            bool oldVal = m_followActive;
            m_followActive = false;

            if (oldVal != m_followActive)
            {
                OnFollowActiveChanged.Trigger(m_followActive);
            }
        }

        public void SetCameraTrackingState(TrackingState state)
        {
            m_cameraTrackingState = state;
        }

        /// <summary>
        /// The checks run in a fixed order, so the earlier ones win: loading, cutscene or
        /// conversation, a pausing window, forced state, kill cam, follow flag, style-specific
        /// rules, and finally the pan hold.
        /// </summary>
        public bool ShouldUseSmartCameraFocusLocation()
        {
            if (GameState.IsLoading)
                return false;

            if (GameState.IsCutsceneOrConversationRunning())
                return false;

            if (SingletonBehavior<UIWindowManager>.Instance && SingletonBehavior<UIWindowManager>.Instance.AnyWindowPausingGame())
               return false;
            
            if (m_cameraTrackingState == TrackingState.ForceDisabled)
                return false;

            if (m_cameraTrackingState == TrackingState.ForceEnabled)
                return true;

            // A running kill cam overrides a cleared follow flag and all style rules.
            if(m_killCamTrackingOverrideObject)
            {
                return true;
            }

            if (!m_followActive)
                return false;

            // Tactical combat needs a current actor; the actor list is not rebuilt lazily here.
            if (m_cameraTrackingStyle == CameraTrackingStyle.TacticalCombat)
            {
                if (!AllowTrackingDuringCombat)
                    return false;
                if (m_disableFollowDueToUserCombatCameraAction)
                    return false;
                if (m_trackedObjects[TrackingTargetType.CurrentActor].Count == 0)
                    return false;
            }
            else if (m_cameraTrackingStyle == CameraTrackingStyle.Combat)
            {
                if (!AllowTrackingDuringCombat)
                    return false;
                if (m_disableFollowDueToUserCombatCameraAction)
                    return false;

                // If the active list is empty, it is rebuilt once, which covers lists built before
                // the party existed. Tracking is refused only if it is still empty afterwards.
                if (m_trackedObjects[TrackingTargetType.ActivePartyMember].Count == 0)
                {
                    AddPartyMembersToTrackedLists();

                    if (m_trackedObjects[TrackingTargetType.ActivePartyMember].Count == 0)
                        return false;
                }
            }
            else
            {
                if (!AllowTrackingOutOfCombat)
                    return false;

                if (m_trackedObjects[TrackingTargetType.SelectedPartyMember].Count == 0)
                {
                    AddPartyMembersToTrackedLists();

                    if (m_trackedObjects[TrackingTargetType.SelectedPartyMember].Count == 0)
                        return false;
                }
            }

            // Reached only when every earlier check passed; tracking resumes once the pan hold has
            // run out.
            return m_preventTrackingTimer <= 0;
        }

        /// <summary>
        /// Returns false without changes if a kill cam is already running. Otherwise it saves the
        /// zoom, points focus at the object, sets zoom and time scale, and shows optional text. It
        /// returns true so callers start cooldowns only when a kill cam really began.
        /// </summary>
        private bool HandleOverrideFocus(Transform focusObject, float zoomStrength, float overrideDuration, string displayText, Color defaultTextColor)
        {
            if (m_killCamTrackingOverrideObject)
                return false;

            // Read before SetZoomLevel below, so RevertOverrideGameObjectTracking can put the
            // player's zoom back.
            m_killCamZoomPriorToOverrideZoom = SingletonBehavior<CameraControl>.Instance.SyncSettings.GetZoomLevel();

            m_killCamOverrideObjectToTrack = focusObject;
            m_killCamOverrideObjectToTrackFaction = ComponentUtils.GetComponent<Faction>(focusObject);
            m_killCamTrackingOverrideObject = true;
            m_killCamTimeToTrackOverrideObject = overrideDuration;
            SingletonBehavior<CameraControl>.Instance.SyncSettings.SetZoomLevel(zoomStrength, false);
            SingletonBehavior<TimeController>.Instance.OverrideTime = m_killCamOverrideTimescaleToUse;
            // At least 1 second of stiff spring so the camera reaches the kill-cam target quickly.
            m_timeToUseStrongSpring = Mathf.Max(m_timeToUseStrongSpring, 1f);

            // show the override text
            if (!String.IsNullOrEmpty(displayText))
                SingletonBehavior<UIHudTitleText>.Instance.ShowText(displayText, string.Empty, 2f, 0f, defaultTextColor);

            return true;
        }

        /// <summary>
        /// ScriptedObject and CurrentActor hold at most one object, because the list is cleared
        /// before adding. The other types ignore duplicates.
        /// </summary>
        public void AddAdditionalGameObjectToFollow(TrackingTargetType targetType, GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            if (targetType == TrackingTargetType.ScriptedObject || targetType == TrackingTargetType.CurrentActor)
            {
                m_trackedObjects[targetType].Clear();
            }
            if (!m_trackedObjects[targetType].Contains(obj))
            {
                m_trackedObjects[targetType].Add(obj);
            }

            // Cancels any pending delayed removal of this object under this type, so a re-added
            // object is not dropped when an old timer expires. Matching is by hash code.
            int objHash = obj.GetHashCode();
            // We need to make sure we don't just queue this up to be removed again.
            for(int i = m_delayedRemoveObjectHashes.Count - 1; i >= 0; --i)
            {
                if(m_delayedRemoveObjectHashes[i] == objHash && m_delayedRemoveObjectTypes[i] == targetType)
                {
                    m_delayedRemoveObjectHashes.RemoveAt(i);
                    m_delayedRemoveObjectTimers.RemoveAt(i);
                    m_delayedRemoveObjectTypes.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes every entry of the given type whose GetHashCode equals the value; the
        /// delayed-removal queue uses this overload.
        /// </summary>
        public void RemoveGameObjectToFollow(int hashCode, TrackingTargetType type)
        {
            List<GameObject> trackedList = m_trackedObjects[type];
            for(int i = trackedList.Count - 1; i >= 0; --i)
            {
                if(trackedList[i].GetHashCode() == hashCode)
                {
                    trackedList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Does nothing unless a kill cam is active. It restores the saved zoom, sets OverrideTime
        /// back to -1, and clears the override state and remaining time.
        /// </summary>
        private void RevertOverrideGameObjectTracking()
        {
            if (m_killCamTrackingOverrideObject)
            {
                m_killCamOverrideObjectToTrack = null;
                SingletonBehavior<TimeController>.Instance.OverrideTime = -1;
                SingletonBehavior<CameraControl>.Instance.SyncSettings.SetZoomLevel(m_killCamZoomPriorToOverrideZoom, false);

                m_killCamTrackingOverrideObject = false;
                m_killCamTimeToTrackOverrideObject = 0;
            }
        }

        /// <summary>
        /// A cooldown of 0 removes the object at once. Otherwise it is queued by hash and type; a
        /// second request while one is queued keeps the first timer instead of restarting it.
        /// </summary>
        public void RemoveGameObjectToFollow(TrackingTargetType targetType, GameObject obj, float cooldown = 0f)
        {
            if (obj == null)  
            {
                return;
            }

            if (cooldown == 0)
            {
                m_trackedObjects[targetType].Remove(obj);
            }
            else
            {
                int objHash = obj.GetHashCode();
                bool alreadyQueued = false;
                for (int i = 0; i < m_delayedRemoveObjectHashes.Count; ++i)
                {
                    if (m_delayedRemoveObjectHashes[i] == objHash && m_delayedRemoveObjectTypes[i] == targetType)
                    {
                        alreadyQueued = true;
                    }
                }
                if(!alreadyQueued)
                {
                    m_delayedRemoveObjectHashes.Add(objHash);
                    m_delayedRemoveObjectTimers.Add(cooldown);
                    m_delayedRemoveObjectTypes.Add(targetType);
                }
            }
        }

        /// <summary>
        /// With a cooldown, each current object is queued separately, so objects added later are
        /// not affected.
        /// </summary>
        public void RemoveGameObjectTypesToFollow(TrackingTargetType targetType, float cooldown = 0f)
        {
            if (cooldown == 0)
            {
                m_trackedObjects[targetType].Clear();
            }
            else
            {
                List<GameObject> trackedObjects = m_trackedObjects[targetType];
                for(int i = 0; i < trackedObjects.Count; ++i)
                {
                    RemoveGameObjectToFollow(targetType, trackedObjects[i], cooldown);
                }
            }
        }

        /// <summary>
        /// A semi-implicit Euler step of a damped spring. For example, tune 5, damp factor 4,
        /// displacement 2, zero velocity and dt 0.1: stiffness 6.25, force -12.5, velocity -1.25,
        /// and the camera moves 0.125 toward the target.
        /// </summary>
        public Vector3 GetCameraFocusLocation( Vector3 lastCameraLocation ) 
        {
            // We fix this vector3 if its not set.
            if(m_currentFocusPosition == Vector3.zero)
            {
                m_currentFocusPosition = GetHitPoint(GetFocusWorldLocation());
            }

            Vector3 targetPosition = m_currentFocusPosition;

            Vector3 tune = SpringTune;
            Vector3 spring = Vector3.Scale(tune, tune)/SpringDampFactor;
            Vector3 displacement = lastCameraLocation - targetPosition;
            Vector3 force = Vector3.Scale( -spring, displacement ) - Vector3.Scale( tune, m_smoothTrackingVelocity );
            
            // Caps the step at 0.1 seconds, so a long hitch cannot launch the spring past the
            // target.
            float deltaTime = Mathf.Min( GetDeltaTime(), 0.1f ); // prevent anything wierd
            m_smoothTrackingVelocity = deltaTime*force + m_smoothTrackingVelocity;
            Vector3 cameraPositionAfterSpringSmooth = deltaTime*m_smoothTrackingVelocity + lastCameraLocation;
            return cameraPositionAfterSpringSmooth;
        }

        /// <summary>
        /// Passes only if the kill-cam option is on and no cutscene or conversation is running.
        /// Each case then applies its cooldown, membership, frequency and "last" rules before
        /// HandleOverrideFocus.
        /// </summary>
        private void HandleOverrideTrackingEvent(CombatTrackingEvent combatTrackingEvent, GameObject source)
        {
            if (!GameState.Option.GetOption(GameOption.BoolOption.USE_KILL_CAMERA))
            {
                return;
            }
            
            if (GameState.IsCutsceneOrConversationRunning())
            {  
                return;
            }

            switch(combatTrackingEvent)
            {
                case CombatTrackingEvent.FriendlyKnockedDown:
                    // With the knockdown cooldown fixed at -1, this cooldown check is always
                    // skipped.
                    if(m_killCamFriendlyKnockdownCooldown != -1)
                    {
                        if(m_killCamGlobalCooldownRemaining > 0 || m_killCamFriendlyKnockdownCooldownRemaining > 0)
                        {
                            return;
                        }
                    }

                    // The source must be in the active list, which AddPartyMembersToTrackedLists
                    // fills with members who are not dead or unconscious.
                    if(!m_trackedObjects[TrackingTargetType.ActivePartyMember].Contains(source) ||
                        m_killCamPartyKnockdownTrackingType == GameMode.KillCamFrequency.Never)
                    {
                        return;
                    }

                    // The source is itself in the list, so a count of 1 means it was the last one
                    // standing.
                    bool isLastPartyMember = m_trackedObjects[TrackingTargetType.ActivePartyMember].Count == 1;

                    if(m_killCamPartyKnockdownTrackingType == GameMode.KillCamFrequency.LastOnly &&
                        !isLastPartyMember)
                    {
                        return;
                    }

                    // Text is shown only in the party-message display modes. It is a gendered,
                    // name-formatted string for one member, or a fixed string when the last one
                    // falls.
                    string killcamTextFriendlyKnocked = String.Empty;
                    if (GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.FlavorAndMessages || GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.PartyOnly)
                        killcamTextFriendlyKnocked = !isLastPartyMember ? String.Format(GuiStringTable.GetText(5104, source.GetGender()), source.NameColored()) : GuiStringTable.GetText(5102);

                    // Cooldowns start only when the kill cam actually began, not when it was
                    // refused because another was running.
                    if (HandleOverrideFocus(source.transform, m_killCamOverrideZoomToUse, m_killCamOverrideDurationToUse, killcamTextFriendlyKnocked, Color.red))
                    {
                        m_killCamFriendlyKnockdownCooldownRemaining = m_killCamFriendlyKnockdownCooldown;
                        m_killCamGlobalCooldownRemaining = m_killCamGlobalCooldown;
                    }

                    break;
                // Unlike a knockdown, there is no membership check. "Last" here means the active
                // list is already empty.
                case CombatTrackingEvent.FriendlyPermanentDeath:
                    if(m_killCamFriendlyPermanentDeathCooldown != -1)
                    {
                        if(m_killCamGlobalCooldownRemaining > 0 || m_killCamFriendlyPermanentDeathCooldownRemaining > 0)
                        {
                            return;
                        }
                    }

                    if(m_killCamPartyPermanentDeathTrackingType == GameMode.KillCamFrequency.Never)
                    {
                        return;
                    }

                    bool noMoreInActivePartyMembers = m_trackedObjects[TrackingTargetType.ActivePartyMember].Count == 0;

                    if(m_killCamPartyPermanentDeathTrackingType == GameMode.KillCamFrequency.LastOnly &&
                        !noMoreInActivePartyMembers)
                    {
                        return;
                    }

                    string killCamTextFriendlyPermanentDeath = String.Empty;
                    if (GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.FlavorAndMessages || GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.PartyOnly)
                        killCamTextFriendlyPermanentDeath = !noMoreInActivePartyMembers ? String.Format(GuiStringTable.GetText(5103, source.GetGender()), source.NameColored()) : GuiStringTable.GetText(5102);

                    if (HandleOverrideFocus(source.transform, m_killCamOverrideZoomToUse, m_killCamOverrideDurationToUse, killCamTextFriendlyPermanentDeath, Color.red))
                    {
                        m_killCamFriendlyPermanentDeathCooldownRemaining = m_killCamFriendlyPermanentDeathCooldown;
                        m_killCamGlobalCooldownRemaining = m_killCamGlobalCooldown;
                    }

                    break;
                // The source must be a tracked enemy that is visible in the fog of war and within
                // range of the party bounds.
                case CombatTrackingEvent.HostileDeath:
                    if(m_killCamHostileDeathCooldown != -1)
                    {
                        if(m_killCamGlobalCooldownRemaining > 0 || m_killCamHostileDeathCooldownRemaining > 0)
                        {
                            return;
                        }
                    }
                    
                    if(!m_trackedObjects[TrackingTargetType.Enemy].Contains(source) || !EnemyInViewToTrack(source) ||
                        m_killCamEnemyDeathTrackingType == GameMode.KillCamFrequency.Never)
                    {
                        return;
                    }

                    // The dying hostile is still in the enemy list, so a count of 1 means no other
                    // tracked hostile remains.
                    bool noMoreHostilesAlive = m_trackedObjects[TrackingTargetType.Enemy].Count == 1;

                    if(m_killCamEnemyDeathTrackingType == GameMode.KillCamFrequency.LastOnly &&
                        !noMoreHostilesAlive)
                    {
                        return;
                    }

                    string killCamTextHostileDeath = String.Empty;
                    // Enemy text appears only in the enemy-message display modes. The ID is random
                    // within its table, switching to the encounter-complete table for the last
                    // hostile.
                    if (GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.FlavorAndMessages || GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.EnemiesOnly)
                        killCamTextHostileDeath = !noMoreHostilesAlive ? GuiStringTable.GetText(KillCamEnemyKilledStringIDs[UnityEngine.Random.Range(0, KillCamEnemyKilledStringIDs.Length)], source.GetGender()) : GuiStringTable.GetText(KillCamEncounterCompleteStringIDs[UnityEngine.Random.Range(0,KillCamEncounterCompleteStringIDs.Length)]);

                    if (HandleOverrideFocus(source.transform, m_killCamOverrideZoomToUse, m_killCamOverrideDurationToUse, killCamTextHostileDeath, Color.white))
                    {
                        m_killCamHostileDeathCooldownRemaining = m_killCamHostileDeathCooldown;
                        m_killCamGlobalCooldownRemaining = m_killCamGlobalCooldown;
                    }

                    break;
                // A gib uses the same gates as a death, but its text always comes from the gib
                // table, whether or not the enemy was the last.
                case CombatTrackingEvent.HostileGibbed:
                    if(m_killCamHostileGibbedCooldown != -1)
                    {
                        if(m_killCamGlobalCooldownRemaining > 0 || m_killCamHostileGibbedCooldownRemaining > 0)
                        {
                            return;
                        }
                    }

                    if(!m_trackedObjects[TrackingTargetType.Enemy].Contains(source) || !EnemyInViewToTrack(source) ||
                        m_killCamEnemyGibTrackingType == GameMode.KillCamFrequency.Never)
                    {
                        return;
                    }

                    bool noMoreHostilesAliveGibbed = m_trackedObjects[TrackingTargetType.Enemy].Count == 1;

                    if(m_killCamEnemyGibTrackingType == GameMode.KillCamFrequency.LastOnly &&
                        !noMoreHostilesAliveGibbed)
                    {
                        return;
                    }

                    string killCamTextHostileGibbed = String.Empty;
                    if (GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.FlavorAndMessages || GameState.Option.KillCamFlavorDisplayMode == GameMode.KillCamFlavorMode.EnemiesOnly)
                        killCamTextHostileGibbed = GuiStringTable.GetText(KillCamEnemyGibbedStringIDs[UnityEngine.Random.Range(0, KillCamEnemyGibbedStringIDs.Length)], source.GetGender());

                    if (HandleOverrideFocus(source.transform, m_killCamOverrideZoomToUse, m_killCamOverrideDurationToUse, killCamTextHostileGibbed, Color.red))
                    {
                        m_killCamHostileGibbedCooldownRemaining = m_killCamHostileGibbedCooldown;
                        m_killCamGlobalCooldownRemaining = m_killCamGlobalCooldown;
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks fog-of-war visibility only, with no distance limit; used for the tactical actor's
        /// AI target.
        /// </summary>
        bool ActorTargetInViewToTrack(GameObject enemy)
        {
            return
                enemy != null &&
                SingletonBehavior<FogOfWar>.Instance.PointFullyVisible(enemy.transform.position);
        }

        /// <summary>
        /// Checks visibility and a squared distance from the last party bounds. For example, an
        /// enemy 12 units outside the box passes the default limit of 15 (144 ≤ 225).
        /// </summary>
        bool EnemyInViewToTrack(GameObject enemy)
        {
            if(enemy != null && 
               SingletonBehavior<FogOfWar>.Instance.PointFullyVisible(enemy.transform.position) &&
               m_lastTrackedPartyBounds.SqrDistance(enemy.transform.position) <= (MaxDistanceToTrackEnemies * MaxDistanceToTrackEnemies))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On the world map, the world map's own FollowCam setting decides; elsewhere the
        /// smart-camera option does. Enabling also sets a pan hold, so the camera stays put for
        /// PanDisableTime seconds after loading.
        /// </summary>
        private void OnLevelLoaded(string mapName)
        {
            bool useSmartCam = !WorldMapPlayer.Instance
                                ? GameState.Option.GetOption(GameOption.BoolOption.USE_SMART_CAMERA)
                                : SingletonBehavior<WorldMapGlobal>.Instance.FollowCam;

            if (useSmartCam)
            {
                StartFollow();
                m_preventTrackingTimer = PanDisableTime;
            }
            else
                CancelFollow();
        }

        /// <summary>
        /// Entering or leaving combat clears the pan block and rebuilds the primary list right away
        /// instead of waiting for the timer.
        /// </summary>
        private void OnCombatStateChanged()
        {
            m_disableFollowDueToUserCombatCameraAction = false;
            FilterPrimaryTargetsToTrack();
        }

        /// <summary>
        /// Starts from the centre of the filtered primary group, widens the bounds with the targets
        /// the style allows, then applies the mouse or walk look-ahead. A running kill cam replaces
        /// the result entirely.
        /// </summary>
        private Vector3 GetFocusWorldLocation()
        {
            Vector3 outLocation = Vector3.zero;

            bool isCombatCameraState = (m_cameraTrackingStyle == CameraTrackingStyle.Combat || m_cameraTrackingStyle == CameraTrackingStyle.TacticalCombat);

            if (isCombatCameraState)
            {
                // Walk look-ahead is cancelled outright in combat styles, not just skipped for
                // this frame.
                m_timeToAllowMovementLookAhead = 0.0f;
            }

            // With zero delta time (loading or paused cutscene), the lists are skipped and the
            // result is zero unless a kill cam object is set.
            if (GetDeltaTime() > 0f)
            {
                List<GameObject> primaryTrackedObjects = m_filteredPrimaryTargetList;
                Bounds bounds;

                Vector3 targetPosition = m_lastTrackedPartyPosition;
                if (primaryTrackedObjects.Count > 0)
                {
                    bounds = GetFocusBounds(primaryTrackedObjects);
                }
                else
                {
                    bounds = new Bounds(targetPosition, Vector3.zero);
                }

                m_lastTrackedPartyBounds = bounds;
                m_lastTrackedPartyPosition = targetPosition = bounds.center;

                // Each visible enemy within range adds both its feet and head to the bounds,
                // pulling the centre toward the fight.
                if (ApplyEnemyFocus && m_cameraTrackingStyle != CameraTrackingStyle.TacticalCombat)
                {
                    List<GameObject> targetObjects;
                    if (m_trackedObjects.TryGetValue(TrackingTargetType.Enemy, out targetObjects))
                    {
                        for (int i = 0; i < targetObjects.Count; i++)
                        {
                            GameObject enemyObject = targetObjects[i];
                            if (EnemyInViewToTrack(enemyObject))
                            {
                                bounds = EncapsulateCharacter(bounds, enemyObject.transform);
                            }
                        }
                    }
                }


                // Adds the current actor's AI target, or its target position, so the camera frames
                // both the actor and where it is acting.
                if ( m_cameraTrackingStyle == CameraTrackingStyle.TacticalCombat )
                {
                    List<GameObject> actorObjects;
                    if ( m_trackedObjects.TryGetValue( TrackingTargetType.CurrentActor, out actorObjects ) )
                    {
                        for ( int i = 0; i < actorObjects.Count; i++ )
                        {
                            GameObject actorObject = actorObjects[ i ];

                            var ai = actorObject.GetComponent<AIController>();
                            if(ai != null)
                            {
                                // The behavior may be missing, so the null-conditional operator
                                // yields null and the step is skipped.
                                var aiParams = ai.BehaviorStack.CurrentBehavior?.AIParams;
                                if (aiParams != null)
                                {
                                    if ( aiParams.GetTargetObject() != null )
                                    {
                                        if(ActorTargetInViewToTrack(aiParams.GetTargetObject()))
                                        {
                                            bounds = EncapsulateCharacter(bounds, aiParams.GetTargetObject().transform);
                                        }
                                    }
                                    else if ( aiParams.GetPosition() != Vector3.zero )
                                    {
                                        // A zero target position is treated as "no position
                                        // target".
                                        bounds.Encapsulate( aiParams.GetPosition() );
                                    }
                                }
                            }
                        }
                    }
                }

                // Only the nearest barking NPC counts. Distance and hedge are measured from the
                // primary centre, not from the bounds already widened by enemies.
                if (ApplyNPCBarkFocus && m_trackedObjects[TrackingTargetType.NPCBark].Count > 0 && !isCombatCameraState)
                {
                    GameObject closestNPC = GetClosestFocusObject(TrackingTargetType.NPCBark, targetPosition);

                    if (closestNPC != null && Onyx.Math.Distance2DSquared(closestNPC.transform.position, targetPosition) <= MaxDistanceToTrackBarks * MaxDistanceToTrackBarks)
                    {
                        Vector3 hedgedPosition = Vector3.Lerp(targetPosition, closestNPC.transform.position, BarkHedgePercentage);
                        bounds.Encapsulate(hedgedPosition);
                    }
                }

                if (ApplyPointOfInterestFocus && m_trackedObjects[TrackingTargetType.PointOfInterest].Count > 0 && !isCombatCameraState)
                {
                    GameObject closestPOI = GetClosestFocusObject(TrackingTargetType.PointOfInterest, targetPosition);

                    if (closestPOI != null && Onyx.Math.Distance2DSquared(closestPOI.transform.position, targetPosition) <= MaxDistanceToTrackPOIs * MaxDistanceToTrackPOIs)
                    {
                        Vector3 hedgedPosition = Vector3.Lerp(targetPosition, closestPOI.transform.position, POIHedgePercentage);
                        bounds.Encapsulate(hedgedPosition);
                    }
                }

                // Every scripted object pulls the bounds by the same hedge fraction, with no range
                // check.
                if (ApplyScriptedObjectFocus && m_trackedObjects[TrackingTargetType.ScriptedObject].Count > 0 && !isCombatCameraState)
                {
                    for(int i = 0; i < m_trackedObjects[TrackingTargetType.ScriptedObject].Count; ++i)
                    {
                        GameObject scriptedObject = m_trackedObjects[TrackingTargetType.ScriptedObject][i];

                        if (scriptedObject != null)
                        {
                            Vector3 hedgedPosition = Vector3.Lerp(targetPosition, scriptedObject.transform.position, ScriptedObjectHedgePercentage);
                            bounds.Encapsulate(hedgedPosition);
                        }
                    }
                }

                // The bounds centre is the focus, so an extra point widens the box and moves the
                // centre only halfway toward it.
                outLocation = bounds.center;

                m_mouseBiasBeingTracked = false;
                // A weighted average of the centre and the cursor. With the centre at x 0, the
                // cursor at x 10 and weight 0.65, x becomes 6.5 / 1.65 ≈ 3.94.
                if (ApplyMouseLookAhead && GameInput.GetControl(MappedControl.MOUSE_CAMERA_LOOKAHEAD))
                {
                    outLocation = (outLocation + GameCursor.WorldPickPosition * MouseHedgePercentage) / (1.0f + MouseHedgePercentage);
                    m_mouseBiasBeingTracked = true;
                }

                // The mouse look-ahead takes priority; the walk push applies only when the mouse
                // is not being tracked.
                if (!m_mouseBiasBeingTracked && ApplyPartyWalkLookAhead && !isCombatCameraState && m_timeToAllowMovementLookAhead > 0)
                {
                    outLocation += GetFollowTargetsMovementDirection() * Mathf.Min(m_lastMovementCommandDistanceDistanceFromParty / 2.0f, MaxMovementLookAhead);
                }
            }

            // Checked even on zero-delta frames, so the kill cam keeps its subject framed while
            // loading or in a paused cutscene.
            if(m_killCamOverrideObjectToTrack != null)
            {
                Vector3 objectPositionToTrack = m_killCamOverrideObjectToTrack.transform.position;

                if (m_killCamOverrideObjectToTrackFaction != null)
                {
                    objectPositionToTrack += new Vector3(0, (m_killCamOverrideObjectToTrackFaction.TooltipHeight / 2f), 0);
                }

                return objectPositionToTrack;
            }

            return outLocation;
        }

        /// <summary>
        /// Adds the character's feet and, when it has a Faction, a point TooltipHeight above, so
        /// tall characters stay fully in frame.
        /// </summary>
        private Bounds EncapsulateCharacter(Bounds bounds, Transform character)
        {
            Vector3 characterPosition = character.transform.position;
            bounds.Encapsulate(characterPosition);

            // Also encapsulates character head position.
            Faction characterFaction = character.GetComponent<Faction>();
            if (characterFaction != null)
            {
                bounds.Encapsulate(characterPosition + new Vector3(0, characterFaction.TooltipHeight, 0));
            }

            return bounds;
        }

        /// <summary>
        /// Checks selected members only. A member counts as moving if its Mover reports moving, or
        /// its NavMeshAgent is enabled and not stopped.
        /// </summary>
        private bool IsAnyPartyMemberMoving()
        {
            var selectedPartyMembers = m_trackedObjects[TrackingTargetType.SelectedPartyMember];
            for (int i = 0; i < selectedPartyMembers.Count; ++i)
            {
                GameObject partyMember = selectedPartyMembers[i];

                Mover mover = ComponentUtils.GetComponentUnlikely<Mover>(partyMember);
                if (mover && mover.IsMoving)
                    return true;

                NavMeshAgent agent = ComponentUtils.GetComponentUnlikely<NavMeshAgent>(partyMember);
                if (agent && agent.enabled && !agent.isStopped)
                    return true;
            }
            return false;
        }

        private Vector3 GetFollowTargetsMovementDirection()
        {
            return m_movementLookAheadDirection;
        }

        /// <summary>
        /// Returns zero while loading or while paused during a cutscene. Otherwise it uses unscaled
        /// time, so camera motion keeps real speed under a kill-cam slowdown.
        /// </summary>
        private float GetDeltaTime()
        {
            if (GameState.IsLoading)
                return 0f;
            if (GameState.Paused && Cutscene.CutsceneActive)
                return 0f;

            return TimeController.UnscaledDeltaTime;
        }

        /// <summary>
        /// Uses squared 2D distance with -1 as the "nothing yet" marker; returns null for an empty
        /// list.
        /// </summary>
        private GameObject GetClosestFocusObject(TrackingTargetType targetType, Vector3 fromLocation)
        {
            GameObject closestObject = null;
            float closestDistance = -1.0f;

            var trackedObjects = m_trackedObjects[targetType];
            for (int i = 0; i < trackedObjects.Count; ++i)
            {
                float distance = Onyx.Math.Distance2DSquared(trackedObjects[i].transform.position, fromLocation);
                if (closestDistance < 0 || distance < closestDistance)
                {
                    closestDistance = distance;
                    closestObject = trackedObjects[i];
                }
            }

            return closestObject;
        }

        /// <summary>
        /// The first object active in the hierarchy seeds a zero-size box, and inactive ones are
        /// skipped. If none are active, the default Bounds centred at the origin is returned.
        /// </summary>
        private Bounds GetFocusBounds(List<GameObject> trackedObjects)
        {
            Bounds bounds = new Bounds();
            int count = 0;
            for( int i = 0; i < trackedObjects.Count; ++i )
            {
                if ( !trackedObjects[ i ].activeInHierarchy )
                    continue;

                if ( count == 0 )
                {
                    bounds = new Bounds( trackedObjects[ i ].transform.position, Vector3.zero );
                }

                bounds = EncapsulateCharacter(bounds, trackedObjects[i].transform);
                count++;
            }
            return bounds;
        }

        private Bounds GetFocusBounds(TrackingTargetType targetType)
        {
            return GetFocusBounds(m_trackedObjects[targetType]);
        }

        /// <summary>
        /// Unlike the other overloads, this one uses plain 3D distance and encapsulates positions
        /// only, not heads. The out count tells callers whether the returned bounds are meaningful.
        /// </summary>
        private Bounds GetFocusBounds(TrackingTargetType targetType, float maximumDistance, Vector3 fromPoint, out int numValidObjects)
        {
            var trackedObjects = m_trackedObjects[targetType];
            Bounds bounds = new Bounds();
            numValidObjects = 0;
            for (int i = 0; i < trackedObjects.Count; ++i)
            {
                if (!trackedObjects[i].activeInHierarchy)
                    continue;
                if (Vector3.Distance(trackedObjects[i].transform.position, fromPoint) > maximumDistance)
                    continue;
                if (numValidObjects == 0)
                {
                    bounds = new Bounds(trackedObjects[i].transform.position, Vector3.zero);
                }
                else
                {
                    bounds.Encapsulate(trackedObjects[i].transform.position);
                }
                numValidObjects++;
            }
            return bounds;
        }

        /// <summary>
        /// Slides the point along the camera's forward axis onto the plane through the camera's
        /// transform, or, on the world map, along forward onto the ground plane at y 0. If the ray
        /// misses the plane, the point is returned unchanged.
        /// </summary>
        private Vector3 GetHitPoint(Vector3 cameraPosition)
        {
            Plane targetPlane;
            Ray hitRay;

            if (SingletonBehavior<WorldMapController>.Instance != null)
            {
                // On the world map the camera looks straight down.
                targetPlane = new Plane(Vector3.up, Vector3.zero);
                hitRay = new Ray(cameraPosition, transform.forward);
            }
            else
            {
                targetPlane = new Plane(transform.forward, transform.transform.position);
                hitRay = new Ray(cameraPosition, transform.forward * -1);
            }

            float intersectionPositionAlongRay;
            Vector3 worldPoint = Vector3.zero;
            if (targetPlane.Raycast(hitRay, out intersectionPositionAlongRay))
            {
                // The intersection is the ray origin plus direction times distance; Raycast
                // reports distance along the ray.
                worldPoint = hitRay.direction * intersectionPositionAlongRay;
                cameraPosition = worldPoint + cameraPosition;
            }

            return cameraPosition;
        }

        /// <summary>
        /// Called on a manual pan. It holds tracking for PanDisableTime, drops the strong spring so
        /// tracking resumes gently, and in combat styles blocks combat tracking until a reset.
        /// </summary>
        public void OnCameraPan()
        {
            if (DisableFollowOnCameraPan)
            {
                CancelFollow();
            }
            m_preventTrackingTimer = PanDisableTime;
            m_timeToUseStrongSpring = 0.0f;

            if (m_cameraTrackingStyle == CameraTrackingStyle.Combat || m_cameraTrackingStyle == CameraTrackingStyle.TacticalCombat)
            {
                m_disableFollowDueToUserCombatCameraAction = true;
            }
        }

        /// <summary>
        /// Holds tracking without touching the follow flag or spring, so following resumes when the
        /// timer runs out.
        /// </summary>
        public void OnCameraPointFocus()
        {
            m_preventTrackingTimer = PanDisableTime;
        }

        /// <summary>
        /// Turns follow on when allowed, records how far and in which direction the click lies from
        /// the selected group, then arms the look-ahead and strong-spring timers.
        /// </summary>
        public void OnPartyMoveCommand()
        {
            if(EnableFollowOnPartyMoveCommand)
            {
                bool oldVal = m_followActive;
                m_followActive = true;
                if (oldVal != m_followActive)
                {
                    OnFollowActiveChanged.Trigger(m_followActive);
                }
            }
            

            Bounds partyBounds = GetFocusBounds(TrackingTargetType.SelectedPartyMember);

            // SqrDistance is zero for a point inside the bounds, so clicks within the group give
            // no look-ahead push.
            m_lastMovementCommandDistanceDistanceFromParty = Mathf.Sqrt(partyBounds.SqrDistance(GameInput.WorldMousePosition));
            m_movementLookAheadDirection = (GameInput.WorldMousePosition - partyBounds.center).normalized;
            if (RefocusOnMovementSelection)
            {
                // Never lengthens an existing hold; a hold of 5 seconds drops to 0.1, while a hold
                // of 0 stays 0.
                m_preventTrackingTimer = Mathf.Min(m_preventTrackingTimer, 0.1f);
            }
            m_timeToAllowMovementLookAhead = TimeToAllowMovementLookAheadAfterNoMovement;
            m_timeToUseStrongSpring = TimeToAllowStrongSpringMovementAfterNoMovement;
        }

        /// <summary>
        /// Replaces the single current actor, lifts pan holds and the combat pan block, and
        /// refilters so the new actor becomes the primary target at once.
        /// </summary>
        public void OnBecomesCurrentActor(GameObject actor)
        {
            m_preventTrackingTimer = Mathf.Min(m_preventTrackingTimer, 0.1f);
            m_disableFollowDueToUserCombatCameraAction = false;

            m_timeToUseStrongSpring = TimeToAllowStrongSpringMovementAfterNoMovement;

            AddAdditionalGameObjectToFollow(TrackingTargetType.CurrentActor, actor);
            FilterPrimaryTargetsToTrack();
        }

        public void OnStopsBeingCurrentActor(GameObject actor)
        {
            RemoveGameObjectToFollow(TrackingTargetType.CurrentActor, actor, 0);
        }

        /// <summary>
        /// Rebuilds both party lists from scratch. On the world map the player object fills both
        /// lists; elsewhere they come from PartyManager. A refilter follows.
        /// </summary>
        void AddPartyMembersToTrackedLists()
        {
            m_trackedObjects[TrackingTargetType.SelectedPartyMember].Clear();
            m_trackedObjects[TrackingTargetType.ActivePartyMember].Clear();

            if (SingletonBehavior<WorldMapController>.Instance != null)
            {
                if (WorldMapPlayer.Instance == null)
                {
                    WorldMapPlayer.FindInstance();
                }

                if (WorldMapPlayer.Instance != null)
                {
                    m_trackedObjects[TrackingTargetType.SelectedPartyMember].Add(WorldMapPlayer.Instance.gameObject);
                    m_trackedObjects[TrackingTargetType.ActivePartyMember].Add(WorldMapPlayer.Instance.gameObject);
                }
            }
            else
            {
                // Add selected party members
                SortedList selectedPartyMembers = SingletonBehavior<PartyManager>.Instance.GetSelectedPartyMembersInPriorityOrder();
                // Kept in priority order, so index 0 is the highest-priority selected member;
                // FilterPrimaryTargetsToTrack uses it as the lead in Normal style.
                for (int i = 0; i < selectedPartyMembers.Count; i++)
                {
                    var character = selectedPartyMembers.GetByIndex(i) as PartyMember;
                    if (character)
                    {
                        m_trackedObjects[TrackingTargetType.SelectedPartyMember].Add(character.gameObject);
                    }
                }

                // Add active party members
                var activePartyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers();
                for (int i = 0; i < activePartyMembers.Count; i++)
                {
                    if (activePartyMembers[i])
                    {
                        var hp = activePartyMembers[i].GetComponent<Health>();
                        // A member without a Health component counts as alive.
                        if (!hp || !hp.IsDeadOrUnconscious)
                        {
                            m_trackedObjects[TrackingTargetType.ActivePartyMember].Add(activePartyMembers[i].gameObject);
                        }
                    }
                }
            }
            FilterPrimaryTargetsToTrack();
        }

        /// <summary>
        /// Leaving both combat styles clears the combat pan block, so the next combat starts with
        /// tracking allowed.
        /// </summary>
        void DetermineCameraTrackingStyle()
        {
            m_cameraTrackingStyle = GetCameraTrackingStyle();

            if (m_cameraTrackingStyle != CameraTrackingStyle.Combat &&  m_cameraTrackingStyle != CameraTrackingStyle.TacticalCombat)
            {
                m_disableFollowDueToUserCombatCameraAction = false;
            }
        }

        /// <summary>
        /// Tactical combat wins over everything. During combat, Combat is chosen only if some
        /// selected member's AIController reports being in combat; otherwise the style is Normal.
        /// </summary>
        CameraTrackingStyle GetCameraTrackingStyle()
        {
            if (TacticalModeManager.IsInTacticalCombat())
            {
                return CameraTrackingStyle.TacticalCombat;
            }
            else if (GameState.InCombat)
            {
                List<GameObject> trackedParty = m_trackedObjects[TrackingTargetType.SelectedPartyMember];
                AIController partyAI;
                for (int i = trackedParty.Count - 1; i >= 0; --i)
                {
                    partyAI = trackedParty[i].GetComponent<AIController>();

                    if (partyAI.IsInCombat)
                        return CameraTrackingStyle.Combat;
                }
            }

            return CameraTrackingStyle.Normal;
        }

        /// <summary>
        /// The result follows m_cameraTrackingStyle; each call here passes that same field.
        /// </summary>
        TrackingTargetType GetPrimaryTrackingTargetType(CameraTrackingStyle trackingStyle)
        {
            switch (m_cameraTrackingStyle)
            {
                case CameraTrackingStyle.Combat:
                    {
                        return TrackingTargetType.ActivePartyMember;
                    }

                case CameraTrackingStyle.TacticalCombat:
                    {
                        return TrackingTargetType.CurrentActor;
                    }

                case CameraTrackingStyle.Normal:
                    default:
                    {
                        return TrackingTargetType.SelectedPartyMember;
                    }
            }
        }

        /// <summary>
        /// Copies the style's primary list and, in Combat style, keeps only members whose AI is in
        /// combat. It then drops the members farthest from the lead until the group centre is close
        /// enough to the lead or one member remains.
        /// </summary>
        void FilterPrimaryTargetsToTrack()
        {
            m_timeUntilRefilterPrimaryTargets = 1.25f;

            m_filteredPrimaryTargetList.Clear();

            DetermineCameraTrackingStyle();

            TrackingTargetType primaryTrackingTargetType = GetPrimaryTrackingTargetType(m_cameraTrackingStyle);

            List<GameObject> primaryTrackedObjects = m_trackedObjects[primaryTrackingTargetType];

            for (int i = 0; i < primaryTrackedObjects.Count; ++i)
            {
                m_filteredPrimaryTargetList.Add(primaryTrackedObjects[i]);
            }

            if (m_cameraTrackingStyle == CameraTrackingStyle.Combat)
            {
                AIController partyAI;
                for (int i = m_filteredPrimaryTargetList.Count - 1; i >= 0; --i)
                {
                    partyAI = m_filteredPrimaryTargetList[i].GetComponent<AIController>();

                    if (!partyAI || !partyAI.IsInCombat)
                    {
                        m_filteredPrimaryTargetList.RemoveAt(i);
                    }
                }
            }

            // Computed before the empty check; with no targets, the method returns and
            // GetFocusWorldLocation falls back to the last position.
            Bounds partyBounds = GetFocusBounds(m_filteredPrimaryTargetList);
            if (m_filteredPrimaryTargetList.Count == 0)
                return;

            // In Combat style, the lead becomes the first selected member still in the filtered
            // list, so the camera stays near what the player controls.
            GameObject leadObject = m_filteredPrimaryTargetList[0];
            if (m_cameraTrackingStyle == CameraTrackingStyle.Combat)
            {
                List<GameObject> selectedPartyMembers = m_trackedObjects[TrackingTargetType.SelectedPartyMember];
                for (int i = 0; i < selectedPartyMembers.Count; i++)
                {
                    if (m_filteredPrimaryTargetList.Contains(selectedPartyMembers[i]))
                    {
                        leadObject = selectedPartyMembers[i];
                        break;
                    }
                }
            }

            // Squared distance. With the default 64, a centre 9 units from the lead (81) triggers
            // dropping, while 8 units (64) does not.
            float furthestDistance = Vector3.SqrMagnitude(partyBounds.center - leadObject.transform.position);
            // Each pass removes the single member farthest from the lead and recomputes the
            // centre. Stopping at one member ends the loop even when the lead itself is far from
            // the centre.
            while (furthestDistance > MaxDistanceFromPartyLeaderBeforeDropping && m_filteredPrimaryTargetList.Count > 1)
            {
                float farthestDisplacement = -1f;
                GameObject refObject = null;
                for (int i = 0; i < m_filteredPrimaryTargetList.Count; ++i)
                {
                    GameObject targetObject = m_filteredPrimaryTargetList[i];

                    if (targetObject == leadObject)
                        continue;

                    float displacement = Vector3.SqrMagnitude(leadObject.transform.position - targetObject.transform.position);
                    if (displacement > farthestDisplacement)
                    {
                        farthestDisplacement = displacement;
                        refObject = targetObject;
                    }
                }

                m_filteredPrimaryTargetList.Remove(refObject);
                partyBounds = GetFocusBounds(m_filteredPrimaryTargetList);
                furthestDistance = Vector3.SqrMagnitude(partyBounds.center - leadObject.transform.position);
            }
        }

        /// <summary>
        /// Same member-type filter as HandleCombatEvent, applied to PartyManager's permanent-death
        /// event.
        /// </summary>
        private void OnPartyMemberPermanentDeath(GameObject member)
        {
            if (SingletonBehavior<PartyManager>.Instance)
            {
                PartyMemberData memberData = SingletonBehavior<PartyManager>.Instance.GetPartyMemberData(member);

                if (memberData != null)
                {
                    if (memberData.MemberType == (PartyMemberType.Primary) || memberData.MemberType == (PartyMemberType.AnimalCompanion))
                    {
                        HandleOverrideTrackingEvent(CombatTrackingEvent.FriendlyPermanentDeath, member);
                    }
                }
            }
        }

        private void OnPartyMemberRevived()
        {
            AddPartyMembersToTrackedLists();
        }

        private void OnActivePartyMembersChanged(GameObject member, bool added)
        {
            AddPartyMembersToTrackedLists();
        }

        private void OnWorldMapPlayerFound(WorldMapPlayer player)
        {
            AddPartyMembersToTrackedLists();
        }

        /// <summary>
        /// A new selection rebuilds the lists, cancels walk look-ahead from the old group's move
        /// and re-arms the strong spring, so the camera moves firmly to the new group.
        /// </summary>
        private void OnPartySelectionChanged()
        {
            AddPartyMembersToTrackedLists();
            m_timeToAllowMovementLookAhead = 0;
            m_timeToUseStrongSpring = TimeToAllowStrongSpringMovementAfterNoMovement;
        }
		
        /// <summary>
        /// Builds one text block with the camera controller's debug string, each type's tracked
        /// names, the primary type and the filtered list.
        /// </summary>
        protected void DrawCameraDebug()
        {
            string debugString = string.Empty;

            debugString += "---CameraControl---\n" + SingletonBehavior<CameraControl>.Instance.GetDebugString() + "\n\n";

            for (int i = 0; i < m_trackedObjects.Count; ++i)
            {
                List<GameObject> tar = m_trackedObjects[(TrackingTargetType)i];

                debugString += "---" + ((TrackingTargetType)i).ToString() + ": ";

                for (int j = tar.Count - 1; j >= 0; j--)
                {
                    if (tar[j])
                    {
                        debugString += tar[j].name + " ";

                        // Names are listed from the last index down, with a line break after each
                        // index divisible by 5, including index 0.
                        if (j % 5 == 0)
                        {
                            debugString += "\n";
                        }
                    }
                }
                debugString += "\n\n";
            }

            TrackingTargetType primaryTrackingTargetType = GetPrimaryTrackingTargetType(m_cameraTrackingStyle);
            debugString += "--- Tracking Type: " + primaryTrackingTargetType.ToString() + "\n\n";
            debugString += "-- Tracked Party Members: \n";

            for(int i = 0; i < m_filteredPrimaryTargetList.Count; ++i)
            {
                debugString += m_filteredPrimaryTargetList[i].name + "\n";
            }

            UIDebug.Instance.SetText("SmartCameraDebug", debugString, Color.cyan, .05f, .95f);
        }
    }
}
