/*
 * Runs one character's AI as a Unity component. Each unpaused frame, OnyxUpdate moves the
 * character into or out of tactical combat, advances game time and effect time, and updates combat
 * stance and target scanning. It then maintains the melee threat and engagement lists and steps
 * the modal and behavior stacks. Health, status-effect and faction events push new behaviors onto
 * BehaviorStack, and help shouts relay from controller to controller through ShoutToAllies and
 * NotifyRequestHelp. Engagement state is mirrored on both characters, so each list change also
 * calls the other controller. Saved state lives in a nested PersistentData object, filled by
 * PreSave, written by Save and restored by a versioned Load followed by PostLoad.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game
{
    using Action = Game.AI.Action;
    using ActionCooldown = Game.AI.ActionCooldown;
    using ActionParams = Game.AI.ActionParams;
    using AIBehavior = Onyx.AIBehavior;
    using AIDecisionTreeData = Onyx.AIDecisionTreeData;
    using BinaryReader = System.IO.BinaryReader;
    using BinaryWriter = System.IO.BinaryWriter;
    using CastAction = Game.AI.CastAction;
    using CastIntroState = Game.AI.CastIntroState;
    using ConsumeItemAction = Game.AI.ConsumeItemAction;
    using EmergeLurkState = Game.AI.EmergeLurkState;
    using GrappleIntroState = Game.AI.GrappleIntroState;
    using GUI = UnityEngine.GUI;
    using GUIContent = UnityEngine.GUIContent;
    using GUIStyle = UnityEngine.GUIStyle;
    using PreparingToActParams = Game.AI.PreparingToActParams;
    using Random = UnityEngine.Random;
    using RectOffset = UnityEngine.RectOffset;

    /// <summary>
    /// The ScriptEventType attribute lists the script events this component may raise.
    /// CheckForPerceptionEvent looks for the four perception events among them, and the Execute
    /// helpers further down fire the investigate, shout and friendly-death events.
    /// </summary>
    [RequireComponent(typeof(Mover))]
    [RequireComponent(typeof(Mover))]
    [System.Serializable]
    [ScriptEventType(ScriptEvent.ScriptEvents.OnPerceptionPerLoad,
                     ScriptEvent.ScriptEvents.OnPerception,
                     ScriptEvent.ScriptEvents.OnPerceptionOfStealthed,
                     ScriptEvent.ScriptEvents.OnPerceptionOfNonStealthed,
                     ScriptEvent.ScriptEvents.OnInvestigate,
                     ScriptEvent.ScriptEvents.OnShoutAlert,
                     ScriptEvent.ScriptEvents.OnFriendlyDeathAlert,
                     ScriptEvent.ScriptEvents.OnScriptedMoveComplete
                    )]
    [RequireComponent(typeof(Mover))]
    public class AIController : Onyx.OnyxBehavior, Onyx.IGameDataOwner, Onyx.IPersistentData, Onyx.IPersistentDataJson
    {
        /// <summary>
        /// Registry of every controller that has woken. OnyxAwake adds to it and OnyxDestroy
        /// removes from it, so a controller that is only disabled stays listed.
        /// </summary>
        private static List<AIController> s_activeControllers = new List<AIController>();
        /// <summary>
        /// Built on first use by ActiveControllers. It wraps the list without copying it, so later
        /// adds and removes show through the same wrapper.
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<AIController> s_activeControllersReadOnly;

        public static readonly Guid TypeID = new Guid("ff6a7e96-e229-4589-afab-cb71a7012c6f");

        /// <summary>
        /// Read-only view over s_activeControllers. Callers can enumerate it but cannot add or
        /// remove entries.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<AIController> ActiveControllers
        {
            get
            {
                if (s_activeControllersReadOnly == null)
                {
                    s_activeControllersReadOnly = new System.Collections.ObjectModel.ReadOnlyCollection<AIController>(s_activeControllers);
                }

                return s_activeControllersReadOnly;
            }
        }

        /// <summary>
        /// A faction this controller ignores for tether-range checks for a limited time.
        /// AddCurrentTargetToKiteIgnoreList creates one, and OnTimeElapsedMethod ages it with
        /// effect time and removes it once IsIgnoreTimeComplete becomes true.
        /// </summary>
        public class KiteTarget
        {
            public KiteTarget(Faction target)
            {
                m_target = target;
                // The duration is read once from the global settings when the entry is created, so
                // a later change to that setting does not affect entries already in the list.
                m_ignoreDuration = GameData.GlobalGameSettingsGameData.Instance.KiteTargetIgnoreDuration;
            }

            public Faction Target
            {
                get { return m_target; }
            }

            public bool IsIgnoreTimeComplete
            {
                // With a duration of zero the entry counts as complete even before its first
                // Update, so it is removed on the next effect-time tick.
                get { return m_ignoreTimer >= m_ignoreDuration; }
            }

            /// <summary>
            /// Adds the elapsed effect time. The value is not clamped, so one large step can finish
            /// the ignore period in a single call.
            /// </summary>
            public void Update(float deltaTime)
            {
                m_ignoreTimer += deltaTime;
            }

            private Faction m_target;
            private float m_ignoreTimer = 0f;
            private float m_ignoreDuration;

        }

        // Schedule data
        public const int MaxScheduleTimeSlices = 20;

        /// <summary>
        /// Holds one interaction object per schedule time slice, indexed by slice up to
        /// MaxScheduleTimeSlices.
        /// </summary>
        [System.Serializable]
        public class ScheduleInteractionObjectSet
        {
            [System.Serializable]
            public class TimeSliceInteractionObject
            {
                /// <summary>
                /// Kept as a string so Unity can serialize it. InteractionObjectGuid and
                /// InteractionObject parse it only when they are read.
                /// </summary>
                [Tooltip("The guid string of the object to interact with for this time slice.")]
                public string InteractionObjectGuidString = string.Empty;

                /// <summary>
                /// Measured in hours, per the tooltip. It bounds a random wait before the character
                /// moves to the next slice's object.
                /// </summary>
                [Tooltip("The maximum time in hours a character can randomly wait before changing time slices.")]
                public float StartTransitionDelay = 0.25f;

                [Tooltip("Whether the character can react to weather during this time slice.")]
                public bool ReactToWeather = true;

                /// <summary>
                /// These two debug name fields are not read in this file.
                /// </summary>
                public string InteractionObjectDebugName = string.Empty;

                public string InteractionObjectDebugSceneName = string.Empty;

                /// <summary>
                /// Resolves the object lazily on each read. If the lookup finds nothing, the cached
                /// field stays null and the lookup is tried again on the next read.
                /// </summary>
                public GameObject InteractionObject
                {
                    get
                    {
                        CacheInteractionObject();
                        return m_interactionObject;
                    }
                }

                /// <summary>
                /// Parses the guid string once and caches the result. Guid.Empty also marks "not
                /// parsed yet", so a string that parses to Guid.Empty is parsed again on every
                /// read.
                /// </summary>
                public System.Guid InteractionObjectGuid
                {
                    get
                    {
                        if (m_interactionObjectGuid == System.Guid.Empty &&
                            string.IsNullOrEmpty(InteractionObjectGuidString) == false)
                        {
                            m_interactionObjectGuid = ScriptManager.StringToGuid(InteractionObjectGuidString);
                        }

                        return m_interactionObjectGuid;
                    }
                }

                /// <summary>
                /// Looks up the scene object by its guid through InstanceID. It does nothing when
                /// the string is empty or an object is already cached.
                /// </summary>
                private void CacheInteractionObject()
                {
                    // Cache if needed
                    if (m_interactionObject == null &&
                        string.IsNullOrEmpty(InteractionObjectGuidString) == false)
                    {
                        m_interactionObject = InstanceID.GetObjectByID(ScriptManager.StringToGuid(InteractionObjectGuidString));
                    }
                }

                private GameObject m_interactionObject;
                private System.Guid m_interactionObjectGuid = System.Guid.Empty;
            }

            /// <summary>
            /// The array is created with MaxScheduleTimeSlices null slots. Code that reads a slot
            /// must be ready for a null element.
            /// </summary>
            public TimeSliceInteractionObject[] InteractionObjects = new TimeSliceInteractionObject[MaxScheduleTimeSlices];
        }

        /// <summary>
        /// Raised with the owning GameObject and EventArgs.Empty whenever the summon list is added
        /// to, removed from, cleared, or walked by KillSummonedCreatures or RemovePet.
        /// </summary>
        public delegate void SummonEvent(GameObject sender, System.EventArgs args);

        /// <summary>
        /// ReactToWeather and UpdateWeatherReaction use this value; None means no reaction is
        /// pending.
        /// </summary>
        public enum WeatherReactionType
        {
            None,
            SeekCover,
            LeaveCover
        }

        /// <summary>
        /// The configured default behavior. InitDefaultBehavior overwrites it for party members,
        /// pets, animal companions, schedule townies and ship controllers before allocating the
        /// default behavior.
        /// </summary>
        [Tooltip("The default behavior of the NPC when not in combat.")]
        public AIBehaviorManager.DefaultAIBehaviorType AIBehavior = new AIBehaviorManager.DefaultAIBehaviorType();

        /// <summary>
        /// Used by GetFollowObject only when this character has no summoner.
        /// </summary>
        [Tooltip("If AI Behavior is set to \"Follow\", the character to follow.")]
        public GameObject FollowObject;

        [Tooltip("The type of weapon to use in an idle situation.")]
        public Game.GameData.WeaponPreferenceType WeaponPreference = GameData.WeaponPreferenceType.UsePrimary;

        /// <summary>
        /// Applied by InitDefaultBehavior and SetScriptedBehavior. PreSave copies it into
        /// persistent data and PostLoad restores it from there.
        /// </summary>
        [Tooltip("The behavior to execute which can be modified through script. None = Use default behavior. Idle = Stand in place. Use Scripted Object = Interact with the object set in Scripted Use Object.")]
        public Game.GameData.ScriptedBehaviorType ScriptedBehavior = GameData.ScriptedBehaviorType.None;

        [Tooltip("The object to interact with when the Scripted Behavior is set to Use Scripted Object.")]
        public GameObject ScriptedUseObject;

        /// <summary>
        /// Extra decision trees set on this component. When this array is not empty,
        /// GetDecisionTreeSelectionType returns DecisionTreeSelectionOverride instead of the
        /// character stats choice.
        /// </summary>
        [SerializeField]
        [Tooltip("The file containing the actions to perform when in combat (in addition to progression table decision trees).")]
        private Onyx.AIDecisionTreeReference[] m_decisionTreeReferences = new Onyx.AIDecisionTreeReference[] { };
        /// <summary>
        /// Runtime tree list. InitializeDefaultValues appends the referenced trees and then the
        /// character stats trees; SetDecisionTrees and SetClassDecisionTrees replace the whole
        /// list.
        /// </summary>
        private List<AIDecisionTreeData> m_decisionTrees = new List<AIDecisionTreeData>();

        [Tooltip("The method of choosing which DecisionTree action to run if multiple trees have a valid action to run (overrides progression table decision tree selection). Only used if AIController has additional DecisionTrees set.")]
        public GameData.AIDecisionTreeSelectionType DecisionTreeSelectionOverride = GameData.AIDecisionTreeSelectionType.RoundRobin;

        /// <summary>
        /// Public slot for the ID of the tree that last supplied an action. This file never writes
        /// it.
        /// </summary>
        public Guid LastDecisionTreeToRunAction = Guid.Empty;

        /// <summary>
        /// Legacy serialized flag. OnyxAwake and OnyxValidate move a true value into the persistent
        /// IsGuard property and then clear this field, so the value is carried over only once.
        /// </summary>
        [Tooltip("Designates this character to have a 'guard' indicator above their head.")]
        [SerializeField]
        [HideInInspector]
        [System.Obsolete("Use IsGuard instead. Only for data backwards-compat.")]
        private bool m_isGuard;

        [Tooltip("The AI schedule containing the time slices for interacting with objects.")]
        public Game.GameData.ScheduleGameDataReference ScheduleReference = new Game.GameData.ScheduleGameDataReference();

        [Tooltip("A list of objects for the character to interact with while following a schedule.")]
        public ScheduleInteractionObjectSet ScheduleInteractionObjects = new ScheduleInteractionObjectSet();

        /// <summary>
        /// Still serialized but not read here: the ShoutRange property returns a fixed value
        /// instead.
        /// </summary>
        [Tooltip("(NOTE: Currently ignored value!) When issuing a request for help in combat, alert allies within this distance.")]
        [FormerlySerializedAsAttribute("ShoutRange")]
        [SerializeField]
        [ReadOnlyProperty]
        private float m_shoutRange = 9f;

        /// <summary>
        /// Designer setting. DetectsStealthedCharacters returns true only when both this field and
        /// the runtime flag m_detectsStealthedCharacters are true.
        /// </summary>
        [Tooltip("If checked, this NPC can see party members who are stealthed.")]
        [SerializeField]
        [FormerlySerializedAsAttribute("DetectsStealthedCharacters")]
        private bool m_detectsStealthedCharactersSetting = true;

        [Tooltip("If true, the character will try to stay near his original start position when not patrolling.")]
        public bool Tethered = true;

        /// <summary>
        /// Squared by TetherDistanceSq, which IsBeingKited and IsInTetherRangePrecomputed compare
        /// with squared 2D distances.
        /// </summary>
        [Tooltip("NPCs who are tethered will try to stay within this distance of their start location.")]
        public float TetherDistance = 30f;

        /// <summary>
        /// When true, the character must die for combat to end.
        /// </summary>
        [Tooltip("When true, the character must die for combat to end.")]
        public bool CombatEndsOnDeath = false;

        /// <summary>
        /// When true, InitDefaultBehavior leaves AIBehavior unchanged for pets and animal
        /// companions instead of forcing Pet or Follow.
        /// </summary>
        [HideInInspector]
        public bool OverrideSummonBehvaior = false;

        /// <summary>
        /// When set, OnyxLateUpdate snaps the Misc alpha layer to 0 while the mover is off screen
        /// and no cutscene or conversation is running, and back to 1 otherwise.
        /// </summary>
        public bool HideOffscreenMeshes = false;

        /// <summary>
        /// Sibling components cached by CacheComponents. Any of them may be null, and most methods
        /// check before use.
        /// </summary>
        protected CharacterStats m_characterStats;
        protected Health m_health;
        protected Faction m_faction;
        protected AnimationController m_animController;
        protected Mover m_mover;
        protected Equipment m_equipment;
        protected Townie m_townie;
        protected WorldMapAIController m_shipController;
        protected PartyMember m_partyMember;
        protected AITownieSchedule m_aiTownieSchedule;

        /// <summary>
        /// Created with the controller. Preactivate registers it with AIScheduleManager,
        /// OnyxDestroy unregisters it, and OnyxEnable places the character on its path in a fresh,
        /// non-loaded game.
        /// </summary>
        protected AISchedule m_aiSchedule = new AISchedule();

        /// <summary>
        /// The current behavior is at the top. Code here treats a count of one as only the default
        /// behavior, and PopAllBehaviorsOfType never pops index 0.
        /// </summary>
        [HideInInspector]
        public Onyx.AIBehaviorStack BehaviorStack = new Onyx.AIBehaviorStack();

        [HideInInspector]
        public Game.AI.ModalStack ModalStack = new Game.AI.ModalStack();

        /// <summary>
        /// One array per tree, indexed by node ID and sized to the tree's highest node ID plus one,
        /// so BeginCooldown can index it by node ID directly.
        /// </summary>
        protected Dictionary<System.Guid, Game.AI.ActionCooldown[]> m_cooldowns;   // Keyed on actions tree id, then node id

        // Perception
        protected ScriptEvent m_scriptEvent;

        /// <summary>
        /// Last fog visibility seen. UpdateFading starts a fog fade only when the fresh value
        /// differs from this one.
        /// </summary>
        private bool m_isFogVisible;
        /// <summary>
        /// Alpha the current AI state asks for. IsPathingObstacle and IsInvisible also read it, so
        /// a value near zero makes the character both invisible and not an obstacle.
        /// </summary>
        private float m_desiredAlpha = 1f;

        /// <summary>
        /// Remembers the last reported value, so OnAttackingSameTargetAsAllyStateChange fires only
        /// when the state flips.
        /// </summary>
        private bool m_hasNotifiedAttackingSameTargetAsAlly = false;
        /// <summary>
        /// Counts down each frame. When it reaches zero the same-target check runs and the timer is
        /// reset to 0.1 seconds.
        /// </summary>
        private float m_sameTargetCheckTimer = 0f;

        public event System.Action<GameObject, bool> OnAttackingSameTargetAsAllyStateChange;

        /// <summary>
        /// Counts down every unpaused frame. IsTimeToReevaluatePrimaryAttack reports true once it
        /// is at or below zero, and ResetPrimaryAttackReevaluationTimer sets it back to the global
        /// interval.
        /// </summary>
        private float m_primaryAttackReevaluationTimer = 0f;

        // Alpha control
        protected AlphaControl m_alphaControl;

        // Summoned creatures
        protected List<GameObject> m_summonedCreatures = new List<GameObject>();

        /// <summary>
        /// Static, so one debug mode applies to every controller. The static DebuggingMode property
        /// reads and writes it.
        /// </summary>
        private static AIController.DebugMode m_debugMode = AIController.DebugMode.None;

        public event SummonEvent OnSummonsChanged;

        // Targetting
        protected GameObject m_highestDamageInflictor;
        /// <summary>
        /// Replaced only when no inflictor is stored yet or a single hit deals strictly more
        /// damage. It records the largest single hit, not a total.
        /// </summary>
        protected float m_highestDamageInflicted;

        protected bool m_ignoreAsCutsceneObstacle = false;
        protected bool m_inCutscene = false;

        /// <summary>
        /// When set, UpdateMustDieForCombatToEnd hands the decision to the encounter instead of
        /// using this controller's own rules.
        /// </summary>
        protected Encounter m_parentEncounter = null;

        /// <summary>
        /// While true and the character is alive, IsFighting reports true whatever the behavior
        /// stack holds. Setting it true through the property also marks the direct summons.
        /// </summary>
        protected bool m_mustDieForCombatToEnd = false;

        /// <summary>
        /// Testing only, used to draw engagement projection circles.
        /// </summary>
        public static bool DebugEngagement = false;

        /// <summary>
        /// The attack last recorded by PerformDesiredAttack. GetDesiredAttack uses it to alternate
        /// compatible weapons, and HandleCombatEnd clears it.
        /// </summary>
        private AttackBase m_previousAttack = null;

        /// <summary>
        /// Time left to hold position after StartHoldTimer. It counts down in OnyxUpdate, and
        /// IsHoldingPosition stays true while it is positive.
        /// </summary>
        protected float m_holdTimer = 0f;
        protected bool m_holdMove = false;

        // Setup flags
        private bool m_unsetEmergeFlags = false;

        public const float DefendMyselfMeleeSearchDistance = 3f;
        public const float DefendMyselfRangedSearchDistance = 6f;
        public const float DefensiveMeleeSearchDistance = 6f;
        public const float DefensiveRangedSearchDistance = 9f;
        public const float AggressiveSearchDistance = 20f;

        /// <summary>
        /// Set when this controller shouts, relays a shout or is attacked, and cleared on every
        /// unpaused update. ShoutToAllies skips controllers that have it set, which stops a shout
        /// from looping back within one frame.
        /// </summary>
        private bool m_hasShoutedForHelp;
        /// <summary>
        /// Fixed at 15 units. Help shouts, the debug circle and the gizmo all use this value.
        /// </summary>
        public float ShoutRange { get { return 15f; } }

        /// <summary>
        /// Guards Init so that OnyxAwake runs it only once for this component.
        /// </summary>
        private bool m_hasBeenInitialized; // Some things require the game to be loaded before they can load correctly.

        // AI Info
        private bool m_isBusy;

        /// <summary>
        /// Turn budget for tactical combat. The AvailableAction and AvailableMovement setters check
        /// after each change whether the turn should end.
        /// </summary>
        private bool m_availableAction;
        private float m_availableMovement;

        /// <summary>
        /// Built on first use by SummonedCreatureList and wraps the live summon list.
        /// </summary>
        private ReadOnlyCollection<GameObject> m_summonedCreaturesReadOnly;

        // Reacting to weather
        private bool m_shouldReactToWeatherAfterDelay = false;
        /// <summary>
        /// Pending weather reaction. ReactToWeather fills these fields, and UpdateWeatherReaction
        /// fires and clears them once the timer passes the delay.
        /// </summary>
        private WeatherReactionType m_weatherReactionType = WeatherReactionType.None;
        private float m_weatherReactionDelay;
        private float m_weatherReactionTimer;

        /// <summary>
        /// Cached by CacheComponents. It is null when the character is not a summon, and IsPet,
        /// IsTargettablePet and UpdateFading depend on it.
        /// </summary>
        public SummonedCharacter SummonedCharacter { get; private set; }

        public bool HasRealEnemyNearby { get; set; }


        // Debug info
        private float m_debugShoutTimer = 0f;
        /// <summary>
        /// True when this controller started the shout it is showing, false when it only relayed
        /// one. It picks the color and label of the shout debug overlay.
        /// </summary>
        private bool m_debugShoutOrigin;

        /// <summary>
        /// Refreshed at the start of each engagement pass in UpdateEngagement. CanEngageEnemy reads
        /// it, so a call made between updates sees the limit from the last pass.
        /// </summary>
        private int m_cachedEngagementLimit = 0;

        /// <summary>
        /// Lazily built read-only wrappers over the four engagement lists. Each getter creates its
        /// wrapper once.
        /// </summary>
        private ReadOnlyCollection<AIController> m_engagedEnemiesReadOnly;
        private ReadOnlyCollection<AIController> m_engagedByReadOnly;
        private ReadOnlyCollection<AIController> m_threatenedEnemiesReadOnly;
        private ReadOnlyCollection<AIController> m_threatenedByReadOnly;

        /// <summary>
        /// Combined with ThreatDisabled by the EngagementDisabled getter.
        /// </summary>
        private bool m_engagementDisabled = false;

        /// <summary>
        /// Seconds between routine target scans when no forced scan is needed.
        /// </summary>
        private const float ScanInterval = 1f;

        /// <summary>
        /// Time left until the next routine scan. InitScanning starts it at a random point in the
        /// interval, so controllers do not all scan on the same frame.
        /// </summary>
        private float m_scanWaitDuration = 0f;
        /// <summary>
        /// Set while a stealthed party member is in perception range. It forces a scan every frame,
        /// so suspicion builds smoothly instead of once per second.
        /// </summary>
        private bool m_trackingSuspicion = false;
        /// <summary>
        /// Effect time gathered since the last scan. ScanForTargets passes it to UpdateSuspicion
        /// and then resets it to zero.
        /// </summary>
        private float m_suspicionDeltaTime = 0f;

        /// <summary>
        /// Set by CheckForPerceptionEvent when a perception script is attached. ScanForTargets then
        /// checks perception even when the character is friendly to the player.
        /// </summary>
        protected bool m_forcePerceptionChecks;

        public float TimeSinceStartedHearing { get; set; }
        public float TimeSinceStartedSeeing { get; set; }

        /// <summary>
        /// The binary format written by Save. Load reads it with LoadVersion3 and still accepts
        /// versions 1 and 2.
        /// </summary>
        public const int SaveVersion = 3;

        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Edge trigger for perception. ExecuteOnPerception fires only on a false-to-true change,
        /// and ScanForTargets resets it when no party member is perceived.
        /// </summary>
        private bool m_previousPerceptionState;
        /// <summary>
        /// Makes the OnPerceptionPerLoad script and the first-sight bark run once for the life of
        /// this component.
        /// </summary>
        private bool m_perceptionTriggered;

        public Onyx.OnyxEvent<int> OnConversationAnimation = new Onyx.OnyxEvent<int>();
        public Onyx.OnyxEvent<FlowChartPlayer, GameObject> OnConversationPauseState = new Onyx.OnyxEvent<FlowChartPlayer, GameObject>();

        /// <summary>
        /// Vector3.zero doubles as "not recorded", so CanBeTethered refuses to tether until Init or
        /// a teleport records a position.
        /// </summary>
        private Vector3 m_retreatPosition = Vector3.zero;
        private List<KiteTarget> m_kiteTargets = new List<KiteTarget>(0);



        /// <summary>
        /// Runtime switch for detecting stealthed characters. The DetectsStealthedCharacters setter
        /// writes it, and the getter ANDs it with the designer setting.
        /// </summary>
        private bool m_detectsStealthedCharacters = true;

        /// <summary>
        /// Raised by BeginTurn and EndTurn, and for elapsed effect time and game time, so other
        /// components can follow this controller's turns and clocks.
        /// </summary>
        public readonly Onyx.OnyxEvent<AIController> OnTurnStart = new Onyx.OnyxEvent<AIController>();
        public readonly Onyx.OnyxEvent<AIController> OnTurnEnd = new Onyx.OnyxEvent<AIController>();
        public readonly Onyx.OnyxEvent<Onyx.TimeType, float> OnTimeElapsed = new Onyx.OnyxEvent<Onyx.TimeType, float>();

        /// <summary>
        /// The four engagement lists mirror each other across controllers: when A threatens B, B is
        /// added to A's m_threatenedEnemies and A to B's m_threatenedBy. Engagement works the same
        /// way with the engaged lists.
        /// </summary>
        protected List<AIController> m_engagedEnemies = new List<AIController>();
        protected List<AIController> m_engagedBy = new List<AIController>();
        protected List<AIController> m_threatenedEnemies = new List<AIController>();
        protected List<AIController> m_threatenedBy = new List<AIController>();

        // Used to track objects that should not be engaged for some amount of time, but should expire after said amount of time
        private List<ObjectsWithLifetime> m_trackedObjectList = new List<ObjectsWithLifetime>();

        /// <summary>
        /// Enemies whose threat was cancelled recently. CanThreatenEnemy refuses them until
        /// UpdateEngagement drops the tracker, either because the enemy became untargetable or
        /// because ReengagementWaitPeriod has passed; AddEngagedBy also drops one when that enemy
        /// engages us.
        /// </summary>
        private List<DisengagementTracker> m_disengagementTrackers = new List<DisengagementTracker>();

        /// <summary>
        /// A pending, delayed start of combat against one faction. UpdateScanning counts down
        /// WaitDuration and calls EnterCombat when it reaches zero.
        /// </summary>
        public class CombatParams
        {
            public Faction Target;
            public AIBehaviorManager.PreparingToActType PreparingToActType;
            public float WaitDuration;

            public CombatParams()
            {
            }

            /// <summary>
            /// A pending combat is marked only by a non-null target; WaitDuration alone does not
            /// count.
            /// </summary>
            public bool IsPendingCombat
            {
                get { return Target != null; }
            }

            /// <summary>
            /// Uses &lt;= so a delay that has just reached zero or gone below it triggers on the
            /// next scan.
            /// </summary>
            public bool IsTime
            {
                get { return WaitDuration <= 0f; }
            }

            /// <summary>
            /// Overwrites any target already pending and draws a fresh inclusive random delay
            /// between the global minimum and maximum scan combat delays.
            /// </summary>
            public void SetTarget(Faction target, AIBehaviorManager.PreparingToActType type)
            {
                Target = target;
                PreparingToActType = type;
                WaitDuration = OEIRandom.RangeInclusive(GameData.GlobalGameSettingsGameData.Instance.TargetScanMinimumCombatDelay, GameData.GlobalGameSettingsGameData.Instance.TargetScanMaximumCombatDelay);
            }

            /// <summary>
            /// Uses Time.deltaTime, so the countdown stops while the game is paused because
            /// UpdateScanning is not called then.
            /// </summary>
            public void Update()
            {
                WaitDuration -= Time.deltaTime;
            }

            /// <summary>
            /// Clears the target, so IsPendingCombat reports false afterwards. It is called after
            /// combat starts, on death, in StopCombat and in SafePopAllBehaviors.
            /// </summary>
            public void Reset()
            {
                Target = null;
                PreparingToActType = AIBehaviorManager.PreparingToActType.None;
                WaitDuration = 0f;
            }
        }

        /// <summary>
        /// Shared by ScanForTargets, NotifyRequestHelp and UpdateScanning, so a later SetTarget
        /// replaces an earlier pending target instead of queueing behind it.
        /// </summary>
        private CombatParams m_delayedCombatParams = new CombatParams();

        // Stores the last tick time for each detection type.
        private float[] m_lastDetectingTimestamp = new float[3];
        /// <summary>
        /// Arguments are this character's GameObject, the perceived character and whether that
        /// character was stealthed.
        /// </summary>
        public Onyx.OnyxEvent<GameObject, GameObject, bool> OnPerception = new Onyx.OnyxEvent<GameObject, GameObject, bool>();

        /// <summary>
        /// Pool for the damage records, holding 64 entries. GetDamageThreatValue and
        /// CLearTargetTracking return records to the pool, so a record must not be kept after it is
        /// freed.
        /// </summary>
        private Onyx.ObjectPool<AIDamageTracker> m_damageTrackerPool = new Onyx.ObjectPool<AIDamageTracker>(64);

        /// <summary>
        /// Per attacking faction, the timestamped hits it dealt. TrackDamage fills it and
        /// GetDamageThreatValue drops hits older than ThreatTrackingDuration.
        /// </summary>
        private Dictionary<Faction, List<AIDamageTracker>> m_damageTracker = new Dictionary<Faction, List<AIDamageTracker>>();

        #region Private Class Data
        /// <summary>
        /// A controller paired with a countdown. CancelEngagement adds one, and while it is listed
        /// CanEngageEnemy refuses to engage that controller.
        /// </summary>
        internal class ObjectsWithLifetime : IEquatable<ObjectsWithLifetime>
        {
            public AIController Obj;
            public float Lifetime;

            public ObjectsWithLifetime(AIController obj, float lifetime)
            {
                Obj = obj;
                Lifetime = lifetime;
            }

            // Decrement the lifetime of the Obj
            public void Update()
            {
                // Counts down with frame time. OnyxUpdate removes the entry once Expired is true
                // or its controller has been destroyed.
                Lifetime -= Time.deltaTime;
            }

            public bool Expired
            {
                get { return Lifetime <= 0f; }
            }

            /// <summary>
            /// Two entries are equal when they hold the same controller, whatever time each has
            /// left.
            /// </summary>
            public bool Equals(ObjectsWithLifetime other)
            {
                return (other != null) && (other.Obj.Equals(Obj));
            }

            public override bool Equals(object obj)
            {
                return Obj.Equals(obj);
            }

            public override int GetHashCode()
            {
                return Obj.GetHashCode();
            }
        }
        #endregion

        public enum DebugMode
        {
            None,
            MouseOver,
            All,
            Shout
        }

        /// <summary>
        /// Saved state. Unity serialization skips the NonSerialized fields, so only m_IsGuard is
        /// serialized with the scene; Save and SaveJson write every field.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public GameData.AISummonType ObsoleteSummonType = GameData.AISummonType.NotSummoned;

            /// <summary>
            /// An all-zero guid, equal to Guid.Empty.
            /// </summary>
            [NonSerialized]
            public System.Guid ObsoleteSummonerGuid = new Guid("00000000-0000-0000-0000-000000000000");

            [NonSerialized]
            public GameData.ScriptedBehaviorType PersistentScriptedBehavior = GameData.ScriptedBehaviorType.None;

            [NonSerialized]
            public System.Guid PersistentScriptedUseObjectGuid = new Guid("00000000-0000-0000-0000-000000000000");

            [NonSerialized]
            public bool ScanForTargetsEnabled = true;

            // This is more of an internal setting. Never changed in editor.
            [NonSerialized]
            public bool IsEmerging = false;

            public bool m_IsGuard = false;

            /// <summary>
            /// LoadVersion1, 2 and 3 call this first, so a field that an older save format does not
            /// contain falls back to its default.
            /// </summary>
            public void Clear()
            {
                ObsoleteSummonType = GameData.AISummonType.NotSummoned;
                ObsoleteSummonerGuid = new Guid("00000000-0000-0000-0000-000000000000");
                PersistentScriptedBehavior = GameData.ScriptedBehaviorType.None;
                PersistentScriptedUseObjectGuid = new Guid("00000000-0000-0000-0000-000000000000");
                ScanForTargetsEnabled = true;
                IsEmerging = false;
                m_IsGuard = false;
            }
        }

        [SerializeField]
        private PersistentData m_persistentAIController = new PersistentData();

        #region Special properties
        /// <summary>
        /// Returns the live list. Callers that change it should call InitCooldowns afterwards, as
        /// SetDecisionTrees does.
        /// </summary>
        public List<AIDecisionTreeData> DecisionTrees
        {
            get { return m_decisionTrees; }
        }

        /// <summary>
        /// Referenced trees on this component override the character's own selection. For example,
        /// with one reference set this returns DecisionTreeSelectionOverride; with none it asks
        /// CharacterStats, and with no stats it falls back to RandomOrder.
        /// </summary>
        public GameData.AIDecisionTreeSelectionType GetDecisionTreeSelectionType()
        {
            if (m_decisionTreeReferences.Length > 0)
            {
                return DecisionTreeSelectionOverride;
            }
            else
            {
                if (m_characterStats != null)
                {
                    return m_characterStats.GetDecisionTreeSelectionType();
                }
                else
                {
                    return GameData.AIDecisionTreeSelectionType.RandomOrder;
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first tree with a matching ID, or null when none matches.
        /// </summary>
        public AIDecisionTreeData GetDecisionTreeByID(System.Guid ID)
        {
            for (int i = 0; i < DecisionTrees.Count; ++i)
            {
                if (DecisionTrees[i].ID == ID)
                    return DecisionTrees[i];
            }

            return null;
        }

        /// <summary>
        /// Rebuilds m_cooldowns from DecisionTrees: one cooldown slot per node ID, filled from each
        /// action node's MaxUses and CooldownTime.
        /// </summary>
        private void InitCooldowns()
        {
            if (m_cooldowns == null)
            {
                m_cooldowns = new Dictionary<System.Guid, ActionCooldown[]>();
            }

            // Clear all previous cooldowns because we're resetting to the data tree
            m_cooldowns.Clear();

            for (int i = 0; i < DecisionTrees.Count; ++i)
            {
                AIDecisionTreeData tree = DecisionTrees[i];

                // Starting at zero guarantees at least one slot. For example, node IDs 0, 3 and 7
                // give an array of 8 slots, so slot 7 can be indexed directly.
                int maxIDSoFar = 0;

                bool isTreeValid = tree != null;

                // Loop through each node and cache Max ID
                if (isTreeValid)
                {
                    for (int j = 0; j < tree.Nodes.Count; ++j)
                    {
                        if (tree.Nodes[j].NodeID > maxIDSoFar)
                        {
                            maxIDSoFar = tree.Nodes[j].NodeID;
                        }
                    }
                }

                ActionCooldown[] newCooldown = null;
                // The dictionary was just cleared, so this finds an array only when an earlier
                // entry in DecisionTrees had the same ID. A same-sized array is then reset instead
                // of reallocated.
                m_cooldowns.TryGetValue(tree.ID, out newCooldown);

                // Make room for the new tree
                if (newCooldown == null || (newCooldown.Length != maxIDSoFar + 1))
                {
                    // Every slot gets its own ActionCooldown object, so node IDs that are not
                    // actions still have a valid entry for BeginCooldown.
                    newCooldown = new ActionCooldown[maxIDSoFar + 1];
                    m_cooldowns[tree.ID] = newCooldown;
                    for (int j = 0; j < newCooldown.Length; ++j)
                    {
                        newCooldown[j] = new ActionCooldown();
                    }
                }
                else
                {
                    foreach (ActionCooldown cool in newCooldown)
                    {
                        // Zero uses and zero cooldown time, the same starting state a node that is
                        // not an action keeps.
                        cool.Init(0, 0.0f);
                    }
                }

                // Loop through all actions in each tree and initialize their cooldowns
                if (isTreeValid)
                {
                    for (int j = 0; j < tree.Nodes.Count; j++)
                    {
                        // Only action nodes whose component is an AIActionComponent get real
                        // values. Other nodes keep the defaults set above.
                        Onyx.AIActionData tempActionData = tree.Nodes[j] as Onyx.AIActionData;
                        if (tempActionData != null)
                        {
                            GameData.AIActionComponent actionData = tempActionData.Component as GameData.AIActionComponent;
                            if (actionData != null)
                            {
                                newCooldown[tempActionData.NodeID].Init(actionData.MaxUses, actionData.CooldownTime);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the live scripted behavior and the ID of the scripted use object into persistent
        /// data, so Save writes what is current.
        /// </summary>
        public void PreSave()
        {
            PersistentScriptedBehavior = ScriptedBehavior;
            PersistentScriptedUseObjectGuid = InstanceID.GetObjectID(ScriptedUseObject);
        }

        /// <summary>
        /// Runs after loading. It moves the legacy summon fields into a SummonedCharacter component
        /// and clears them, restores the scripted behavior and use object, and sets a flag so
        /// OnyxStart reactivates the emerge lurk state.
        /// </summary>
        public void PostLoad()
        {
            if (ObsoleteSummonType != GameData.AISummonType.NotSummoned)
            {
                SummonedCharacter character = ResourceManager.GetOrAddComponent<SummonedCharacter>(gameObject);
                // The summoner is looked up by the saved guid and cast to SavedGameObject.
                character.Summoner = (Onyx.SavedGameObject)InstanceID.GetObjectByID(ObsoleteSummonerGuid);
                character.SummonType = ObsoleteSummonType;

                ObsoleteSummonType = GameData.AISummonType.NotSummoned;
            }

            // Cleared even when no summon data was found, so a later save writes an empty guid.
            ObsoleteSummonerGuid = Guid.Empty;

            ScriptedBehavior = PersistentScriptedBehavior;
            ScriptedUseObject = InstanceID.GetObjectByID(PersistentScriptedUseObjectGuid);

            // m_unsetEmergeFlags is read by OnyxStart, which calls EmergeLurkState.SetIsActive for
            // this character.
            if (IsEmerging)
            {
                m_unsetEmergeFlags = true;
            }
        }
        #endregion

        /// <summary>
        /// Binds both stacks to this GameObject and fills DecisionTrees: component references
        /// first, then the character stats trees. It appends without clearing, and null or empty
        /// references are skipped.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            BehaviorStack.Owner = gameObject;
            ModalStack.Owner = gameObject;

            if (m_decisionTreeReferences.Length > 0)
            {
                for (int i = 0; i < m_decisionTreeReferences.Length; ++i)
                {
                    if (Onyx.DataReference.IsNullOrEmpty(m_decisionTreeReferences[i]) == false)
                    {
                        this.DecisionTrees.Add(m_decisionTreeReferences[i].Data);
                    }
                }
            }

            if (m_characterStats != null)
            {
                Game.GameData.AIDecisionTreeCollectionItem[] characterDecisionTrees = m_characterStats.GetDecisionTrees();

                // The loop condition also guards against a null array from GetDecisionTrees.
                for (int i = 0; characterDecisionTrees != null && i < characterDecisionTrees.Length; ++i)
                {
                    if (Onyx.DataReference.IsNullOrEmpty(characterDecisionTrees[i].AIDecisionTree) == false)
                    {
                        this.DecisionTrees.Add(characterDecisionTrees[i].AIDecisionTree.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Binds the schedule to this controller and registers it with AIScheduleManager when one
        /// exists.
        /// </summary>
        protected override void Preactivate()
        {
            base.Preactivate();

            m_aiSchedule.SetAIController(this);
            if (AIScheduleManager.Instance)
            {
                AIScheduleManager.Instance.AddSchedule(this, m_aiSchedule);
            }
        }

        #region Component Methods
        /// <summary>
        /// Drops handlers from the components cached before, fetches all sibling components again
        /// and subscribes to health, status-effect and faction events. Calling it more than once
        /// therefore does not leave duplicate handlers.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();
            UnsubscribeComponentEvents();

            // Cache events first because we want to make sure that when we getcomponent then we do not recache and duplicate our events.
            m_characterStats = GetComponent<CharacterStats>();
            m_health = GetComponent<Health>();
            m_animController = GetComponent<AnimationController>();
            m_scriptEvent = GetComponent<ScriptEvent>();
            m_mover = GetComponent<Mover>();
            m_equipment = GetComponent<Equipment>();
            m_faction = GetComponent<Faction>();
            m_townie = GetComponent<Townie>();
            m_shipController = GetComponent<WorldMapAIController>();

            m_aiTownieSchedule = GetComponent<AITownieSchedule>();



            m_partyMember = GetComponent<PartyMember>();
            // SummonedCharacter is a public property with a private setter, refreshed here with
            // the other components.
            this.SummonedCharacter = GetComponent<SummonedCharacter>();

            // Revival, death and unconsciousness each push a behavior through the handlers further
            // down.
            if (m_health)
            {
                m_health.OnRevived += OnHealthRevived;
                m_health.OnDeath += OnHealthDeath;
                m_health.OnUnconscious += OnHealthUnconscious;
            }

            if (m_characterStats)
            {
                // Status effects reach OnAddStatusEffect, which turns stuns, knockdowns and
                // similar effects into behaviors.
                m_characterStats.StatusEffectManager.OnAddStatusEffect += OnAddStatusEffect;
            }

            if (m_faction)
            {
                // Faction changes invalidate pending attack and cast actions in OnFactionChanged.
                m_faction.OnFactionChanged.Subscribe(this.OnFactionChanged);
            }
        }

        /// <summary>
        /// Removes the handlers from whichever components are cached at the moment. CacheComponents
        /// calls it before fetching again, and OnyxDestroy calls it during teardown.
        /// </summary>
        public void UnsubscribeComponentEvents()
        {
            if (m_health)
            {
                m_health.OnRevived -= OnHealthRevived;
                m_health.OnDeath -= OnHealthDeath;
                m_health.OnUnconscious -= OnHealthUnconscious;
            }

            if (m_characterStats)
            {
                m_characterStats.StatusEffectManager.OnAddStatusEffect -= OnAddStatusEffect;
            }

            if (m_faction)
            {
                m_faction.OnFactionChanged.Unsubscribe(this.OnFactionChanged);
            }
        }
        #endregion

        /// <summary>
        /// Order: move the legacy guard flag over, build cooldowns from DecisionTrees, start scan
        /// timing, check for perception scripts, register in the static list, then run Init once.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // A true legacy flag is copied into the persistent IsGuard, which also shows the guard
            // icon, and then cleared so it is carried over only once.
            if (m_isGuard)
            {
                IsGuard = m_isGuard;
                m_isGuard = false;
            }

            InitCooldowns();
            InitScanning();
            CheckForPerceptionEvent();

            s_activeControllers.Add(this);

            if (!m_hasBeenInitialized)
            {
                Init();
            }
        }

        /// <summary>
        /// Runs the same guard-flag move as OnyxAwake, so the legacy value is also carried over on
        /// validation.
        /// </summary>
        protected override void OnyxValidate()
        {
            base.OnyxValidate();

            if (m_isGuard)
            {
                IsGuard = m_isGuard;
                m_isGuard = false;
            }
        }

        /// <summary>
        /// Reactivates the emerge lurk state when PostLoad found IsEmerging set, and shows the
        /// guard icon for guards.
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();

            if (m_unsetEmergeFlags)
            {
                EmergeLurkState.SetIsActive(gameObject, true);
            }

            if (IsGuard)
            {
                Game.UI.UIInvestigateManager.ShowIcon(this.gameObject, Game.UI.UIInvestigateIndicator.IconType.Guard, 1f);
            }
        }

        /// <summary>
        /// Forwards the time step to OnTimeElapsed listeners. Effect time also builds up the
        /// suspicion clock and ages kite-ignore entries, removing those that finish; game time only
        /// triggers the event.
        /// </summary>
        private void OnTimeElapsedMethod(Onyx.TimeType timeType, float deltaTime)
        {
            OnTimeElapsed.Trigger(timeType, deltaTime);

            if (timeType == Onyx.TimeType.EffectTime)
            {
                m_suspicionDeltaTime += deltaTime;
            }

            if (timeType == Onyx.TimeType.EffectTime && m_kiteTargets.Count > 0)
            {
                // Walks backwards so RemoveAt does not skip the entry that moves into the freed
                // slot.
                for (int i = m_kiteTargets.Count - 1; i >= 0; --i)
                {
                    m_kiteTargets[i].Update(deltaTime);
                    if (m_kiteTargets[i].IsIgnoreTimeComplete)
                    {
                        m_kiteTargets.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Main per-frame step. It does nothing while loading; while paused it only runs the paused
        /// behavior update and the UI. Otherwise it handles tactical combat, time, stance,
        /// scanning, engagement and both stacks, then runs the timed bookkeeping.
        /// </summary>
        protected override void OnyxUpdate()
        {
            if (GameState.IsLoading)
            {
                return;
            }

            if (GameState.Paused)
            {
                BehaviorStack.UpdateWhenPaused();

                UpdateUI();
                return;
            }
            else
            {
                bool isInCombat;

                // Party members follow the global tactical-combat flag. Other characters also need
                // a PreparingToAct behavior on the stack and must not be lurking, so idle or
                // hidden NPCs stay out of turn-based combat.
                if (m_partyMember != null)
                {
                    isInCombat = GameState.ShouldBeInTacticalCombat;
                }
                else
                {
                    isInCombat = GameState.ShouldBeInTacticalCombat && GetBehavior(GameData.AIBehaviorType.PreparingToAct) != null && IsLurking == false;
                }

                // Outside tactical combat, effect time moves with frame time here; inside it, only
                // BeginTurn advances it, by one round's worth.
                if (TacticalModeManager.IsInTacticalCombat(this) == false)
                {
                    if (isInCombat)
                    {
                        TacticalModeManager.Instance.EnterCombat(this);
                    }

                    OnTimeElapsedMethod(Onyx.TimeType.EffectTime, Time.deltaTime);
                }
                else if (isInCombat == false)
                {
                    TacticalModeManager.Instance.ExitCombat(this);
                }

                // Game time advances every unpaused frame, in or out of tactical combat.
                OnTimeElapsedMethod(Onyx.TimeType.GameTime, Time.deltaTime);

                UpdateCombatStance();

                UpdateScanning();

                // The primary attack decides whether melee engagement applies; UpdateEngagement
                // does nothing more for attacks that are not melee.
                UpdateEngagement(GetPrimaryAttack());

                // The modal stack is updated before the behavior stack.
                ModalStack.Update();
                BehaviorStack.Update();

                // Throttled to once every 0.1 seconds. The event fires only when the same-target
                // state changes from what was last reported.
                m_sameTargetCheckTimer -= Time.deltaTime;
                if (m_sameTargetCheckTimer <= 0f)
                {
                    bool isAttackingSameTargetAsAlly = this.IsAttackingSameTargetAsAlly;
                    if (isAttackingSameTargetAsAlly == false && m_hasNotifiedAttackingSameTargetAsAlly)
                    {
                        m_hasNotifiedAttackingSameTargetAsAlly = false;

                        if (OnAttackingSameTargetAsAllyStateChange != null)
                        {
                            OnAttackingSameTargetAsAllyStateChange(this.gameObject, false);
                        }
                    }
                    else if (isAttackingSameTargetAsAlly && m_hasNotifiedAttackingSameTargetAsAlly == false)
                    {
                        m_hasNotifiedAttackingSameTargetAsAlly = true;

                        if (OnAttackingSameTargetAsAllyStateChange != null)
                        {
                            OnAttackingSameTargetAsAllyStateChange(this.gameObject, true);
                        }
                    }

                    m_sameTargetCheckTimer = 0.1f;
                }

                m_primaryAttackReevaluationTimer -= Time.deltaTime;

                if (m_holdTimer > 0f)
                {
                    m_holdTimer -= Time.deltaTime;
                }

                // Runs after the stack updates, so lists cleaned of destroyed or untargetable
                // characters are ready for the next frame.
                CheckForInvalidEngagements();
                // Cleared every frame, so a character can answer or raise a new shout on later
                // frames.
                m_hasShoutedForHelp = false;

                // Tick all of the tracked AIController lifetimes
                for (int i = m_trackedObjectList.Count - 1; i >= 0; --i)
                {
                    if (m_trackedObjectList[i].Obj == null)
                    {
                        m_trackedObjectList.RemoveAt(i);
                    }
                    else
                    {
                        m_trackedObjectList[i].Update();

                        if (m_trackedObjectList[i].Expired)
                        {
                            m_trackedObjectList.RemoveAt(i);
                        }
                    }
                }

                // Uses Time.deltaTime, so the weather delay only advances on unpaused frames.
                UpdateWeatherReaction();

                UpdateUI();
            }

            // debug mode
            if (m_debugShoutTimer > 0f)
            {
                m_debugShoutTimer -= Time.deltaTime;
            }

            // Runs only on unpaused frames that are not loading, because both earlier branches
            // return first.
            base.OnyxUpdate();
        }

        /// <summary>
        /// Offscreen hiding snaps the Misc alpha layer instantly, with a duration of zero, rather
        /// than fading.
        /// </summary>
        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();

            if (HideOffscreenMeshes && m_mover && m_alphaControl)
            {
                if (m_mover.IsOnScreen(true) || GameState.IsCutsceneOrConversationRunning())
                {
                    m_alphaControl.FadeTo(1.0f, 0.0f, AlphaControl.FadeType.Misc);
                }
                else
                {
                    m_alphaControl.FadeTo(0.0f, 0.0f, AlphaControl.FadeType.Misc);
                }
            }
        }

        /// <summary>
        /// A fresh game (not a loaded one) places the character on its schedule path. The default
        /// behavior is rebuilt on every enable, and the event subscriptions here match the removals
        /// in OnyxDisable.
        /// </summary>
        protected override void OnyxEnable()
        {
            if (GameState.LoadedGame == false)
            {
                m_aiSchedule.PlaceAIOnSchedulePath();
            }

            InitDefaultBehavior();

            GameState.OnLevelLoaded += GameState_OnLevelLoaded;
            GameState.OnCombatStart.Subscribe(HandleCombatStart);
            GameState.OnCombatEnd.Subscribe(HandleCombatEnd);

            // Forces fog alpha to match the current visibility at once, so a re-enabled character
            // does not fade in from a stale value.
            CacheAlphaControl(true);

            base.OnyxEnable();
        }

        /// <summary>
        /// Restores full alpha, drops the event subscriptions and clears every behavior. It also
        /// leaves tactical combat when the manager exists.
        /// </summary>
        protected override void OnyxDisable()
        {
            if (m_alphaControl != null)
            {
                m_alphaControl.Alpha = 1.0f;
            }

            GameState.OnLevelLoaded -= GameState_OnLevelLoaded;
            Onyx.OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatStart, HandleCombatStart);
            Onyx.OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatEnd, HandleCombatEnd);

            // Summons are killed unless this character is an active party member. When no
            // PartyManager exists, they are always killed.
            if (Onyx.SingletonBehavior<PartyManager>.Instance == null || Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(this.gameObject) == false)
            {
                KillSummonedCreatures(true);
            }

            BehaviorStack.ClearAllBehaviorsIncludingDefaultBehavior();

            if (Onyx.SingletonBehavior<TacticalModeManager>.Instance != null)
            {
                Onyx.SingletonBehavior<TacticalModeManager>.Instance.ExitCombat(this);
            }

            base.OnyxDisable();
        }

        /// <summary>
        /// Unregisters the schedule, kills every summon, including animal companions, clears the
        /// stacks, leaves the static registry and drops component events.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (AIScheduleManager.Instance)
            {
                AIScheduleManager.Instance.RemoveSchedule(this, m_aiSchedule);
            }

            KillSummonedCreatures(true);
            BehaviorStack.ClearAllBehaviorsIncludingDefaultBehavior();

            s_activeControllers.Remove(this);
            UnsubscribeComponentEvents();

            base.OnyxDestroy();
        }

        /// <summary>
        /// One-time setup: clears the engagement lists, sizes the box collider to the mover, fixes
        /// the layer for paperdolls, records the start position as the retreat point and moves
        /// party members onto the player team.
        /// </summary>
        protected void Init()
        {
            m_engagedBy.Clear();
            m_engagedEnemies.Clear();

            // Dynamic set characterController size & attributes based on the ability radius set by game designers
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            if (boxCollider != null && Mover != null)
            {
                // The collider is 1.8 tall and as wide as the mover's diameter, then divided by
                // local scale so its size in the world is right. For example, radius 0.5 at scale
                // 2 gives a local size of (0.5, 0.9, 0.5), which is (1, 1.8, 1) in the world.
                var newSize = new Vector3(Mover.Radius * 2.0f, 1.8f, Mover.Radius * 2.0f);
                newSize.x = newSize.x / this.transform.localScale.x;
                newSize.y = newSize.y / this.transform.localScale.y;
                newSize.z = newSize.z / this.transform.localScale.z;
                boxCollider.size = newSize;
                // The center is raised by half the height, so the box sits on the ground instead
                // of being centered on the pivot.
                boxCollider.center = new Vector3(boxCollider.center.x, newSize.y / 2f, boxCollider.center.z);
            }

            // Check if we have a paperdoll layer.
            if (Paperdoll.IsObjectPaperdoll(gameObject))
            {
                gameObject.layer = UnityEngine.LayerMask.NameToLayer("Character");
            }

            // Record start position
            RecordRetreatPosition(this.transform.position);

            // Party member fixup
            if (m_faction != null && m_partyMember != null)
            {
                m_faction.SetToPlayerTeam();
            }

            m_hasBeenInitialized = true;
        }

        /// <summary>
        /// On a fresh level load, but not when loading a save, summons are gathered to this
        /// character's position.
        /// </summary>
        private void GameState_OnLevelLoaded(string sceneName)
        {
            if (GameState.LoadedGame == false)
            {
                TeleportSummonedCreatures(transform.position);
            }
        }

        /// <summary>
        /// Moves each live summon near a position, clears its stack and makes the new spot its
        /// retreat point. Null entries in the list are skipped.
        /// </summary>
        public void TeleportSummonedCreatures(Vector3 position)
        {
            for (int index = 0; index < m_summonedCreatures.Count; ++index)
            {
                GameObject creature = m_summonedCreatures[index];
                if (creature != null)
                {
                    Mover creatureMover = creature.GetComponent<Mover>();
                    AIController creatureAI = creature.GetComponent<AIController>();
                    // Searches up to 10 units for a free spot that fits the summon's mover.
                    Vector3 location = NavMeshUtility.NearestUnoccupiedLocation(position, 10f, creatureMover);

                    float closeEnoughDist = 2.5f;

                    float spawnDist = Onyx.Math.Distance2DSquared(location, position);

                    // If the free spot is more than 2.5 units away in 2D (6.25 squared), the
                    // summon is placed at the target position nudged by 0.1 on x and z instead,
                    // which keeps it close.
                    if (spawnDist > closeEnoughDist * closeEnoughDist)
                    {
                        location = position;
                        location.x += 0.1f;
                        location.z += 0.1f;
                    }

                    creature.transform.position = location;
                    if (creatureAI != null)
                    {
                        // We've teleported so clear the behavior stack and make
                        // the new location their retreat position.
                        creatureAI.BehaviorStack.PopAllBehaviors();
                        creatureAI.RecordRetreatPosition(creature.transform.position);
                    }
                    if (creatureMover != null)
                    {
                        // Tells listeners that the mover's position changed after the direct
                        // transform write.
                        creatureMover.BroadcastUpdateEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the default behavior only if the stack already holds something, so a controller
        /// that has not been set up yet is left alone.
        /// </summary>
        public void ReInitializeDefaultBehavior()
        {
            // Behavior stack will only ever have the default behavior on it. Need to reinit the default behavior when the chosen library changes.
            if (BehaviorStack != null && BehaviorStack.BehaviorCount > 0)
            {
                InitDefaultBehavior();
            }
        }

        /// <summary>
        /// Clears the stack, decides the default behavior type and installs it, then reapplies any
        /// scripted behavior. Precedence: party member gives Idle, pet gives Pet, animal companion
        /// gives Follow, schedule townie gives TownieSchedule, ship controller gives Idle, and
        /// anything else keeps the configured AIBehavior.
        /// </summary>
        private void InitDefaultBehavior()
        {
            BehaviorStack.ClearAllBehaviorsIncludingDefaultBehavior();

            Onyx.AIBehavior defaultBehavior = null;

            if (m_partyMember != null)
            {
                this.AIBehavior = AIBehaviorManager.DefaultAIBehaviorType.Idle;
            }
            else if (IsPet && OverrideSummonBehvaior == false)
            {
                this.AIBehavior = AIBehaviorManager.DefaultAIBehaviorType.Pet;
            }
            else if (Game.SummonedCharacter.IsSummonOfType(gameObject, Game.GameData.AISummonType.AnimalCompanion) && OverrideSummonBehvaior == false)
            {
                this.AIBehavior = AIBehaviorManager.DefaultAIBehaviorType.Follow;
            }
            else if (m_aiTownieSchedule != null)
            {
                this.AIBehavior = AIBehaviorManager.DefaultAIBehaviorType.TownieSchedule;
            }
            else if (m_shipController != null)
            {
                this.AIBehavior = AIBehaviorManager.DefaultAIBehaviorType.Idle;
            }

            // The behavior is allocated from the final AIBehavior value, so the overrides above
            // also change the public field.
            defaultBehavior = AIBehaviorManager.AllocateAIBehavior(AIBehavior);

            BehaviorStack.SetDefaultBehavior(defaultBehavior);

            // A scripted behavior set in data or restored by PostLoad is pushed on top of the new
            // default.
            if (ScriptedBehavior != GameData.ScriptedBehaviorType.None)
            {
                SetScriptedBehavior(ScriptedBehavior);
            }
        }

        #region Decision Tree Setup
        /// <summary>
        /// Characters on the townie team get a Townie component if they lack one, and the first
        /// scan is delayed by a random part of ScanInterval, from 0 up to 1 second.
        /// </summary>
        private void InitScanning()
        {
            if (m_faction != null && m_faction.CurrentTeam.TeamType == GameData.TeamType.Townie)
            {
                if (m_townie == null)
                {
                    m_townie = ResourceManager.AddComponent<Townie>(gameObject);
                }
            }

            m_scanWaitDuration = UnityEngine.Random.Range(0f, ScanInterval);
        }

        /// <summary>
        /// Turns on forced perception checks when any attached script listens for one of the four
        /// perception events. The first match ends the search.
        /// </summary>
        private void CheckForPerceptionEvent()
        {
            if (m_scriptEvent)
            {
                for (int i = 0; i < m_scriptEvent.Scripts.Count; ++i)
                {
                    var eventType = m_scriptEvent.Scripts[i].eventType;
                    if (eventType == ScriptEvent.ScriptEvents.OnPerception || eventType == ScriptEvent.ScriptEvents.OnPerceptionPerLoad || eventType == ScriptEvent.ScriptEvents.OnPerceptionOfStealthed || eventType == ScriptEvent.ScriptEvents.OnPerceptionOfNonStealthed)
                    {
                        m_forcePerceptionChecks = true;
                        return;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Asks the engagement HUD to confirm each engagement in both directions, this character to
        /// its enemies and its engagers to this character, and then updates fading.
        /// </summary>
        protected virtual void UpdateUI()
        {
            Game.UI.HudEngagementManager hudManager = Game.UI.HudEngagementManager.Instance;
            if (hudManager != null)
            {
                for (int i = 0; i < EngagedEnemies.Count; ++i)
                {
                    hudManager.Verify(this.gameObject, EngagedEnemies[i].gameObject);
                }

                for (int i = 0; i < EngagedBy.Count; ++i)
                {
                    hudManager.Verify(EngagedBy[i].gameObject, this.gameObject);
                }
            }

            UpdateFading();
        }

        /// <summary>
        /// Pushes combat state into the animation controller: the in-combat pose (not changed
        /// during a Standup), whether an action is queued, and the 2D distance to the current
        /// target (0 when there is none).
        /// </summary>
        private void UpdateCombatStance()
        {
            if (m_animController != null)
            {
                // If we're playing the audience interaction, don't immediately bail combat because
                // that might stop the animation that was played along with the script.
                if (GetCurrentBehaviorType() != GameData.AIBehaviorType.Standup)
                {
                    m_animController.InCombat = IsInCombat;
                }

                if (m_partyMember != null)
                {
                    // For party members, an action counts as queued when they are away from combat
                    // or are already fighting, or when they are in tactical combat. NPCs always
                    // report one as queued.
                    m_animController.IsActionQueued = !m_partyMember.IsNearCombatAndNotFighting || TacticalModeManager.IsInTacticalCombat(this);
                }
                else
                {
                    m_animController.IsActionQueued = true;
                }
                GameObject currentTargetTemp = CurrentTarget;
                if (currentTargetTemp != null)
                {
                    m_animController.TargetDistance = Onyx.Math.Distance2D(this.transform.position, currentTargetTemp.transform.position);
                }
                else
                {
                    m_animController.TargetDistance = 0.0f;
                }
            }
        }

        /// <summary>
        /// Party members use their own near-combat test, and other characters count as near combat
        /// when they are fighting the party.
        /// </summary>
        private bool IsNearCombat()
        {
            if (m_partyMember != null)
            {
                return m_partyMember.IsNearCombat;
            }
            else
            {
                return IsInCombatAgainstParty();
            }
        }

        // Do not want to include IsFighting, because then this would be true "IsFighting and Preparing to act"
        //  This would cause some pet behaviors to wait when they shouldn't have to.
        //  Changing some behaviors to listen for IsInCombatAndWaiting instead, and keep the rest the same
        public bool IsInCombatAndWaiting()
        {
            if (IsFighting)
            {
                // See if we're currently waiting
                if (GetCurrentBehaviorType() == GameData.AIBehaviorType.PreparingToAct)
                {
                    // The cast assumes that a PreparingToAct behavior always carries
                    // PreparingToActParams.
                    PreparingToActParams prepParams = BehaviorStack.CurrentBehavior.AIParams as Game.AI.PreparingToActParams;
                    if (prepParams.WaitingToSelectAnAction == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the tree list with the given array and rebuilds cooldowns. Passing null leaves
        /// no trees.
        /// </summary>
        public void SetDecisionTrees(AIDecisionTreeData[] decisionTrees)
        {
            this.DecisionTrees.Clear();

            if (decisionTrees != null)
            {
                this.DecisionTrees.AddRange(decisionTrees);
            }

            InitCooldowns();
        }

        /// <summary>
        /// Rebuilds the tree list from the default tree of each class the character has levels in,
        /// then rebuilds cooldowns. It needs m_characterStats to be set.
        /// </summary>
        public void SetClassDecisionTrees()
        {
            this.DecisionTrees.Clear();

            foreach (var classLevelPair in m_characterStats.GetAllClassLevelData())
            {
                var classData = classLevelPair.Key;
                if (Onyx.DataObject.IsNullOrEmpty(classData) == false && classLevelPair.Value.HasClass())
                {
                    this.DecisionTrees.Add(classData.DefaultDecisionTree.Data);
                }
            }

            InitCooldowns();
        }

        /// <summary>
        /// Resets the character to a plain idle default and moves it onto the player team. It does
        /// not go through InitDefaultBehavior, so no scripted behavior is reapplied.
        /// </summary>
        public void AssignPartyMemberBehavior()
        {
            BehaviorStack.ClearAllBehaviorsIncludingDefaultBehavior();

            BehaviorStack.SetDefaultBehavior(AIBehaviorManager.AllocateIdleBehavior());

            if (m_faction != null)
            {
                m_faction.SetToPlayerTeam();
            }
        }

        /// <summary>
        /// Party members use their own auto-attack settings; every other character shares the NPC
        /// settings.
        /// </summary>
        public AutoAttackSettings GetAutoAttackSettings()
        {
            if (m_partyMember != null)
            {
                return m_partyMember.AutoAttackSettings;
            }

            return AutoAttackSettings.NPCSettings;
        }

        /// <summary>
        /// Stores the new value, pops all behaviors and pushes the matching one. None pushes
        /// nothing, so the character falls back to the remaining stack.
        /// </summary>
        public void SetScriptedBehavior(GameData.ScriptedBehaviorType scriptedBehavior)
        {
            ScriptedBehavior = scriptedBehavior;

            BehaviorStack.PopAllBehaviors();

            switch (scriptedBehavior)
            {
                case GameData.ScriptedBehaviorType.None:
                    // Pushing none doesn't do anything.
                    break;

                case GameData.ScriptedBehaviorType.Idle:
                    AIBehavior idle = AIBehaviorManager.AllocateIdleBehavior();
                    BehaviorStack.PushBehavior(idle, true);
                    break;

                case GameData.ScriptedBehaviorType.UseScriptedObject:
                    PushUseScriptedObjectBehavior();
                    break;
            }
        }

        /// <summary>
        /// Stores the object and, if the character is currently set to use a scripted object,
        /// restarts that behavior so it heads for the new one.
        /// </summary>
        public void SetScriptedUseObject(GameObject useObject)
        {
            ScriptedUseObject = useObject;

            // In case we're using a scripted use object, behavior, set it to idle and queue them up to use our new object.
            if (ScriptedBehavior == GameData.ScriptedBehaviorType.UseScriptedObject)
            {
                BehaviorStack.PopAllBehaviors();

                PushUseScriptedObjectBehavior();
            }
        }

        /// <summary>
        /// Picks what to push for UseScriptedObject, in this order: no object gives Idle, a
        /// Waypoint gives a patrol, a Usable gives a use behavior, and anything else gives Idle.
        /// </summary>
        private void PushUseScriptedObjectBehavior()
        {
            if (ScriptedUseObject == null)
            {
                AIBehavior idle = AIBehaviorManager.AllocateIdleBehavior();
                BehaviorStack.PushBehavior(idle, true);
                return;
            }

            Waypoint waypoint = ScriptedUseObject.GetComponent<Waypoint>();
            if (waypoint != null)
            {
                AIBehavior patrol = AIBehaviorManager.AllocatePatrolBehavior(waypoint, false);
                BehaviorStack.PushBehavior(patrol, true);
                return;
            }

            // This could just be an object to interact with.
            Usable useObject = ScriptedUseObject.GetComponent<Usable>();
            if (useObject != null)
            {
                AIBehavior use = AIBehaviorManager.AllocateUseObjectBehavior(useObject);
                BehaviorStack.PushBehavior(use, true);
                return;
            }

            AIBehavior defaultBehavior = AIBehaviorManager.AllocateIdleBehavior();
            BehaviorStack.PushBehavior(defaultBehavior, true);
        }

        #region Alpha/Fading Methods
        /// <summary>
        /// Fetches or adds the AlphaControl once. On that first fetch, or when forced, it snaps the
        /// fog alpha layer straight to 1 or 0 to match current visibility, with no fade.
        /// </summary>
        public void CacheAlphaControl(bool forceUpdate)
        {
            // Alpha Control
            bool hasCachedAlphaControl = m_alphaControl != null;
            if (!hasCachedAlphaControl)
            {
                m_alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>(this.gameObject);
            }

            if (!hasCachedAlphaControl || forceUpdate)
            {
                m_isFogVisible = FogOfWar.IsFullyVisible(this.transform.position);
                if (m_isFogVisible)
                {
                    m_alphaControl.FadeTo(1f, 0f, AlphaControl.FadeType.FogOfWar);
                }
                else
                {
                    m_alphaControl.FadeTo(0f, 0f, AlphaControl.FadeType.FogOfWar);
                }
            }
        }

        /// <summary>
        /// Sets two alpha layers. The fog layer fades over 0.5 seconds whenever fog visibility
        /// changes. The AI layer fades over 0.5 seconds to the alpha the current AI state asks for,
        /// which defaults to 1 when there is no state.
        /// </summary>
        protected void UpdateFading()
        {
            // Determine desired alpha
            Onyx.AIBehavior behavior = BehaviorStack.CurrentBehavior;
            float desiredAlpha = 1f;

            // If they are a summoned creature and their summoner is fading, make sure to fade the summoned creature.
            if (this.SummonedCharacter != null)
            {
                AIController summoner = ComponentUtils.GetComponent<AIController>((GameObject)this.SummonedCharacter.Summoner);
                if ( summoner != null )
                {
                    behavior = summoner.BehaviorStack.CurrentBehavior;
                }
            }

            Onyx.AIState aiState = null;
            if (behavior != null)
            {
                aiState = behavior.CurrentState;
                if (aiState != null)
                {
                    desiredAlpha = aiState.GetDesiredAlpha();
                }
            }

            // FogOfWar
            bool isFogVisible = FogOfWar.IsFullyVisible(transform.position);

            CacheAlphaControl(false);

            if (isFogVisible != m_isFogVisible)
            {
                m_isFogVisible = isFogVisible;
                if (isFogVisible)
                {
                    m_alphaControl.FadeIn(0.5f, AlphaControl.FadeType.FogOfWar);
                }
                else
                {
                    m_alphaControl.FadeOut(0.5f, AlphaControl.FadeType.FogOfWar);
                }
            }

            // Lerp toward alpha
            if (m_desiredAlpha != desiredAlpha)
            {
                m_desiredAlpha = desiredAlpha;

                if (aiState != null)
                {
                    Waypoint currentWayPoint = aiState.GetCurrentWaypoint();
                    // When the state's waypoint is a fade-out waypoint, its callback is handed to
                    // AlphaControl before the fade starts.
                    if (currentWayPoint != null && currentWayPoint.InteractionType == Waypoint.WaypointInteractionType.FadeOut)
                    {
                        m_alphaControl.OnFadeOut = currentWayPoint.OnFadeOut;
                    }
                }

                m_alphaControl.FadeTo(m_desiredAlpha, 0.5f, AlphaControl.FadeType.AI);
            }
        }

        /// <summary>
        /// False when no AlphaControl has been cached yet.
        /// </summary>
        public bool IsFaded
        {
            get { return m_alphaControl != null ? m_alphaControl.IsFaded : false; }
        }
        #endregion

        #region Movement Methods
        /// <summary>
        /// Turns the character toward a direction using the mover's steering. Paused games use
        /// unscaled time so facing still turns; a zero time step outside pause returns without
        /// turning.
        /// </summary>
        public void FaceDirection(Vector3 newFacing)
        {
            float deltaTime = Time.deltaTime;
            if (GameState.Paused)
            {
                deltaTime = Time.unscaledDeltaTime;
            }
            else if (deltaTime < float.Epsilon)
            {
                return;
            }

            Vector2 desiredHeading = Onyx.Math.ToVector2(newFacing);
            desiredHeading.Normalize();
            Vector2 steering = m_mover.SteerTowardsHeading(desiredHeading, true, deltaTime);
            // Tiny steering results are ignored, because LookRotation of a near-zero vector has no
            // defined direction.
            if(steering.sqrMagnitude > float.Epsilon)
            {
                this.transform.rotation = Quaternion.LookRotation(Onyx.Math.ToVector3(steering));
            }
        }

        /// <summary>
        /// Ignores a null target, and otherwise faces the vector from this character to the target.
        /// </summary>
        public void FaceTarget(GameObject target)
        {
            if (target != null)
            {
                Vector3 newFacing = target.transform.position - transform.position;
                FaceDirection(newFacing);
            }
        }

        public void FaceTarget(Vector3 targetPosition)
        {
            Vector3 newFacing = targetPosition - transform.position;
            FaceDirection(newFacing);
        }

        /// <summary>
        /// Faces the current target during an attack. It returns early for attacks that do not face
        /// the target, for a target that is this character itself, and while paralyzed. With no
        /// target, only a Cast behavior faces its stored position.
        /// </summary>
        public void FaceTarget(AttackBase attack)
        {
            if (attack != null && attack.AttackData.FaceTarget == false)
            {
                return;
            }

            GameObject target = CurrentTarget;

            // Should never be targeting self
            if (target == this.gameObject)
            {
                return;
            }

            if (m_characterStats != null)
            {
                if (m_characterStats.StatusEffectManager.HasStatusEffectByType(GameData.StatusEffectType.Paralyzed) == true)
                {
                    return;
                }
            }

            Vector3 targetPosition = Vector3.zero;
            if (target == null)
            {
                GameData.AIBehaviorType aiBehavior = GetCurrentBehaviorType();
                if (aiBehavior == GameData.AIBehaviorType.Cast)
                {
                    targetPosition = BehaviorStack.CurrentBehavior.AIParams.GetPosition();
                }
                else
                {
                    return;
                }
            }
            else
            {
                targetPosition = target.transform.position;
            }

            Vector3 newFacing = targetPosition - this.transform.position;
            newFacing.Normalize();

            FaceDirection(newFacing);
        }

        /// <summary>
        /// The vector to the target is flattened to the ground plane. A target at the character's
        /// own position uses the current forward vector, so the result is true.
        /// </summary>
        public bool IsFacingTarget(Vector3 targetPosition)
        {
            Vector3 newFacing = targetPosition - transform.position;
            newFacing.y = 0;
            if (newFacing.sqrMagnitude < float.Epsilon)
                newFacing = this.transform.forward;
            newFacing.Normalize();

            // 0.9659 is the cosine of 15 degrees, so the test passes when the heading is within
            // about 15 degrees of the target.
            float dot = Vector3.Dot(this.transform.forward, newFacing);

            // I want them to be 15 degrees away
            return dot > 0.9659f;
        }
        #endregion

        #region Summoning Methods
        /// <summary>
        /// Lazily built read-only view of the live summon list.
        /// </summary>
        public ReadOnlyCollection<GameObject> SummonedCreatureList
        {
            get
            {
                if (m_summonedCreaturesReadOnly == null)
                {
                    m_summonedCreaturesReadOnly = new ReadOnlyCollection<GameObject>(m_summonedCreatures);
                }

                return m_summonedCreaturesReadOnly;
            }
        }

        /// <summary>
        /// Adds a summon only once, and raises OnSummonsChanged only when the list actually grew.
        /// </summary>
        public void AddChildSummon(GameObject summon)
        {
            if (m_summonedCreatures.Contains(summon) == false)
            {
                m_summonedCreatures.Add(summon);

                if (this.OnSummonsChanged != null)
                {
                    this.OnSummonsChanged(this.gameObject, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raises OnSummonsChanged only when something was removed, and returns whether it was.
        /// </summary>
        public bool RemoveChildSummon(GameObject summon)
        {
            bool isRemoved = m_summonedCreatures.Remove(summon);
            if (isRemoved)
            {
                if (this.OnSummonsChanged != null)
                {
                    this.OnSummonsChanged(this.gameObject, System.EventArgs.Empty);
                }
            }
            return isRemoved;
        }

        /// <summary>
        /// Empties the list without killing anything and always raises the event, even when the
        /// list was already empty.
        /// </summary>
        public void ClearChildSummons()
        {
            m_summonedCreatures.Clear();

            if (this.OnSummonsChanged != null)
            {
                this.OnSummonsChanged(this.gameObject, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes summons from the world, walking backwards so RemoveAt is safe. Summoned-type
        /// creatures are always removed. Animal companions are removed only if they have a lifetime
        /// left or removeAll is true, through AnimalCompanionManager when there is one. Removed
        /// creatures are killed, unsummoned or destroyed.
        /// </summary>
        public void KillSummonedCreatures(bool removeAll = false)
        {
            // Reverse traversal to account for objects being removed until no-creatures bool is set
            for (int i = m_summonedCreatures.Count - 1; i >= 0; --i)
            {
                GameObject summon = m_summonedCreatures[i];
                if (summon != null)
                {
                    var health = summon.GetComponent<Health>();
                    bool removeContinue = false;

                    // AnimalCompanions are not always summoned. Any call to this function that removes all summons
                    // should not remove animal companions, unless removeAll is set to true. Otherwise remove animal companions
                    // the same way you would a summoned character.
                    if (Game.SummonedCharacter.IsSummonOfType(summon, GameData.AISummonType.AnimalCompanion))
                    {
                        if ((health && health.Lifetime > 0f) || removeAll == true)
                        {
                            var manager = GetComponent<AnimalCompanionManager>();
                            if (manager)
                            {
                                manager.RemoveAnimalCompanion(summon);
                            }
                            else
                            {
                                m_summonedCreatures.RemoveAt(i);
                            }

                            removeContinue = true;
                        }
                    }

                    if (removeContinue == false && Game.SummonedCharacter.IsSummonOfType(summon, GameData.AISummonType.Summoned))
                    {
                        m_summonedCreatures.RemoveAt(i);
                        removeContinue = true;
                    }

                    if (removeContinue)
                    {
                        if (health != null)
                        {
                            // A companion whose lifetime is exactly zero is killed outright when
                            // this character's Health is set to gib. Every other removed summon
                            // with Health is unsummoned.
                            if (m_health.WillGib && Game.SummonedCharacter.IsSummonOfType(summon, GameData.AISummonType.AnimalCompanion) && health.Lifetime == 0f)
                            {
                                health.Kill(null, null, false);
                            }
                            else
                            {
                                health.Unsummon();
                            }
                        }
                        else
                        {
                            // Summons without Health are destroyed through CharacterObjectManager
                            // with no delay.
                            Onyx.SingletonBehavior<CharacterObjectManager>.Instance.DestroyCharacter(summon, 0f);
                        }
                    }
                }
            }            

            // Raised even when nothing was removed.
            if (this.OnSummonsChanged != null)
            {
                this.OnSummonsChanged(this.gameObject, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Destroys every summon whose controller reports IsPet, walking the list backwards, then
        /// raises OnSummonsChanged.
        /// </summary>
        public void RemovePet()
        {
            // Reverse traversal to account for objects being removed until no-creatures bool is set
            for (int i = m_summonedCreatures.Count - 1; i >= 0; --i)
            {
                GameObject charKIA = m_summonedCreatures[i];
                AIController deadCharAI = ComponentUtils.GetComponent<AIController>(charKIA);

                if (deadCharAI != null
                    && deadCharAI.IsPet)
                {
                    ResourceManager.DestroyGameObject(charKIA);
                }
            }

            if (this.OnSummonsChanged != null)
            {
                this.OnSummonsChanged(this.gameObject, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// A summoner, when there is one, takes priority over the FollowObject field.
        /// </summary>
        public GameObject GetFollowObject()
        {
            GameObject summoner = Game.SummonedCharacter.FindSummoner(this.gameObject);
            if (summoner == null)
            {
                summoner = FollowObject;
            }

            return summoner;
        }

        #endregion

        #region Pathing Methods
        /// <summary>
        /// Whether other movers should path around this character. It does not block when dead or
        /// unconscious, fully faded, ignored for cutscenes, a pet, or in a state that does not
        /// block pathing.
        /// </summary>
        public bool IsPathingObstacle()
        {
            // Dead/unconscious characters are not movement obstacles
            if (m_health != null && m_health.IsDeadOrUnconscious)
            {
                return false;
            }

            if (m_desiredAlpha < float.Epsilon)
            {
                return false;
            }

            if (IgnoreAsCutsceneObstacle)
            {
                return false;
            }

            if (IsPet)
            {
                return false;
            }

            // Don't block pathing of some behaviors
            Onyx.AIBehavior behavior = BehaviorStack.CurrentBehavior;
            if (behavior != null)
            {
                Onyx.AIState state = behavior.CurrentState;
                if (state != null && state.BlockPathing == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only when the current behavior's state reports IsMoving.
        /// </summary>
        public bool IsInMovingState()
        {
            Onyx.AIBehavior behavior = BehaviorStack.CurrentBehavior;
            return behavior != null && behavior.CurrentState != null && behavior.CurrentState.IsMoving == true;
        }

        /// <summary>
        /// Reads IsWaitingToMove from the current behavior's parameters.
        /// </summary>
        public bool IsWaitingToMove()
        {
            Onyx.AIBehavior behavior = BehaviorStack.CurrentBehavior;
            return behavior != null && behavior.AIParams.IsWaitingToMove == true;
        }

        /// <summary>
        /// True only while WaitForClearPath is the current behavior.
        /// </summary>
        public bool IsPathBlocked()
        {
            if (GetCurrentBehaviorType() == GameData.AIBehaviorType.WaitForClearPath)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the mover against the current wait's main blocker and its list of obstacles. It
        /// is false when the current behavior is not a wait-for-clear-path.
        /// </summary>
        public bool IsPathBlockedBy(Mover obstacle)
        {
            Onyx.AIBehavior behavior = BehaviorStack.CurrentBehavior;
            if (behavior != null)
            {
                Onyx.AIParams aiParams = behavior.AIParams;
                if (aiParams != null)
                {
                    Game.AI.WaitForClearPathParams waitParams = aiParams as Game.AI.WaitForClearPathParams;
                    if (waitParams != null)
                    {
                        return waitParams.Blocker == obstacle || (waitParams.Obstacles != null && waitParams.Obstacles.Contains(obstacle));
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when the current wait-for-clear-path behavior lists at least one obstacle.
        /// </summary>
        public bool IsPathBlockedByObstacles()
        {
            Onyx.AIBehavior behavior = BehaviorStack.CurrentBehavior;
            if (behavior != null)
            {
                Onyx.AIParams aiParams = behavior.AIParams;
                if (aiParams != null)
                {
                    Game.AI.WaitForClearPathParams waitParams = aiParams as Game.AI.WaitForClearPathParams;
                    if (waitParams != null)
                    {
                        return waitParams.Obstacles.Count > 0;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Perception
        /// <summary>
        /// Zero while inactive, dead or unconscious. Without CharacterStats it falls back to 5
        /// units.
        /// </summary>
        public virtual float StealthedCharacterHearingDistance
        {
            get
            {
                // Dead/unconscious characters can't hear
                if (gameObject.activeInHierarchy == false || (m_health != null && m_health.IsDeadOrUnconscious))
                {
                    return 0.0f;
                }

                if (m_characterStats == null)
                {
                    return 5.0f;
                }

                return m_characterStats.StealthedCharacerHearingDistance;
            }
        }

        /// <summary>
        /// Zero while inactive, dead or unconscious. Without CharacterStats it falls back to 10
        /// units.
        /// </summary>
        public virtual float StealthedCharacterVisionDistance
        {
            get
            {
                // Dead/unconscious characters can't see
                if (gameObject.activeInHierarchy == false || (m_health != null && m_health.IsDeadOrUnconscious))
                {
                    return 0.0f;
                }

                if (m_characterStats == null)
                {
                    return 10.0f;
                }

                return m_characterStats.StealthedCharacterVisionDistance;
            }
        }

        /// <summary>
        /// Full cone angle in degrees, which UpdateSuspicion halves. Without CharacterStats it
        /// falls back to 30.
        /// </summary>
        public virtual float StealthedCharacterVisionAngle
        {
            get
            {
                if (gameObject.activeInHierarchy == false || (m_health != null && m_health.IsDeadOrUnconscious))
                {
                    return 0.0f;
                }

                if (m_characterStats == null)
                {
                    return 30.0f;
                }

                return m_characterStats.StealthedCharacterVisionAngle;
            }
        }

        /// <summary>
        /// Zero while inactive, dead or unconscious, and 5 without CharacterStats. With stats it
        /// uses the global EnemySightRange rather than a value on the character.
        /// </summary>
        public virtual float PerceptionDistance
        {
            get
            {
                // Dead/unconscious characters can't perceive
                if (gameObject.activeInHierarchy == false || (m_health != null && m_health.IsDeadOrUnconscious))
                {
                    return 0.0f;
                }

                if (m_characterStats == null)
                {
                    return 5.0f;
                }

                return Game.GameData.GlobalGameSettingsGameData.Instance.EnemySightRange;
            }
        }

        /// <summary>
        /// Both the designer setting and the runtime flag must be true. Setting this property
        /// changes only the runtime flag.
        /// </summary>
        public bool DetectsStealthedCharacters
        {
            get
            {
                return m_detectsStealthedCharacters && m_detectsStealthedCharactersSetting;
            }
            set
            {
                m_detectsStealthedCharacters = value;
            }
        }
        #endregion

        #region Status Effect Methods
        /// <summary>
        /// Turns a newly added status effect into a behavior. If a behavior of that kind is already
        /// on the stack, the instance is added to it to restart its timer; otherwise conflicting
        /// behaviors are cancelled and a new one is pushed.
        /// </summary>
        private void OnAddStatusEffect(StatusEffectManager sender, StatusEffectInstance instance)
        {
            GameData.StatusEffectType type = instance.GameData.StatusEffectType;

            switch (type)
            {
                case GameData.StatusEffectType.Stunned:
                    {
                        // Add to the new Stunned behavior to reinit the timer.
                        AIBehavior stunning = GetBehavior(GameData.AIBehaviorType.Stunned);
                        if (stunning != null)
                        {
                            // The cast assumes the Stunned behavior carries
                            // StatusEffectInstanceParams, as the other status cases here do.
                            Game.AI.StatusEffectInstanceParams statusParams = stunning.AIParams as Game.AI.StatusEffectInstanceParams;
                            statusParams.AddStatusEffect(instance);
                        }
                        else
                        {
                            // If we're currently doing something in combat make the character cancel it because they had their brain shook
                            CancelAndLoseCurrentAction(false);

                            AIBehavior stunned = AIBehaviorManager.AllocateStunnedBehavior(instance);
                            BehaviorStack.PushBehavior(stunned);
                        }

                        break;
                    }

                case GameData.StatusEffectType.KnockedDown:
                    {
                        // Add to the same behavior to reinit the timer.
                        AIBehavior knockedDown = GetBehavior(GameData.AIBehaviorType.KnockedDown);
                        if (knockedDown != null)
                        {
                            Game.AI.StatusEffectInstanceParams statusParams = knockedDown.AIParams as Game.AI.StatusEffectInstanceParams;
                            statusParams.AddStatusEffect(instance);
                        }
                        else
                        {
                            // A knockdown ends any grapple in progress before the knocked-down
                            // behavior starts.
                            CancelGrappleBehavior();

                            // If they were still standing up, hitreacting etc. remove the behaviors
                            PopAllBehaviorsOfType(GameData.AIBehaviorType.Standup);
                            PopAllBehaviorsOfType(GameData.AIBehaviorType.HitReact);

                            AIBehavior newKnockedDown = AIBehaviorManager.AllocateKnockedDownBehavior(instance);

                            // If we're pushed back we don't want to pop on top of that behavior. Most safe way to do this is queue and let the update handle it.
                            if (GetCurrentBehaviorType() == GameData.AIBehaviorType.PushedBack)
                            {
                                // Queued at the top instead of pushed, so it runs after the
                                // pushback rather than on top of it.
                                BehaviorStack.QueueBehaviorAtTop(newKnockedDown);
                            }
                            else
                            {
                                BehaviorStack.PushBehavior(newKnockedDown);
                            }
                        }
                        break;
                    }

                // Paralysis has no standup or hit-react cleanup, unlike knockdown and launch.
                case GameData.StatusEffectType.Paralyzed:
                    {
                        AIBehavior paralyzed = GetBehavior(GameData.AIBehaviorType.Paralyzed);
                        if (paralyzed != null)
                        {
                            Game.AI.StatusEffectInstanceParams statusParams = paralyzed.AIParams as Game.AI.StatusEffectInstanceParams;
                            statusParams.AddStatusEffect(instance);
                        }
                        else
                        {
                            CancelGrappleBehavior();

                            AIBehavior newParalyzed = AIBehaviorManager.AllocateParalyzedBehavior(instance);
                            BehaviorStack.PushBehavior(newParalyzed);
                        }
                        break;
                    }

                case GameData.StatusEffectType.Terrified:
                    {
                        // Add to the same behavior to reinit the timer.
                        AIBehavior terrified = GetBehavior(GameData.AIBehaviorType.Terrified);
                        if (terrified != null)
                        {
                            Game.AI.StatusEffectInstanceParams statusParams = terrified.AIParams as Game.AI.StatusEffectInstanceParams;
                            statusParams.AddStatusEffect(instance);
                        }
                        else
                        {
                            CancelGrappleBehavior();

                            // The terrified behavior is also given this character's GameObject.
                            AIBehavior newTerrified = AIBehaviorManager.AllocateTerrifiedBehavior(instance, gameObject);
                            BehaviorStack.PushBehavior(newTerrified);
                        }
                        break;
                    }

                // A vertical launch maps to the Launched behavior type, and gets the same standup
                // and hit-react cleanup as a knockdown.
                case GameData.StatusEffectType.VerticalLaunch:
                    {
                        // Add to the same behavior to reinit the timer.
                        AIBehavior launched = GetBehavior(GameData.AIBehaviorType.Launched);
                        if (launched != null)
                        {
                            Game.AI.StatusEffectInstanceParams statusParams = launched.AIParams as Game.AI.StatusEffectInstanceParams;
                            statusParams.AddStatusEffect(instance);
                        }
                        else
                        {
                            CancelGrappleBehavior();

                            //If they were still standing up, hitreacting etc. remove the behaviors
                            PopAllBehaviorsOfType(GameData.AIBehaviorType.Standup);
                            PopAllBehaviorsOfType(GameData.AIBehaviorType.HitReact);

                            AIBehavior newLaunched = AIBehaviorManager.AllocateLaunchedBehavior(instance);
                            BehaviorStack.PushBehavior(newLaunched);
                        }
                        break;
                    }
            }
        }
        #endregion
        #region Weather Reaction Methods

        /// <summary>
        /// Schedules a weather reaction after a random delay drawn from the global settings for
        /// that reaction type. None leaves both bounds at zero, so it fires on the next update. A
        /// new call replaces any reaction still pending.
        /// </summary>
        public void ReactToWeather(WeatherReactionType weatherReactionType)
        {
            float minWaitTime = 0.0f;
            float maxWaitTime = 0.0f;

            switch (weatherReactionType)
            {
                case WeatherReactionType.SeekCover:
                    minWaitTime = GameData.GlobalGameSettingsGameData.Instance.AISettings.SeekCoverMinDelay;
                    maxWaitTime = GameData.GlobalGameSettingsGameData.Instance.AISettings.SeekCoverMaxDelay;
                    break;

                case WeatherReactionType.LeaveCover:
                    minWaitTime = GameData.GlobalGameSettingsGameData.Instance.AISettings.LeaveCoverMinDelay;
                    maxWaitTime = GameData.GlobalGameSettingsGameData.Instance.AISettings.LeaveCoverMaxDelay;
                    break;
            }

            m_shouldReactToWeatherAfterDelay = true;
            m_weatherReactionType = weatherReactionType;
            m_weatherReactionDelay = Random.Range(minWaitTime, maxWaitTime);
            m_weatherReactionTimer = 0.0f;
        }

        /// <summary>
        /// Once the delay passes, the reaction is sent to the schedule only if the weather still
        /// matches: seeking cover needs treacherous weather, leaving cover needs calm. Either way
        /// the pending reaction is cleared.
        /// </summary>
        private void UpdateWeatherReaction()
        {
            if (m_shouldReactToWeatherAfterDelay)
            {
                m_weatherReactionTimer += Time.deltaTime;

                if (m_weatherReactionTimer >= m_weatherReactionDelay)
                {
                    if ((m_weatherReactionType == WeatherReactionType.SeekCover && Onyx.SingletonBehavior<WeatherManager>.Instance.IsCurrentConditionTreacherous == true) ||
                        (m_weatherReactionType == WeatherReactionType.LeaveCover && Onyx.SingletonBehavior<WeatherManager>.Instance.IsCurrentConditionTreacherous == false))
                    {
                        // Schedules don't see the default behavior - so we have to set it on the schedules (if there are any)
                        if (this.AITownieSchedule != null)
                        {
                            this.AITownieSchedule.ReactToWeather(m_weatherReactionType);
                        }
                        else
                        {
                            this.AISchedule.ReactToWeather(m_weatherReactionType);
                        }
                    }

                    m_shouldReactToWeatherAfterDelay = false;
                    m_weatherReactionType = WeatherReactionType.None;
                }
            }
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Handles a help shout from a friendly character. Party members may start preparing to
        /// act. NPCs check faction and pathing distance, then join the fight, investigate or react
        /// as townies, and relay the shout on to their own allies.
        /// </summary>
        public void NotifyRequestHelp(GameObject shouter, GameObject enemy, GameObject caller, GameObject origin, float radius, bool isTownieShout, bool shouterDied, Vector3 lastSeenEnemyPosition)
        {
            // Not actually set up
            if (BehaviorStack == null)
            {
                return;
            }

            // Dominated characters, pets and the shouter itself ignore the shout.
            if ((m_faction != null && m_faction.IsDominated) || IsPet || shouter == gameObject)
            {
                return;
            }

            // Dead/unconscious characters can't hear
            if (gameObject.activeInHierarchy == false || (m_health != null && m_health.IsDeadOrUnconscious))
            {
                return;
            }

            Faction shouterFaction = shouter.GetComponent<Faction>();
            Faction enemyFaction = enemy.GetComponent<Faction>();

            // Party members are a bit different in their requirements for help. They don't check for combat or behaviors.
            if (PartyManager.Instance.IsActivePartyMember(this.gameObject))
            {
                // Party members answer only when they are not fighting, not holding position and
                // not stealthed, and only with Defensive or Aggressive auto-attack.
                if (IsFighting == false && m_holdMove == false && Stealth.IsInStealthMode(this.gameObject) == false)
                {
                    if (m_partyMember.AutoAttackSettings.AutoAttackType == GameData.AutoAttackType.Defensive ||
                    m_partyMember.AutoAttackSettings.AutoAttackType == GameData.AutoAttackType.Aggressive)
                    {
                        AIBehavior preparePartyBehavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithHelpRequest(shouter);
                        BehaviorStack.PushBehavior(preparePartyBehavior, true);
                    }
                }

                return;
            }

            // No point in giving enemy information to townies.
            if (!isTownieShout)
            {
                // Without a townie shout, the position is zeroed, so the relays below carry no
                // position.
                lastSeenEnemyPosition = Vector3.zero;
            }

            if (m_faction != null)
            {
                if (m_faction.IsFriendly(shouterFaction) == false)
                {
                    return;
                }
            }

            // The path distance to the caller must be within the shout radius times a global
            // scalar. For example, radius 15 with scalar 2 accepts paths up to 30 units, which
            // keeps listeners behind long detours out.
            if (NavMeshUtility.GetPathingDistance(m_mover, m_mover.transform.position, caller.transform.position, false) >
                radius * GameData.GlobalGameSettingsGameData.Instance.RequestHelpShoutRangePathingScalar)
            {
                return;
            }

            if (shouterDied)
            {
                ExecuteOnFriendlyDeathAlert();
            }

            GameObject currentTarget = CurrentTarget;

            // If they are currently attacking someone we should fib and say they've already yelled for help.
            if (currentTarget != null)
            {
                // The character still relays the shout, but marking itself as having shouted keeps
                // other relays in this frame from calling it again.
                m_hasShoutedForHelp = true;

                ShoutToAllies(shouter, enemy, this.gameObject, origin, ShoutRange, isTownieShout, false, lastSeenEnemyPosition);

                return;
            }

            // If they are doing a pathfinding thing or being obstructed toss it up and play along.
            if (GetCurrentBehaviorType() == GameData.AIBehaviorType.WaitForClearPath)
            {
                // A character blocked by a cluster stays out of it. Otherwise its wait behavior is
                // popped so it can answer.
                if (m_mover.IsBlockedBy(Mover.BlockFlag.Cluster))
                {
                    return;
                }

                BehaviorStack.PopCurrentBehavior();
            }

            // We are on the same team as the shouter and we have not called out for help, then we'll go help our buddy!
            if (m_faction != null && IsTownie)
            {
                // A townie that is not already reacting either looks for nearby combat itself (for
                // a direct shout) or reacts at the relayed position (for a townie shout), then
                // runs the shout-alert script.
                if (m_townie.IsReacting == false)
                {
                    // Special case for townies: when an ally relays what they saw, don't check for combat because they didn't see anything themselves.
                    if (!isTownieShout)
                    {
                        // Check if the combat-ee is in range of a witness location.
                        m_townie.ScanForNearbyCombat();

                        // If they're still not reacting then proceed with shout initiated behavior.
                        if (m_townie.IsReacting == false)
                        {
                            m_townie.BeginCombatReaction(enemy, enemy.transform.position);
                        }
                    }

                    if (isTownieShout)
                    {
                        m_townie.BeginCombatReaction(enemy, lastSeenEnemyPosition);
                    }

                    ExecuteOnShoutAlert();
                }
            }
            else if (IsInCombat == false)
            {
                // If we're being told that there is something to attack it is a reasonable guess that we want to not be friends anymore.
                if (!isTownieShout && enemyFaction != null)
                {
                    if (enemyFaction.IsInPlayerFaction)
                    {
                        m_faction.SetRelationshipToPlayer(GameData.Relationship.Hostile);
                    }

                    // Combat starts after the random scan delay through UpdateScanning, with the
                    // shouter's faction as the help-request target.
                    m_delayedCombatParams.SetTarget(shouterFaction, AIBehaviorManager.PreparingToActType.HelpRequest);
                }

                // A relayed townie shout makes a non-townie run to the last seen position and then
                // walk back.
                if (isTownieShout && (GetCurrentBehaviorType() != Game.GameData.AIBehaviorType.Investigate))
                {
                    AIBehavior investigate = AIBehaviorManager.AllocateInvestigateBehavior(
                        lastSeenEnemyPosition,
                        this.transform.position,
                        GameData.MovementType.Run,
                        GameData.MovementType.Walk,
                        2.0f,
                        true);
                    BehaviorStack.PushBehavior(investigate);

                    ExecuteOnShoutAlert();
                }
            }

            // Marked before relaying, so the ShoutToAllies call below skips this controller.
            m_hasShoutedForHelp = true;

            // If we are a conveyor type character, make sure we relay the shout again to further characters.
            if (isTownieShout)
            {
                ShoutToAllies(shouter, enemy, this.gameObject, origin, ShoutRange, isTownieShout, false, lastSeenEnemyPosition);
            }
            // Otherwise tell our allies we have found danger
            else
            {
                ShoutToAllies(shouter, enemy, this.gameObject, origin, ShoutRange, isTownieShout, false, Vector3.zero);
            }
        }

        /// <summary>
        /// Handles an incoming hit: it updates must-die and witness state, alerts allies, records
        /// damage and possibly retaliates. Pets, dead or unconscious characters and characters
        /// without Health ignore hits.
        /// </summary>
        public void NotifyAttacked(GameObject attacker, DamageInfo damageInfo, float amount)
        {
            Faction attackedFaction = GetComponent<Faction>();

            // Ignore if attacked character is dead/unconscious or if it is a pet
            if (IsPet || attackedFaction.Health == null || attackedFaction.Health.IsDeadOrUnconscious)
            {
                return;
            }

            // Runs before the trap check, so even trap damage can mark the character as having to
            // die for combat to end.
            UpdateMustDieForCombatToEnd();

            m_hasShoutedForHelp = true;

            Faction factionAttacker = ComponentUtils.GetComponent<Faction>(attacker);
            if (factionAttacker != null && factionAttacker.IsInPlayerFaction == true)
            {
                m_faction.NotifyAttackWitnessed();
            }

            // Trap damage stops here, after the witness notice but before damage tracking, shouts
            // or retaliation.
            Trap attackerTrap = ComponentUtils.GetComponentUnlikely<Trap>(attacker); // try to avoid the getcomponent opportunity cost.
            if (attackerTrap != null)
            {
                return;
            }

            TrackDamage(attacker, amount);

            // Only a single hit larger than the stored record replaces the current highest
            // inflictor.
            if (m_highestDamageInflictor == null || amount > m_highestDamageInflicted)
            {
                m_highestDamageInflictor = attacker;
                m_highestDamageInflicted = amount;
            }

            // Allies are alerted only when the attacker is on another team, this character has a
            // team, and it is not dominated.
            if (factionAttacker != null && !attackedFaction.CurrentTeam.IsEmpty() && attackedFaction.IsDominated == false && factionAttacker.CurrentTeam != attackedFaction.CurrentTeam)
            {
                ShoutToAllies(attacker, ShoutRange, false, false, Vector3.zero);
            }

            if (m_townie != null && GetCurrentBehaviorType() == GameData.AIBehaviorType.Flee)
            {
                // A fleeing townie restarts its in-combat timer, so it keeps cowering while it is
                // still being hit.
                Game.AI.CowerParams cowerParams = BehaviorStack.CurrentBehavior.AIParams as Game.AI.CowerParams;
                if (cowerParams != null)
                {
                    cowerParams.ResetInCombatTimer();
                }
            }

            // Only actually check aggro if we were attacked by something
            AttackBase attackData = null;

            if (damageInfo != null)
            {
                attackData = damageInfo.Attack;
            }

            if (attacker != null && attackedFaction != null)
            {
                // Party defense - fight back if you don't want to attack first
                if (m_partyMember != null)
                {
                    if (attackedFaction.IsHostile(attacker))
                    {
                        // A party member fights back only when idle, not holding position, not set
                        // to Passive, and hit by a real attack that is not a disengagement attack.
                        // It then returns whether or not it acted.
                        if (IsFighting == false &&
                            m_holdMove == false &&
                            m_partyMember.AutoAttackSettings.AutoAttackType != GameData.AutoAttackType.Passive &&
                            attackData != null && attackData.IsDisengagementAttack == false)
                        {
                            AIBehavior preparePartyBehavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(factionAttacker, false);
                            BehaviorStack.PushBehavior(preparePartyBehavior, true);
                        }

                        return;
                    }
                }
                else
                {
                    // When the attack came from a non-hostile character on another team, whichever
                    // side is in the player faction and not dominated has its relationship set to
                    // hostile.
                    if (attackedFaction.IsHostile(attacker) == false && factionAttacker != null)
                    {
                        // Don't bother retaliating if we're both friendly to the player
                        if (attackedFaction.IsInPlayerFaction && factionAttacker.IsInPlayerFaction)
                        {
                            return;
                        }

                        // Use damage tracking to determine relationship
                        if (factionAttacker.CurrentTeam != attackedFaction.CurrentTeam)
                        {
                            if (factionAttacker.IsInPlayerFaction && factionAttacker.IsDominated == false)
                            {
                                attackedFaction.SetRelationshipToPlayer(GameData.Relationship.Hostile);
                            }
                            else if (attackedFaction.IsInPlayerFaction && attackedFaction.IsDominated == false)
                            {
                                factionAttacker.SetRelationshipToPlayer(GameData.Relationship.Hostile);
                            }
                        }
                    }
                }

                // Non-Party defense - if they aren't already doing something immediately counterattack
                if (m_partyMember == null && IsInCombat == false)
                {
                    // Townie-team NPCs that are not already in combat cower, and other NPCs
                    // prepare to act against the attacker.
                    if (attackedFaction.CurrentTeam.TeamType == GameData.TeamType.Townie)
                    {
                        AIBehavior townieDefenseBehavior = AIBehaviorManager.AllocateCowerBehavior();
                        BehaviorStack.PushBehavior(townieDefenseBehavior, true);
                    }
                    else
                    {
                        AIBehavior preparePartyBehavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(factionAttacker, factionAttacker.IsInPlayerFaction);
                        BehaviorStack.PushBehavior(preparePartyBehavior, true);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a hit reaction unless the character is fleeing. A prone hit while already knocked
        /// down extends the knockdown instead. A normal hit during a hit reaction is ignored.
        /// </summary>
        public void NotifyHitReact(GameData.HitReactType interruptType)
        {
            GameData.AIBehaviorType behaviorType = GetCurrentBehaviorType();

            if (behaviorType != GameData.AIBehaviorType.Flee)
            {
                if (interruptType == GameData.HitReactType.Prone)
                {
                    AIBehavior knockedDown = GetBehavior(GameData.AIBehaviorType.KnockedDown);
                    if (knockedDown != null)
                    {
                        Game.AI.TimerParams timeParams = knockedDown.AIParams as Game.AI.TimerParams;
                        // Each prone hit adds one KnockDownDuration. For example, two prone hits
                        // while already knocked down add twice that amount to the remaining time.
                        timeParams.Duration += GameData.GlobalGameSettingsGameData.Instance.KnockDownDuration;
                        return;
                    }
                    else
                    {
                        // If they were still standing up, hitreacting etc. remove the behaviors
                        PopAllBehaviorsOfType(GameData.AIBehaviorType.Standup);
                    }
                }
                else if (interruptType == GameData.HitReactType.Normal &&
                         behaviorType == GameData.AIBehaviorType.HitReact)
                {
                    // Don't start hit reacting on top of a current hit reaction
                    return;
                }

                // Go into a hit reaction state.
                AIBehavior hitReact = AIBehaviorManager.AllocateHitReactBehavior(interruptType);
                BehaviorStack.PushBehavior(hitReact);
            }
        }

        /// <summary>
        /// Called when an enemy engages this character. Only a moving party member whose target is
        /// not the engager reacts, and only while the stop-on-engagement option is on: Passive
        /// characters wait for the engagement to end, and others who are not fighting start
        /// preparing to act against the engager.
        /// </summary>
        public void NotifyMeleeEngaged(AIController engager)
        {
            // Don't block pathing unless we're attacking the attacker, or we're not moving.
            if (m_mover.IsMoving && CurrentTarget != engager.gameObject)
            {
                if (m_partyMember != null && GameState.Option.GetOption(GameOption.BoolOption.DISABLE_PARTY_MOVEMENT_STOP_ON_ENGAGEMENT) == false)
                {
                    if (GetAutoAttackSettings().AutoAttackType == GameData.AutoAttackType.Passive)
                    {
                        if (GetCurrentBehaviorType() != GameData.AIBehaviorType.WaitForEngagementToEnd)
                        {
                            AIBehavior waitForEngagementToEnd = AIBehaviorManager.AllocateWaitForEngagementToEndBehavior();
                            BehaviorStack.PushBehavior(waitForEngagementToEnd, true);
                        }
                    }
                    else if (IsFighting == false)
                    {
                        // If you're not auto-attacking, then you need to wait for the enemy to move away
                        // unless you're able to start attacking.
                        AIBehavior prepareForActBehavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(engager.Faction, false);
                        BehaviorStack.PushBehavior(prepareForActBehavior, true); // We don't care who we're attacking
                    }
                }
            }
        }

        /// <summary>
        /// Sends a character that is not in combat to walk to a noise. If it is already
        /// investigating a spot within 10 units of the noise, it ignores the new noise; otherwise
        /// it drops the old investigation and keeps that investigation's original position as the
        /// place to return to.
        /// </summary>
        public void NotifyNoiseLevel(Vector3 noiseLocation, GameData.NoiseLevelGameData noiseLevel)
        {
            if (IsInCombat == false)
            {
                GameData.AIBehaviorType currentBehaviorType = GetCurrentBehaviorType();

                Vector3 originalPosition = transform.position;

                // If they are already investigating there is no point in investigating again.
                if (currentBehaviorType == GameData.AIBehaviorType.Investigate)
                {
                    if (BehaviorStack.CurrentBehavior != null)
                    {
                        Game.AI.InvestigateParams investigateParams = BehaviorStack.CurrentBehavior.AIParams as Game.AI.InvestigateParams;
                        Vector3 investigatePosition = investigateParams.InvestigatePosition;

                        float distSq = Onyx.Math.Distance2DSquared(noiseLocation, investigatePosition);
                        const float range = 10.0f;

                        // Compared squared. For example, a noise 12 units from the current
                        // investigation point (144 > 100) replaces it, while one 8 units away (64)
                        // is ignored.
                        if (distSq > range * range)
                        {
                            originalPosition = investigateParams.OriginalPosition;
                            BehaviorStack.PopCurrentBehavior();
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // Characters preparing to act and townies do not investigate noises here.
                if (currentBehaviorType != GameData.AIBehaviorType.PreparingToAct && m_townie == null)
                {
                    // This is for movement. It's just a walk, which adds the most ambiance.
                    AIBehavior investigate = AIBehaviorManager.AllocateInvestigateBehavior(
                        noiseLocation,
                        originalPosition,
                        GameData.MovementType.Walk,
                        GameData.MovementType.Walk,
                        2.0f,
                        false);
                    BehaviorStack.PushBehavior(investigate);

                    Onyx.SingletonBehavior<ChatterManager>.Instance.StartNPCReactiveBarkChatter(GameData.ChatterEventType.Investigate, this.gameObject);
                }
            }
        }

        /// <summary>
        /// Moves the revived character to a free spot within 10 units, removes Dead and Unconscious
        /// behaviors (except the bottom one), and pushes a stand-up.
        /// </summary>
        private void OnHealthRevived(GameObject self, CombatEventArgs args)
        {
            if (Mover != null)
            {
                Mover.transform.position = NavMeshUtility.NearestUnoccupiedLocation(Mover.transform.position, 10.0f, Mover);
            }

            PopAllBehaviorsOfType(GameData.AIBehaviorType.Dead);
            PopAllBehaviorsOfType(GameData.AIBehaviorType.Unconscious);

            AIBehavior newStandup = AIBehaviorManager.AllocateStandupBehavior();
            BehaviorStack.PushBehavior(newStandup);
        }

        private void OnHealthUnconscious(GameObject self, CombatEventArgs args)
        {
            // The behavior is pushed only if Health still reports the character unconscious when
            // the event arrives.
            if (Health.IsUnconscious == true)
            {
                AIBehavior newUnconscious = AIBehaviorManager.AllocateUnconsciousBehavior();
                BehaviorStack.PushBehavior(newUnconscious, true);
            }
        }

        /// <summary>
        /// Pushes the dead behavior, cancels any delayed combat and, when the killer is on another
        /// team, alerts allies with the shouter-died flag set.
        /// </summary>
        private void OnHealthDeath(GameObject self, CombatEventArgs args)
        {
            AIBehavior dead = AIBehaviorManager.AllocateDeadBehavior();
            BehaviorStack.PushBehavior(dead, true);
            m_delayedCombatParams.Reset();

            Faction selfFaction = GetComponent<Faction>();
            Faction attackerFaction = ComponentUtils.GetComponent<Faction>(args.Attacker);
            if (attackerFaction != null && selfFaction != null && selfFaction.CurrentTeam.IsEmpty() == false && attackerFaction.CurrentTeam != selfFaction.CurrentTeam)
            {
                ShoutToAllies(args.Attacker, ShoutRange, false, true, Vector3.zero);
            }
        }

        /// <summary>
        /// Invalidates every attack or cast action waiting in a PreparingToAct behavior, at any
        /// depth of the stack, so the character picks a new target under its new team.
        /// </summary>
        private void OnFactionChanged(GameObject sender, Game.GameData.TeamGameData newTeam)
        {
            // If our faction has changed since we started, interrupt and start looking for new target.
            for (int i = 0; i < BehaviorStack.BehaviorCount; ++i)
            {
                PreparingToActParams preparingToActParams = BehaviorStack.GetBehavior(i).AIParams as PreparingToActParams;
                if (preparingToActParams != null)
                {
                    Action action = preparingToActParams.CurrentAction;

                    if (action is Game.AI.BaseAttackAction || action is Game.AI.CastAction)
                    {
                        action.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Copies this party member's auto-attack settings to its summons that are party members.
        /// Pets are skipped, and the inner check also skips animal companions, so only other summon
        /// types are updated.
        /// </summary>
        public void UpdateAutoAttackOfSummonedCreatures(bool includeCompanion = false)
        {
            for (int i = 0; i < m_summonedCreatures.Count; i++)
            {
                SummonedCharacter summonedCharacter = ComponentUtils.GetComponent<SummonedCharacter>(m_summonedCreatures[i]);
                if (summonedCharacter != null && summonedCharacter.SummonType != GameData.AISummonType.Pet)
                {
                    if (summonedCharacter.SummonType != GameData.AISummonType.AnimalCompanion || includeCompanion == true)
                    {
                        var partyMember = summonedCharacter.GetComponent<PartyMember>();
                        if (m_partyMember != null && partyMember != null && summonedCharacter.SummonType != GameData.AISummonType.AnimalCompanion)
                        {
                            partyMember.AutoAttackSettings.Copy(m_partyMember.AutoAttackSettings);
                        }
                    }
                }
            }
        }
        #endregion

        #region Static Event Methods
        /// <summary>
        /// Lets NPCs within hearing range react to a noise made by an active party member. It does
        /// nothing during cutscenes or conversations.
        /// </summary>
        public static void TriggerNoiseReaction(GameObject source, Vector3 noiseLocation, GameData.NoiseLevelGameData noiseLevel, bool hostilesOnly = true)
        {
            if (GameState.IsCutsceneOrConversationRunning())
            {
                return;
            }

            // Only noises made by party members
            if (PartyManager.Instance.IsActivePartyMember(source) == false)
            {
                return;
            }

            float noiseRadiusSq = noiseLevel.Radius;
            Faction sourceFaction = ComponentUtils.GetComponent<Faction>(source);

            RangeManager rangeManager = Onyx.SingletonBehavior<RangeManager>.Instance;

            // Queries factions around the noise's x position, wide enough to reach any listener
            // whose hearing range could include the noise.
            RangeManager.Data factionRange = rangeManager.GetFactionRange(noiseLocation.x, noiseRadiusSq + rangeManager.LargestHearingDistance);

            for (int i = factionRange.m_start; i < factionRange.m_end; ++i)
            {
                Faction faction = rangeManager.GetFaction(i);

                if (faction == null)
                {
                    continue;
                }

                AIController aiController = faction.AIController;

                if (aiController == null)
                {
                    continue;
                }

                // Dead/unconscious characters can't hear
                if (faction.Health != null && faction.Health.IsDeadOrUnconscious)
                {
                    continue;
                }
                
                float distSq = Onyx.Math.Distance2DSquared(noiseLocation, faction.gameObject.transform.position);

                float hearingDistance = aiController.StealthedCharacterHearingDistance;
                // The noise radius is added to the listener's hearing distance and the sum is
                // squared. For example, hearing 5 and radius 4 gives a reach of 9 units, so
                // distances up to 81 squared pass.
                float hearingDistanceSq = hearingDistance + noiseRadiusSq;
                if (distSq > hearingDistanceSq * hearingDistanceSq)
                {
                    continue;
                }

                if (PartyManager.Instance.IsActivePartyMember(faction.gameObject))
                {
                    continue;
                }

                // With hostilesOnly, characters that are not hostile to the source ignore the
                // noise, but guards still investigate.
                if (hostilesOnly && faction.GetRelationship(sourceFaction) != GameData.Relationship.Hostile)
                {
                    if (aiController.IsGuard)
                    {
                        // continue to next statement so the guard will investigate
                    }
                    else
                    {
                        continue;
                    }
                }

                aiController.NotifyNoiseLevel(noiseLocation, noiseLevel);
            }
        }
        #endregion

        #region Action Methods
        /// <summary>
        /// Pushes a wait-for-dialogue behavior unless one is already current or the ambient
        /// waypoint keeps its animation, then raises OnConversationAnimation with the variation.
        /// </summary>
        public void RequestConversationAnimation(FlowChartPlayer conversation, int variation)
        {
            if (conversation == null)
            {
                return;
            }

            if (GetCurrentBehaviorType() != GameData.AIBehaviorType.WaitForDialogueToEnd)
            {
                if (ShouldConversationInterruptBehavior())
                {
                    AIBehavior waitForDialogueBehavior = AIBehaviorManager.AllocateWaitForDialogueToEndBehavior(target: null, conversation: conversation, restorePrevious: false, conversationVariation: variation);
                    BehaviorStack.PushBehavior(waitForDialogueBehavior);
                }
            }

            OnConversationAnimation.Trigger(variation);
        }

        /// <summary>
        /// True unless the character is playing an ambient animation at a waypoint that says not to
        /// face the user.
        /// </summary>
        public bool CanFaceUserForConversation()
        {
            if ( m_animController && m_animController.IsPlayingAmbient() )
            {
                Onyx.AIBehavior aiBehavior = GetCurrentBehaviorOrSubBehavior();

                if ( aiBehavior != null )
                {
                    GameObject target = aiBehavior.AIParams.GetTargetObject();
                    if ( target )
                    {
                        Waypoint waypoint = target.GetComponent<Waypoint>();
                        if ( waypoint )
                        {
                            return waypoint.ShouldFaceUserForConversation;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True unless the character is playing an ambient animation at a waypoint that asks to
        /// keep the ambient animation during conversation.
        /// </summary>
        public bool ShouldConversationInterruptBehavior()
        {
            if ( m_animController && m_animController.IsPlayingAmbient() )
            {
                Onyx.AIBehavior aiBehavior = GetCurrentBehaviorOrSubBehavior();

                if ( aiBehavior != null )
                {
                    GameObject target = aiBehavior.AIParams.GetTargetObject();
                    if ( target )
                    {
                        Waypoint waypoint = target.GetComponent<Waypoint>();
                        if ( waypoint )
                        {
                            return waypoint.ShouldMaintainAmbientForConversation == false;
                        }
                    }
                }
            }

            return true;
        }

        public void PauseStateForConversation(FlowChartPlayer conversation, GameObject objectToFace)
        {
            OnConversationPauseState.Trigger(conversation, objectToFace);
        }

        /// <summary>
        /// Shouts as this character, acting as shouter, caller and origin at once.
        /// </summary>
        public void ShoutToAllies(GameObject enemy, float radius, bool isTownie, bool shouterDied, Vector3 lastSeenEnemyPosition)
        {
            ShoutToAllies(this.gameObject, enemy, this.gameObject, this.gameObject, radius, isTownie, shouterDied, lastSeenEnemyPosition);
        }

        /// <summary>
        /// Asks every friendly controller within the radius of the caller, measured in 2D, that has
        /// not shouted this frame to handle the shout. Each listener may relay the shout from its
        /// own position, so a shout spreads outward step by step.
        /// </summary>
        public static void ShoutToAllies(GameObject shouter, GameObject enemy, GameObject caller, GameObject origin, float radius, bool isTownie, bool shouterDied, Vector3 lastSeenEnemyPosition)
        {
            Faction callerFaction = caller.GetComponent<Faction>();
            float radiusSq = radius * radius;

           RangeManager rangeManager = Onyx.SingletonBehavior<RangeManager>.Instance;

           // The range query narrows by x position; the squared-distance check below applies the
           // real circular radius.
           RangeManager.Data factionRange = rangeManager.GetFactionRange(caller.transform.position.x, radius);
           for (int i = factionRange.m_start; i < factionRange.m_end; ++i)
           {
               Faction faction = rangeManager.GetFaction(i);

               if (faction == null || faction.gameObject == caller)
               {
                   continue;
               }

               float distSq = Onyx.Math.Distance2DSquared(caller.transform.position, faction.transform.position);

               if (distSq > radiusSq)
               {
                   continue;
               }

               AIController aiController = faction.AIController;
               if (aiController != null && 
                   aiController.m_hasShoutedForHelp == false && 
                   faction.GetRelationship(callerFaction) == GameData.Relationship.Friendly)
               {
                   aiController.NotifyRequestHelp(shouter, enemy, caller, origin, radius, isTownie, shouterDied, lastSeenEnemyPosition);
               }
           }

            // In shout debug mode the caller shows a three-second overlay, marked as the origin
            // when it was also the shouter.
            if (DebuggingMode == DebugMode.Shout)
            {
                AIController shoutedCharacterAI = caller.GetComponent<AIController>();
                if (shoutedCharacterAI != null)
                {
                    shoutedCharacterAI.m_debugShoutTimer = 3.0f;
                    shoutedCharacterAI.m_debugShoutOrigin = shoutedCharacterAI.gameObject == shouter;
                }
            }
        }
        #endregion

        #region Attack Arrival
        /// <summary>
        /// Arrival distance for the attack this character would use on the target. It falls back to
        /// 0.1 when there is no attack or the target has no controller.
        /// </summary>
        public float GetDesiredAttackArrivalDistance(GameObject target)
        {
            AttackBase selectedAttack = GetDesiredAttack(target);
            if (selectedAttack == null)
            {
                return 0.1f;
            }

            AIController targetAIController = ComponentUtils.GetComponent<AIController>(target);
            if (targetAIController != null)
            {
                return GetAttackArrivalDistance(selectedAttack, targetAIController, false);
            }

            return 0.1f;
        }

        /// <summary>
        /// Used for attacks that only need a direction and are forced, so the mover never needs to
        /// close in.
        /// </summary>
        private const float MaxArrivalDistance = 10000f;

        /// <summary>
        /// Attack reach plus both radii. Melee attacks add this character's radius; every attack
        /// adds the target's radius. For example, a melee reach of 1.5 with two radii of 0.5 gives
        /// 2.5.
        /// </summary>
        public float GetAttackArrivalDistance(AttackBase attack, AIController targetAIController, bool isForced)
        {
            if (attack == null)
            {
                return 0.1f;
            }

            if (attack.TargetDirectionOnly)
            {
                if (isForced)
                {
                    return MaxArrivalDistance;
                }
            }

            float distance = attack.TotalAttackDistance;

            if (m_mover != null && attack is AttackMelee)
            {
                distance += m_mover.Radius;
            }

            if (targetAIController != null && targetAIController.m_mover != null)
            {
                distance += targetAIController.m_mover.Radius;
            }

            return distance;
        }

        /// <summary>
        /// Same as the controller version, but adds the destructible's radius and has no forced
        /// direction-only case.
        /// </summary>
        public float GetAttackArrivalDistance(AttackBase attack, Destructible targetDestructible)
        {
            if (attack == null)
            {
                return 0.1f;
            }

            float distance = attack.TotalAttackDistance;

            if (m_mover != null && attack is AttackMelee)
            {
                distance += m_mover.Radius;
            }

            if (targetDestructible)
            {
                distance += targetDestructible.Radius;
            }

            return distance;
        }

        /// <summary>
        /// The first attack found, in this order: equipped primary, equipped secondary, then each
        /// weapon set's primary and secondary weapon, and finally the unarmed attack from
        /// CharacterStats. It returns null only when the character has no Equipment.
        /// </summary>
        public AttackBase GetPrimaryAttack()
        {
            if (m_equipment == null)
            {
                return null;
            }

            if (m_equipment != null)
            {
                AttackBase primaryAttack = m_equipment.PrimaryAttack;
                if (primaryAttack != null)
                {
                    return primaryAttack;
                }

                AttackBase secondaryAttack = m_equipment.SecondaryAttack;
                if (secondaryAttack != null)
                {
                    return secondaryAttack;
                }

                EquipmentSet currentEquipment = m_equipment.CurrentItems;
                if (currentEquipment != null)
                {
                    for (int i = 0; i < currentEquipment.WeaponSets.Length; ++i)
                    {
                        WeaponSet ws = currentEquipment.WeaponSets[i];

                        if (WeaponSet.IsNullOrEmpty(ws) == false)
                        {
                            if (ws.PrimaryWeapon != null)
                            {
                                AttackBase attack = ws.PrimaryWeapon.Attack;
                                if (attack != null)
                                {
                                    return attack;
                                }
                            }

                            if (ws.SecondaryWeapon != null)
                            {
                                AttackBase attack = ws.SecondaryWeapon.Attack;
                                if (attack != null)
                                {
                                    return attack;
                                }
                            }
                        }
                    }
                }
            }

            AttackBase attackData = m_characterStats.PrimaryUnarmedAttack;
            if (attackData != null)
            {
                return attackData;
            }

            return null;
        }

        /// <summary>
        /// Works for objects without a controller by falling back to the unarmed attack on their
        /// CharacterStats.
        /// </summary>
        public static AttackBase GetPrimaryAttack(GameObject owner)
        {
            if (owner == null)
            {
                return null;
            }

            AIController aiController = owner.GetComponent<AIController>();
            if (aiController != null)
            {
                return aiController.GetPrimaryAttack();
            }

            CharacterStats characterStats = owner.GetComponent<CharacterStats>();
            if (characterStats != null)
            {
                return characterStats.PrimaryUnarmedAttack;
            }

            return null;
        }

        /// <summary>
        /// Restarts the countdown that IsTimeToReevaluatePrimaryAttack reads.
        /// </summary>
        public void ResetPrimaryAttackReevaluationTimer()
        {
            m_primaryAttackReevaluationTimer = GameData.GlobalGameSettingsGameData.Instance.PrimaryAttackReevaluationInterval;
        }

        public AttackBase GetSecondaryAttack()
        {
            if (m_equipment != null)
            {
                return m_equipment.SecondaryAttack;
            }

            return null;
        }

        /// <summary>
        /// With no secondary attack, the primary is used. A melee and ranged pair is chosen by
        /// distance to the target. Otherwise the two alternate: after PerformDesiredAttack records
        /// the primary, the secondary is returned next, and then the primary again.
        /// </summary>
        public AttackBase GetDesiredAttack(GameObject target)
        {
            AttackBase primaryAttack = GetPrimaryAttack();
            AttackBase secondaryAttack = GetSecondaryAttack();

            if (secondaryAttack == null)
            {
                return primaryAttack;
            }

            if (target != null)
            {
                if (AreAttacksCompatible(primaryAttack, secondaryAttack) == false)
                {
                    return PickValidAttack(primaryAttack, secondaryAttack, target);
                }
            }

            if (primaryAttack == m_previousAttack)
            {
                return secondaryAttack;
            }

            return primaryAttack;
        }

        /// <summary>
        /// The paired attack, or null when the given attack is neither the primary nor the
        /// secondary.
        /// </summary>
        public AttackBase GetOtherAttack(AttackBase attack)
        {
            if (GetPrimaryAttack() == attack)
            {
                return GetSecondaryAttack();
            }
            else if (GetSecondaryAttack() == attack)
            {
                return GetPrimaryAttack();
            }

            return null;
        }

        /// <summary>
        /// Only a mix of one ranged and one melee attack is incompatible; two of the same kind, or
        /// any other types, count as compatible.
        /// </summary>
        public static bool AreAttacksCompatible(AttackBase primaryAttack, AttackBase secondaryAttack)
        {
            if (primaryAttack is AttackRanged && secondaryAttack is AttackMelee)
            {
                return false;
            }

            if (secondaryAttack is AttackRanged && primaryAttack is AttackMelee)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Measures the gap between the edges of the two characters and uses the ranged attack
        /// beyond RangedAutoAttackDistance, melee otherwise. For example, centers 6 apart with
        /// radii 0.5 and 0.5 leave a gap of 5, which is then compared with that setting.
        /// </summary>
        public AttackBase PickValidAttack(AttackBase primaryAttack, AttackBase secondaryAttack, GameObject target)
        {
            float distance = m_mover.Radius;
            Mover targetMover = ComponentUtils.GetComponent<Mover>(target);
            if (targetMover != null)
            {
                distance += targetMover.Radius;
            }
            else
            {
                // A target without a mover is given the global minimum mover radius.
                distance += GameData.GlobalGameSettingsGameData.Instance.MinimumMoverRadius;
            }

            distance = Onyx.Math.Distance2D(this.transform.position, target.transform.position) - distance;
            if (distance > GameData.GlobalGameSettingsGameData.Instance.CombatSettingsComponent.RangedAutoAttackDistance)
            {
                if (primaryAttack is AttackRanged)
                {
                    return primaryAttack;
                }
                else
                {
                    return secondaryAttack;
                }
            }
            else
            {
                if (primaryAttack is AttackMelee)
                {
                    return primaryAttack;
                }
                else
                {
                    return secondaryAttack;
                }
            }
        }

        /// <summary>
        /// Records the attack chosen now, so the next GetDesiredAttack can alternate.
        /// </summary>
        public void PerformDesiredAttack(GameObject target)
        {
            m_previousAttack = GetDesiredAttack(target);
        }

        public AttackFirearm GetDesiredFirearmAttack()
        {
            return GetDesiredAttack(CurrentTarget) as AttackFirearm;
        }

        /// <summary>
        /// Searches the stack from the top. The first PreparingToAct with a current or forced
        /// action decides the result. A QueuedAction behavior ends the search with null. Otherwise
        /// the first behavior whose action parameters hold an action supplies the attack.
        /// </summary>
        public AttackBase GetCurrentAttack()
        {
            for (int i = BehaviorStack.BehaviorCount - 1; i >= 0; --i)
            {
                Onyx.AIBehavior behavior = BehaviorStack.GetBehavior(i);

                PreparingToActParams preparingToActParams = behavior.AIParams as PreparingToActParams;
                if (preparingToActParams != null)
                {
                    Action action = preparingToActParams.CurrentAction;
                    if (action == null)
                    {
                        action = preparingToActParams.ForcedAction;
                    }

                    if (action != null)
                    {
                        return action.Attack;
                    }
                }
                else
                {
                    // Return null when running queued actions, we don't need to register as in "combat"
                    Game.GameData.AIBehaviorDataComponent behaviorData = behavior.AIBehaviorData.Component as Game.GameData.AIBehaviorDataComponent;
                    GameData.AIBehaviorType behaviorType = behaviorData.BehaviorType;
                    if (behaviorType == GameData.AIBehaviorType.QueuedAction)
                    {
                        return null;
                    }

                    ActionParams actionParams = behavior.AIParams as ActionParams;
                    if (actionParams != null && actionParams.CurrentAction != null)
                    {
                        return actionParams.CurrentAction.Attack;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same stack walk as GetCurrentAttack, but returns the action's ability instead of its
        /// attack.
        /// </summary>
        public GenericAbility GetCurrentAbility()
        {
            for (int i = BehaviorStack.BehaviorCount - 1; i >= 0; --i)
            {
                Onyx.AIBehavior behavior = BehaviorStack.GetBehavior(i);

                PreparingToActParams preparingToActParams = behavior.AIParams as PreparingToActParams;
                if (preparingToActParams != null)
                {
                    Action action = preparingToActParams.CurrentAction;
                    if (action == null)
                    {
                        action = preparingToActParams.ForcedAction;
                    }

                    if (action != null)
                    {
                        return action.Ability;
                    }
                }
                else
                {
                    // Return null when running queued actions, we don't need to register as in "combat"
                    Game.GameData.AIBehaviorDataComponent behaviorData = behavior.AIBehaviorData.Component as Game.GameData.AIBehaviorDataComponent;
                    GameData.AIBehaviorType behaviorType = behaviorData.BehaviorType;
                    if (behaviorType == GameData.AIBehaviorType.QueuedAction)
                    {
                        return null;
                    }

                    ActionParams actionParams = behavior.AIParams as ActionParams;
                    if (actionParams != null && actionParams.CurrentAction != null)
                    {
                        return actionParams.CurrentAction.Ability;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The ability behind the attack of the current attack intro state, or null in any other
        /// state.
        /// </summary>
        public GenericAbility GetCurrentIntroStateAbility()
        {
            Game.AI.AttackIntroState introState = BehaviorStack.CurrentBehavior == null ? null : BehaviorStack.CurrentBehavior.CurrentState as Game.AI.AttackIntroState;
            if (introState != null)
            {
                ActionParams actionParams = introState.Params as ActionParams;
                if (actionParams != null && actionParams.CurrentAttack != null && actionParams.CurrentAttack.AbilityOrigin != null)
                {
                    return actionParams.CurrentAttack.AbilityOrigin;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Looks for the ability in Cast, ConsumePotion and PreparingToAct behaviors, or in any
        /// behavior's action when includeQueuedActions is set. The loop stops before index 0, so
        /// the bottom behavior is never checked.
        /// </summary>
        public bool IsAbilityQueued(GenericAbility ability, bool includeQueuedActions)
        {
            for (int i = BehaviorStack.BehaviorCount - 1; i > 0; --i)
            {
                Onyx.AIBehavior behavior = BehaviorStack.GetBehavior(i);
                Game.GameData.AIBehaviorDataComponent behaviorData = behavior.AIBehaviorData.Component as Game.GameData.AIBehaviorDataComponent;
                GameData.AIBehaviorType behaviorType = behaviorData.BehaviorType;
                if (behaviorType == GameData.AIBehaviorType.Cast || behaviorType == GameData.AIBehaviorType.ConsumePotion || includeQueuedActions)
                {
                    ActionParams actionParams = behavior.AIParams as ActionParams;
                    if (actionParams != null)
                    {
                        Action action = actionParams.CurrentAction;
                        if (action != null && action.Ability == ability)
                        {
                            return true;
                        }
                    }
                }
                else if (behaviorType == GameData.AIBehaviorType.PreparingToAct)
                {
                    PreparingToActParams preparingToActParams = behavior.AIParams as PreparingToActParams;
                    if (preparingToActParams != null)
                    {
                        Action action = preparingToActParams.CurrentAction;
                        if (action == null)
                        {
                            action = preparingToActParams.ForcedAction;
                        }

                        if (action != null && action.Ability == ability)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Dominated characters always count as fighting the party. Otherwise the first
        /// PreparingToAct found from the top decides.
        /// </summary>
        public bool IsInCombatAgainstParty()
        {
            // We're pretending to be in combat always
            Faction selfFaction = GetComponent<Faction>();
            if (selfFaction != null && selfFaction.IsDominated)
            {
                return true;
            }

            AIBehavior behavior = GetBehavior(GameData.AIBehaviorType.PreparingToAct);
            if (behavior != null)
            {
                PreparingToActParams prepareParams = behavior.AIParams as PreparingToActParams;
                if (prepareParams != null)
                {
                    return prepareParams.IsAttackingParty;
                }
            }

            return false;
        }

        /// <summary>
        /// Ends combat for this character: cancels delayed combat, clears queued behaviors, pops
        /// those below priority 7, clears knockdown or unconscious state, queues an idle, removes
        /// combat-only status effects and clears the must-die flag.
        /// </summary>
        public void StopCombat()
        {
            m_delayedCombatParams.Reset();

            BehaviorStack.ClearQueuedBehaviors(true);
            BehaviorStack.PopAllBehaviorsBelowPriority(7);

            Onyx.AIBehavior prevBehavior = BehaviorStack.CurrentBehavior;
            GameData.AIBehaviorType behaviorType = GetCurrentBehaviorType();

            // Clear dead/dying status effects
            if (behaviorType == GameData.AIBehaviorType.KnockedDown)
            {
                Game.AI.KnockedDownState knockedDown = prevBehavior.CurrentState as Game.AI.KnockedDownState;
                if (knockedDown != null)
                {
                    knockedDown.Clear();
                }
            }
            else if (behaviorType == GameData.AIBehaviorType.Unconscious)
            {
                Game.AI.UnconsciousState unconscious = prevBehavior.CurrentState as Game.AI.UnconsciousState;
                if (unconscious != null)
                {
                    unconscious.Clear();
                }
            }

            // Queued rather than pushed, so the idle runs once the current behavior ends.
            AIBehavior combatEnd = AIBehaviorManager.AllocateIdleBehavior();
            BehaviorStack.QueueBehavior(combatEnd);

            // Remove combat-only statuses
            StatusEffectManager statusEffectManager = GetComponent<StatusEffectManager>();
            if (statusEffectManager != null)
            {
                statusEffectManager.HandleOnCombatEnd();
            }

            // Combat over reset
            MustDieForCombatToEnd = false;
        }
        #endregion

        #region Behavior Related
        /// <summary>
        /// Starts the cooldown of one action node. Unknown trees and node IDs outside the array are
        /// ignored.
        /// </summary>
        public void BeginCooldown(System.Guid decisionTreeID, int nodeID)
        {
            ActionCooldown[] action = null;

            if (Cooldowns.TryGetValue(decisionTreeID, out action))
            {
                if (nodeID >= 0 && nodeID < action.Length)
                {
                    action[nodeID].BeginCooldown();
                }
            }
        }

        /// <summary>
        /// Resets every cooldown slot in every tree.
        /// </summary>
        public void ClearCooldowns()
        {
            foreach (ActionCooldown[] cool in m_cooldowns.Values)
            {
                foreach (ActionCooldown action in cool)
                {
                    action.Reset();
                }
            }
        }
        #endregion

        #region Queries
        #region Combat Related
        /// <summary>
        /// True when near combat (unless dead or unconscious), when the current behavior is Attack
        /// or Cast, or when a current PreparingToAct holds an attack, destructible attack or cast
        /// action.
        /// </summary>
        public bool IsInCombat
        {
            get
            {
                // Being near combat prevents this from ever returning false
                // even if we are dead or unconscious.
                if (m_health == null || m_health.IsDeadOrUnconscious == false)
                {
                    // Near combat also makes sure this doesn't return false
                    // if we are waiting because of other characters.
                    if (IsNearCombat())
                    {
                        return true;
                    }
                }

                GameData.AIBehaviorType behaviorType = GetCurrentBehaviorType();
                if (behaviorType == GameData.AIBehaviorType.Attack || behaviorType == GameData.AIBehaviorType.Cast)
                {
                    return true;
                }

                if (behaviorType == GameData.AIBehaviorType.PreparingToAct)
                {
                    PreparingToActParams actionParams = BehaviorStack.CurrentBehavior.AIParams as PreparingToActParams;
                    if (actionParams.CurrentAction != null)
                    {
                        Action.ActionType type = actionParams.CurrentAction.GetActionType();
                        if (type == Action.ActionType.Attack || type == Action.ActionType.AttackDestructible || type == Action.ActionType.Cast)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Dominated characters, and living characters that must die for combat to end, always
        /// count as fighting. Otherwise the current behavior's data decides: always in combat, the
        /// global combat flag, or the behavior's own flag.
        /// </summary>
        public bool IsFighting
        {
            get
            {
                // We're pretending to be in combat always
                if (m_faction != null && m_faction.IsDominated)
                {
                    return true;
                }

                if (m_mustDieForCombatToEnd && m_health != null && m_health.IsDead == false)
                {
                    return true;
                }

                AIBehavior currentBehavior = BehaviorStack.CurrentBehavior;
                if (currentBehavior != null)
                {
                    GameData.AIBehaviorDataComponent behaviorData = currentBehavior.AIBehaviorData.Component as GameData.AIBehaviorDataComponent;
                    if (behaviorData != null)
                    {
                        switch (behaviorData.InCombatBehavior)
                        {
                            case GameData.CombatBehaviorType.InCombat:
                                return true;

                            case GameData.CombatBehaviorType.UseGlobalCombatState:
                                return GameState.InCombat;

                            case GameData.CombatBehaviorType.UseBehaviorCombatState:
                                return currentBehavior.AIParams.InCombat;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The target object of the current behavior. A waypoint the mover is heading to is not
        /// reported as a target, except on a WorldMapAIController.
        /// </summary>
        public GameObject CurrentTarget
        {
            get
            {
                AIBehavior currentBehavior = BehaviorStack.CurrentBehavior;
                if (currentBehavior != null)
                {
                    GameObject target = currentBehavior.AIParams.GetTargetObject();
                    if (target != null)
                    {
                        // A waypoint we are moving to is not a target
                        if (m_mover != null && m_mover.TargetWaypoint != null && m_mover.TargetWaypoint.gameObject == target && (this is WorldMapAIController) == false)
                        {
                            return null;
                        }
                        else
                        {
                            return target;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// True only for an active party member whose current target is also another active party
        /// member's target. It is always false for characters outside the party.
        /// </summary>
        public bool IsAttackingSameTargetAsAlly
        {
            get
            {
                GameObject target = this.CurrentTarget;
                if (target == null)
                {
                    return false;
                }

                if (PartyManager.Instance.IsActivePartyMember(this.gameObject))
                {
                    foreach (PartyMember other in PartyManager.Instance.GetActivePartyMembers())
                    {
                        if (other != null && other.gameObject != this.gameObject)
                        {
                            AIController otherAIController = other.AIController;
                            if (otherAIController.CurrentTarget == target)
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// When a party member in combat releases a hold, it keeps holding for DefaultHoldTime. The
        /// hold flag is cleared either way.
        /// </summary>
        public void StartHoldTimer()
        {
            if (m_holdMove && IsInCombat && m_partyMember != null)
            {
                m_holdTimer = GameData.GlobalGameSettingsGameData.Instance.DefaultHoldTime;
            }

            m_holdMove = false;
        }

        public void ResetHoldTimer()
        {
            m_holdTimer = 0f;
            m_holdMove = false;
        }

        /// <summary>
        /// A hold can only start while in combat.
        /// </summary>
        public void SetHoldMove()
        {
            if (IsInCombat)
            {
                m_holdMove = true;
            }
        }

        /// <summary>
        /// Turns on occlusion for targetable characters once combat starts, after syncing fog
        /// alpha.
        /// </summary>
        private void HandleCombatStart()
        {
            if (m_alphaControl != null)
            {
                if (m_health != null)
                {
                    if (m_health.IsTargetable())
                    {
                        CacheAlphaControl(false);
                        m_alphaControl.EnableOcclusion(true);
                    }
                }
            }
        }

        /// <summary>
        /// Party members drop their PreparingToAct behaviors, and other characters turn occlusion
        /// off. Then attack alternation, holds, firearm ammo and damage tracking are reset.
        /// </summary>
        private void HandleCombatEnd()
        {
            if (m_partyMember != null)
            {
                PopAllBehaviorsOfType(GameData.AIBehaviorType.PreparingToAct);
            }
            else if (m_alphaControl != null)
            {
                m_alphaControl.EnableOcclusion(false);
            }

            m_previousAttack = null;
            ResetHoldTimer();
            ReloadFirearms(this.gameObject);
            CLearTargetTracking();
        }
        #endregion

        /// <summary>
        /// Reloads each firearm in every weapon set of the object's current equipment, both primary
        /// and secondary.
        /// </summary>
        public static void ReloadFirearms(GameObject owner)
        {
            if (owner == null)
            {
                return;
            }

            Equipment equipment = owner.GetComponent<Equipment>();
            if (equipment != null)
            {
                EquipmentSet equippedItems = equipment.CurrentItems;
                if (equippedItems != null)
                {
                    for (int i = 0; i < equippedItems.WeaponSets.Length; ++i)
                    {
                        WeaponSet ws = equippedItems.WeaponSets[i];
                        if (ws.PrimaryWeapon != null)
                        {
                            AttackFirearm firearm = ws.PrimaryWeapon.Attack as AttackFirearm;
                            if (firearm != null)
                            {
                                firearm.Reload();
                            }
                        }

                        if (ws.SecondaryWeapon != null)
                        {
                            AttackFirearm firearm = ws.SecondaryWeapon.Attack as AttackFirearm;
                            if (firearm != null)
                            {
                                firearm.Reload();
                            }
                        }
                    }
                }
            }
        }

        #region Tether

        public Vector3 RetreatPosition
        {
            get { return m_retreatPosition; }
        }

        /// <summary>
        /// Init and TeleportSummonedCreatures set this. Leaving it at Vector3.zero blocks
        /// tethering.
        /// </summary>
        public void RecordRetreatPosition(Vector3 position)
        {
            m_retreatPosition = position;
        }

        /// <summary>
        /// Tethering needs IsTethered, a recorded retreat position and a character that is not a
        /// party member.
        /// </summary>
        public bool CanBeTethered()
        {
            if (IsTethered == false)
            {
                return false;
            }

            if (m_retreatPosition.sqrMagnitude < float.Epsilon)
            {
                return false;
            }

            if (m_partyMember != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for WorldMapAIController instances; the Tethered field is not consulted.
        /// </summary>
        public bool IsTethered
        {
            get { return this is WorldMapAIController; }
        }

        private float TetherDistanceSq
        {
            get { return TetherDistance * TetherDistance; }
        }

        /// <summary>
        /// Decides whether a faster or equally fast hostile target is luring this character away.
        /// Beyond the tether radius, a target counts unless it is closer than the far minimum.
        /// Inside the radius, it counts only when the character is past about a third of the
        /// squared radius from its retreat point and the target is not within the near minimum.
        /// </summary>
        public bool IsBeingKited()
        {
            if (CanBeTethered() == false)
            {
                return false;
            }

            GameObject currentTarget = CurrentTarget;
            if (currentTarget == null)
            {
                return false;
            }

            AIController controller = currentTarget.GetComponent<AIController>();
            if (controller == null)
            {
                return false;
            }

            if (m_faction != null)
            {
                if (m_faction.IsHostile(controller.m_faction) == false)
                {
                    return false;
                }
            }

            if (controller.Mover.IsMoving == false)
            {
                return false;
            }

            if (Mover != null && controller.Mover != null)
            {
                if (Mover.DesiredSpeed > controller.Mover.DesiredSpeed)
                {
                    return false;
                }
            }

            float distSq = Onyx.Math.Distance2DSquared(this.transform.position, controller.transform.position);
            float retreatDistSq = Onyx.Math.Distance2DSquared(this.transform.position, m_retreatPosition);

            if (retreatDistSq > TetherDistanceSq)
            {
                // Ignore if far away and outside of kite range
                if (distSq < GameData.GlobalGameSettingsGameData.Instance.AISettingsComponent.KiteTargetFarMinimumDistanceSq)
                {
                    return false;
                }
            }
            else
            {
                // Ignore if close range and inside of kite range
                if (retreatDistSq < TetherDistanceSq * 0.33f)
                {
                    return false;
                }

                if (distSq < GameData.GlobalGameSettingsGameData.Instance.AISettingsComponent.KiteTargetNearMinimumDistanceSq)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the current target's faction to the ignore list for the configured duration. Adding
        /// the same faction twice creates two entries.
        /// </summary>
        public void AddCurrentTargetToKiteIgnoreList()
        {
            GameObject currentTarget = CurrentTarget;
            if (currentTarget == null)
            {
                return;
            }

            Faction faction = currentTarget.GetComponent<Faction>();
            if (faction == null)
            {
                return;
            }

            m_kiteTargets.Add(new KiteTarget(faction));
        }

        /// <summary>
        /// Computes the squared 2D distance to the target and defers to the precomputed version.
        /// </summary>
        public bool IsInTetherRange(Faction target)
        {
            float distSq = Onyx.Math.Distance2DSquared(this.transform.position, target.transform.position);
            return IsInTetherRangePrecomputed(target, distSq);
        }

        // We want to precompute the DistanceSq for IsInTetherRange for performance when iterating through all characters multiple times.
        public bool IsInTetherRangePrecomputed(Faction target, float distanceToTargetSq)
        {
            if (IsInKiteIgnoreList(target))
            {
                return false;
            }

            float retreatDistSq = Onyx.Math.Distance2DSquared(target.transform.position, RetreatPosition);
            if (retreatDistSq > TetherDistanceSq && distanceToTargetSq > GameData.GlobalGameSettingsGameData.Instance.AISettingsComponent.KiteTargetFarMinimumDistanceSq)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Linear scan of the kite-ignore list, comparing faction references.
        /// </summary>
        private bool IsInKiteIgnoreList(Faction target)
        {
            if (m_kiteTargets.Count > 0)
            {
                for (int i = 0; i < m_kiteTargets.Count; ++i)
                {
                    if (m_kiteTargets[i].Target == target)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Encounters
        public void SetParentEncounter(Encounter encounter)
        {
            m_parentEncounter = encounter;
        }

        /// <summary>
        /// Sets the must-die flag once, by the first rule that applies: the parent encounter
        /// decides, then CombatEndsOnDeath, then hostility to the player under an enabled no-flee
        /// challenge while not dominated. It does nothing if the flag is already set.
        /// </summary>
        public void UpdateMustDieForCombatToEnd()
        {
            if (m_mustDieForCombatToEnd)
            {
                return;
            }

            if (m_parentEncounter != null)
            {
                m_parentEncounter.SetMustDieForCombatToEndFlags();
            }
            else if (CombatEndsOnDeath)
            {
                MustDieForCombatToEnd = true;
            }
            else if (Faction.GetRelationshipToPlayer() == GameData.Relationship.Hostile && this.Faction.IsDominated == false && GameData.GodChallengeGameData.AnyEnabledChallenge(GameData.GodChallengeGameData.CannotFleeCombatPredicate))
            {
                MustDieForCombatToEnd = true;
            }
        }

        /// <summary>
        /// Sets the field directly on each direct summon, so the setter is not run and the summons'
        /// own summons are not marked.
        /// </summary>
        private void MarkSummonsMustDieForCombatToEnd()
        {
            for (int i = 0; i < m_summonedCreatures.Count; ++i)
            {
                AIController summoned = ComponentUtils.GetComponent<AIController>(m_summonedCreatures[i]);
                if (summoned != null)
                {
                    summoned.m_mustDieForCombatToEnd = true;
                }
            }
        }

        public bool MustDieForCombatToEnd
        {
            get { return m_mustDieForCombatToEnd; }
            // Only setting true spreads to summons; setting false leaves the summons' flags as
            // they are.
            set
            {
                m_mustDieForCombatToEnd = value;
                if (m_mustDieForCombatToEnd)
                {
                    MarkSummonsMustDieForCombatToEnd();
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears reactions and animation state for a cutscene. A playing non-idle animation is
        /// interrupted unless the character is emerging.
        /// </summary>
        public void InterruptAnimationForCutscene()
        {
            if (m_animController != null)
            {
                m_animController.PlayReaction(GameData.ReactionType.None);
                m_animController.ClearReactions();

                if (m_animController.IsPlayingIdle == false && GetCurrentBehaviorType() != GameData.AIBehaviorType.Emerge)
                {
                    m_animController.Interrupt();
                }

                m_animController.Loop = false;
                m_animController.ClearAnimationTypes();
                m_animController.ClearCurrentAnimation();
            }
        }

        /// <summary>
        /// Invisible when the desired AI alpha is effectively zero or the stats report
        /// invisibility.
        /// </summary>
        public bool IsInvisible
        {
            get
            {
                if (m_desiredAlpha <= float.Epsilon)
                {
                    return true;
                }

                if (m_characterStats != null && m_characterStats.IsInvisible())
                {
                    return true;
                }

                return false;
            }
        }

        public bool IgnoreAsCutsceneObstacle
        {
            get { return m_ignoreAsCutsceneObstacle; }
            set { m_ignoreAsCutsceneObstacle = value; }
        }

        public bool IsBusy
        {
            get { return m_isBusy; }
            set { m_isBusy = value; }
        }

        public bool AvailableAction
        {
            get
            {
                return m_availableAction;
            }
            // For a controllable active party member with unlimited actions on, any value becomes
            // true. The turn-end check runs after every set.
            set
            {
                if (TacticalModeManager.Instance.UnlimitedActions && PartyManager.Instance.IsActivePartyMember(m_partyMember) && m_partyMember.IsControllable)
                {
                    m_availableAction = true;
                }
                else
                {
                    m_availableAction = value;
                }

                CheckEndTurn();
            }
        }

        public float AvailableMovement
        {
            get
            {
                return m_availableMovement;
            }
            set
            {
                // With unlimited movement, only raises are kept. For example, 6 seconds of
                // movement followed by a set to 2 stays at 6.
                if (TacticalModeManager.Instance.UnlimitedMovement && PartyManager.Instance.IsActivePartyMember(m_partyMember) && m_partyMember.IsControllable)
                {
                    m_availableMovement = Mathf.Max(m_availableMovement, value);
                }
                else
                {
                    m_availableMovement = value;
                }

                CheckEndTurn();
            }
        }

        /// <summary>
        /// Seconds of movement times current desired speed. For example, 3 seconds at speed 4
        /// allows 12 units. It recalculates the speed first.
        /// </summary>
        public float AvailableMoveDistance
        {
            get
            {
                this.Mover.CalculateDesiredSpeed();
                return AvailableMovement * this.Mover.DesiredSpeed;
            }
        }

        public float CachedAvailableMoveDistance { get; private set; }

        /// <summary>
        /// Stores the current value in CachedAvailableMoveDistance for later reads.
        /// </summary>
        public void CacheAvailableMoveDistance()
        {
            CachedAvailableMoveDistance = AvailableMoveDistance;
        }

        public float ProjectedMoveDistance { get { return this.Mover.PathDistance; } }       

        /// <summary>
        /// Refills the action and movement for the round, announces the turn, advances effect time
        /// by one round and lets the behavior stack start its turn.
        /// </summary>
        private void BeginTurn()
        {
            AvailableAction = true;
            AvailableMovement = TacticalModeManager.MovementTimePerRound;

            OnTurnStart.Trigger(this);

            OnTimeElapsedMethod(Onyx.TimeType.EffectTime, TacticalModeManager.EffectTimePerRound);

            BehaviorStack.OnTurnStart();
        }

        private void EndTurn()
        {
            OnTurnEnd.Trigger(this);
        }

        /// <summary>
        /// Characters that are not controllable party members pass at once with a forced pass, and
        /// the method reports whether it did.
        /// </summary>
        public bool PassTurnIfNPC()
        {
            if (PartyManager.IsControllablePartyMember(this.PartyMember) == false)
            {
                PassTurn(Game.TacticalMode.PassTurnStyle.Forced);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goes through both setters. For an NPC, or with AutoPassTurns on, clearing
        /// AvailableAction already calls FinishTurn with Forced before the explicit call below.
        /// </summary>
        public void PassTurn(Game.TacticalMode.PassTurnStyle style)
        {
            AvailableAction = false;
            AvailableMovement = 0.0f;

            TacticalModeManager.Instance.FinishTurn(this, style);
        }

        /// <summary>
        /// Writes the fields directly, so no turn-end check or FinishTurn call happens.
        /// </summary>
        public void PassTurnNoCallback()
        {
            m_availableAction = false;
            m_availableMovement = 0.0f;
        }

        /// <summary>
        /// Once the action is spent, NPCs, or anyone when AutoPassTurns is on, finish the turn.
        /// Unspent movement does not keep the turn open.
        /// </summary>
        private void CheckEndTurn()
        {
            if (m_availableAction == false)
            {
                if (PartyManager.IsControllablePartyMember(this.PartyMember) == false || TacticalModeManager.Instance.AutoPassTurns == true)
                {
                    TacticalModeManager.Instance.FinishTurn(this, Game.TacticalMode.PassTurnStyle.Forced);
                }
            }
        }

        #endregion

        #region Getters
        // Components
        public CharacterStats CharacterStats { get { return m_characterStats; } }
        public PartyMember PartyMember { get { return m_partyMember; } }
        public Faction Faction { get { return m_faction; } }
        public Equipment Equipment { get { return m_equipment; } }

        public AISchedule AISchedule { get { return m_aiSchedule; } }
        public AITownieSchedule AITownieSchedule { get { return m_aiTownieSchedule; } }
        public Dictionary<System.Guid, Game.AI.ActionCooldown[]> Cooldowns { get { return m_cooldowns; } }

        public bool IsFogVisible { get { return m_isFogVisible; } }
        public float DesiredAlpha { get { return m_desiredAlpha; } }
        /// <summary>
        /// True once the countdown has reached zero. It stays true until
        /// ResetPrimaryAttackReevaluationTimer is called.
        /// </summary>
        public bool IsTimeToReevaluatePrimaryAttack { get { return m_primaryAttackReevaluationTimer <= 0f; } }

        public AIController GrappleTarget { get; set; }

        public bool InCutscene
        {
            get { return m_inCutscene; }
            set { m_inCutscene = value; }
        }

        /// <summary>
        /// True in either a cast intro state or a grapple intro state.
        /// </summary>
        public bool InCastIntro
        {
            get
            {
                return BehaviorStack.CurrentBehavior != null && (BehaviorStack.CurrentBehavior.CurrentState is CastIntroState || BehaviorStack.CurrentBehavior.CurrentState is GrappleIntroState);
            }
        }

        public bool HideStealthViewElements { get; set; }

        public int TacticalTurnEventCount { get; set; }

        /// <summary>
        /// Counts tactical turn events; any count above zero means tactical combat.
        /// </summary>
        public bool IsInTacticalCombat { get { return TacticalTurnEventCount > 0; } }

        public bool IsLurking
        {
            get
            {
                // True only when the current state of the current behavior is an EmergeLurkState.
                return BehaviorStack != null && BehaviorStack.CurrentBehavior != null && BehaviorStack.CurrentBehavior.CurrentState is EmergeLurkState;
            }
        }

        /// <summary>
        /// Holding covers both an active hold and the timer that runs after it is released.
        /// </summary>
        public bool IsHoldingPosition { get { return m_holdMove || m_holdTimer > 0f; } }

        public bool IsTownie { get { return m_townie != null; } }
        public bool IsTownieReacting { get { return m_townie != null && m_townie.IsReacting; } }
        /// <summary>
        /// The Pet default behavior counts, as does a summon of type Pet or CombatPet.
        /// </summary>
        public virtual bool IsPet
        {
            get
            {
                if (this.AIBehavior == AIBehaviorManager.DefaultAIBehaviorType.Pet)
                {
                    return true;
                }
                else if (this.SummonedCharacter != null)
                {
                    return this.SummonedCharacter.SummonType == Game.GameData.AISummonType.Pet || this.SummonedCharacter.SummonType == Game.GameData.AISummonType.CombatPet;
                }

                return false;
            }
        }
        /// <summary>
        /// Only CombatPet summons can be targeted.
        /// </summary>
        public virtual bool IsTargettablePet
        {
            get
            {
                if (this.SummonedCharacter != null)
                {
                    return this.SummonedCharacter.SummonType == Game.GameData.AISummonType.CombatPet;
                }

                return false;
            }
        }

        public GameObject HighestDamageInflictor { get { return m_highestDamageInflictor; } }

        /// <summary>
        /// True when only one behavior is on the stack, which is the default one.
        /// </summary>
        public bool IsExecutingDefaultBehavior { get { return BehaviorStack.BehaviorCount == 1; } }

        #region Mover Related
        // Mover
        public Mover Mover
        {
            // Adds a Mover when none exists, so this never returns null.
            get
            {
                if (m_mover == null)
                {
                    m_mover = GetComponent<Mover>();

                    if (m_mover == null)
                    {
                        m_mover = ResourceManager.AddComponent<Mover>(gameObject);
                    }
                }

                return m_mover;
            }
        }
        #endregion
        // Health
        public Health Health { get { return m_health; } }
        #endregion

        #region Behavior Methods
        /// <summary>
        /// None for an empty stack. The cast assumes every behavior's data component is an
        /// AIBehaviorDataComponent.
        /// </summary>
        public Game.GameData.AIBehaviorType GetCurrentBehaviorType()
        {
            if (BehaviorStack.CurrentBehavior == null)
            {
                return GameData.AIBehaviorType.None;
            }
            else
            {
                return (BehaviorStack.CurrentBehavior.AIBehaviorData.Component as GameData.AIBehaviorDataComponent).BehaviorType;
            }
        }

        /// <summary>
        /// Searches from the top down, including index 0, and returns the topmost behavior of that
        /// type or null.
        /// </summary>
        public AIBehavior GetBehavior(GameData.AIBehaviorType behaviorType)
        {
            for (int i = BehaviorStack.BehaviorCount - 1; i >= 0; --i)
            {
                Onyx.AIBehavior behavior = BehaviorStack.GetBehavior(i);

                if ((behavior.AIBehaviorData.Component as GameData.AIBehaviorDataComponent).BehaviorType == behaviorType)
                {
                    return behavior;
                }
            }

            return null;
        }

        /// <summary>
        /// Prefers the sub-behavior of the current state, falling back to the current behavior.
        /// </summary>
        public Onyx.AIBehavior GetCurrentBehaviorOrSubBehavior()
        {
            Onyx.AIBehavior prev = BehaviorStack.CurrentBehavior;

            if (prev == null)
            {
                return null;
            }

            if (prev.CurrentState != null && prev.CurrentState.SubBehavior != null)
            {
                return prev.CurrentState.SubBehavior;
            }

            return prev;
        }

        public bool CancelAndLoseCurrentAction(bool isInterrupt)
        {
            GenericAbility interruptedAbility;
            return CancelAndLoseCurrentAction(isInterrupt, out interruptedAbility);
        }

        /// <summary>
        /// Cancels a current Attack, Cast, ConsumePotion or Grapple: marks the action finished,
        /// pops the behavior and shows both weapon slots again. When interrupted, an unfinished
        /// cast or an untriggered potion still spends its resources, and the ability is returned.
        /// </summary>
        public bool CancelAndLoseCurrentAction(bool isInterrupt, out GenericAbility interruptedAbility)
        {
            GameData.AIBehaviorType behaviorType = GetCurrentBehaviorType();
            if (behaviorType == GameData.AIBehaviorType.Attack || behaviorType == GameData.AIBehaviorType.Cast || behaviorType == GameData.AIBehaviorType.ConsumePotion ||
                behaviorType == GameData.AIBehaviorType.Grapple)
            {
                interruptedAbility = null;
                ActionParams cachedParams = BehaviorStack.CurrentBehavior.AIParams as ActionParams;
                if (cachedParams != null)
                {
                    if (behaviorType == GameData.AIBehaviorType.Cast)
                    {
                        CastAction castAction = cachedParams.CurrentAction as CastAction;
                        if (castAction != null && castAction.Ability != null && !castAction.IsActionFinished)
                        {
                            if (isInterrupt)
                            {
                                castAction.Ability.ConsumeResources();
                                interruptedAbility = castAction.Ability;
                            }
                        }
                    }
                    else if (behaviorType == GameData.AIBehaviorType.ConsumePotion)
                    {
                        ConsumeItemAction consumeItemAction = cachedParams.CurrentAction as ConsumeItemAction;
                        if (consumeItemAction != null && consumeItemAction.Ability != null && !consumeItemAction.IsAbilityTriggered)
                        {
                            if (isInterrupt)
                            {
                                consumeItemAction.Ability.ConsumeResources();
                                interruptedAbility = consumeItemAction.Ability;
                            }
                        }
                    }
                    // Kill the action
                    cachedParams.CurrentAction.IsActionFinished = true;
                }

                BehaviorStack.PopCurrentBehavior();

                Equipment equipment = GetComponent<Equipment>();
                if (equipment != null)
                {
                    equipment.ShowSlot(GameData.EquipmentSlot.PrimaryWeapon);
                    equipment.ShowSlot(GameData.EquipmentSlot.SecondaryWeapon);
                }

                return true;
            }

            interruptedAbility = null;
            return false;
        }

        /// <summary>
        /// Pops a current grapple and interrupts the animation, returning true only if there was
        /// one.
        /// </summary>
        public bool CancelGrappleBehavior()
        {
            if (GetCurrentBehaviorType() == GameData.AIBehaviorType.Grapple)
            {
                BehaviorStack.PopCurrentBehavior();

                m_animController.Interrupt();
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the current Attack or Cast uses a normal attack.
        /// </summary>
        public bool IsCurrentBehaviorUsingWeapon()
        {
            GameData.AIBehaviorType behaviorType = GetCurrentBehaviorType();
            if (behaviorType == GameData.AIBehaviorType.Attack || behaviorType == GameData.AIBehaviorType.Cast)
            {
                ActionParams cachedParams = BehaviorStack.CurrentBehavior.AIParams as ActionParams;
                if (cachedParams != null && cachedParams.CurrentAction != null && cachedParams.CurrentAction.Attack != null)
                {
                    return cachedParams.CurrentAction.Attack.IsNormalAttack;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks from the top down to index 1, so popping does not shift entries still to be
        /// checked, and the bottom behavior is never popped.
        /// </summary>
        public void PopAllBehaviorsOfType(GameData.AIBehaviorType type)
        {
            for (int i = BehaviorStack.BehaviorCount - 1; i > 0; --i)
            {
                Onyx.AIBehavior behavior = BehaviorStack.GetBehavior(i);
                GameData.AIBehaviorType behaviorType = (behavior.AIBehaviorData.Component as GameData.AIBehaviorDataComponent).BehaviorType;
                if (behaviorType == type)
                {
                    BehaviorStack.PopBehavior(behavior);
                }
            }
        }

        public void SafePopAllBehaviors(bool force = true)
        {
            // Remove pretty much all pending behaviors, something is super critical overriding
            // DO NOT USE UNLESS YOU'RE BEING CAREFUL
            BehaviorStack.ClearQueuedBehaviors(force);

            AIBehavior current = BehaviorStack.CurrentBehavior;

            // If there is no behavior or we have low priority on going do nothing
            if (current != null && current.Priority < 3 && GetCurrentBehaviorType() != GameData.AIBehaviorType.Standup)
            {
                if (force || current.CanBeCancelledByUser)
                {
                    BehaviorStack.PopAllBehaviors();
                }
            }

            m_delayedCombatParams.Reset();
        }
        #endregion

        #region Debug Methods
        /// <summary>
        /// Static, so changing it affects every controller's debug drawing.
        /// </summary>
        public static AIController.DebugMode DebuggingMode
        {
            get { return m_debugMode; }
            set { m_debugMode = value; }
        }

        public override bool UsesOnyxGUI
        {
            get { return Onyx.OnyxBehaviorManagerBase.DebugOnyxGUI; }
        }

        /// <summary>
        /// Draws debug overlays: engagement arrows, shout and stealth ranges for characters that
        /// are visible or near the party, and a text panel of behavior and stack for characters
        /// under the mouse or for all.
        /// </summary>
        protected override void OnyxGUI()
        {
            base.OnyxGUI();

            if (DebugEngagement)
            {
                DrawEngagementDebug();
            }

            // If its not visible or close to party members
            if (m_debugMode == AIController.DebugMode.Shout || Stealth.DebuggingStealth)
            {
                bool shouldShow = IsFogVisible;

                if (shouldShow == false)
                {
                    float distSq = GameUtilities.NearestPlayerSquaredDist(transform.position);
                    float visionDistance = this.PerceptionDistance;
                    // Also shown within three times the perception range. For example, perception
                    // 5 shows icons up to 15 units away (225 squared).
                    if (distSq < (visionDistance * visionDistance) * 3 * 3)   // Within 3x range, show icons
                    {
                        shouldShow = true;
                    }
                }

                if (shouldShow)
                {
                    Camera mainCamera = Onyx.OnyxMainCamera.MainCamera;

                    if (m_debugMode == AIController.DebugMode.Shout && m_debugShoutTimer > 0f)
                    {
                        GUI.color = m_debugShoutOrigin ? new Color(1f, 0.5f, 0f) : new Color(1f, 0.8f, 0.5f);

                        // Draw range circle
                        GUIHelper.DrawCircle(this.transform.position, this.ShoutRange, GUI.color);

                        Vector3 position = transform.position;
                        Vector3 screenPosition = transform.position;

                        GUIHelper.DrawArrow(new Vector3(position.x - 0.5f, position.y, position.z - 0.5f), position, GUI.color);
                        screenPosition = mainCamera.WorldToScreenPoint(screenPosition);
                        screenPosition.y = mainCamera.pixelHeight - screenPosition.y;
                        GUI.Label(new Rect(screenPosition.x, screenPosition.y, Screen.width, Screen.height), m_debugShoutOrigin ? "Shout" : "Shout Relay");

                        GUI.color = Color.white;
                    }

                    if (Stealth.DebuggingStealth)
                    {
                        GUIHelper.DrawCircle(this.transform.position, StealthedCharacterHearingDistance, Color.magenta);
                        GUIHelper.DrawCircle(this.transform.position, PerceptionDistance, Color.yellow);
                        GUIHelper.DrawTargetingCone(this.transform.position, this.transform.forward, StealthedCharacterVisionDistance, StealthedCharacterVisionAngle, Color.blue);
                    }
                }

            }

            bool shouldShowDebugText = m_debugMode == AIController.DebugMode.All ||
                        (m_debugMode == AIController.DebugMode.MouseOver && GameCursor.ObjectUnderCursor == this.gameObject);

            if (shouldShowDebugText && BehaviorStack != null && BehaviorStack.CurrentBehavior != null)
            {
                Camera mainCamera = Onyx.OnyxMainCamera.MainCamera;

                Vector3 position = transform.position;
                position.y += 2.5f;
                position = mainCamera.WorldToScreenPoint(position);

                // Skip characters far outside of the screen
                if (position.x < -mainCamera.pixelWidth || position.x > 2 * mainCamera.pixelWidth || position.y < -mainCamera.pixelHeight || position.y > 2 * mainCamera.pixelHeight)
                {
                    return;
                }

                string nameText = this.name;
                if (IsFighting)
                {
                    nameText += "\nIn Combat";
                    for (int i = 0; i < DecisionTrees.Count; ++i)
                    {
                        nameText = nameText + ", " + DecisionTrees[i].DebugName;
                    }
                }

                string behaviorText = BehaviorStack.CurrentBehavior.GetDebugText();
                string stateText = string.Empty;
                string stackText = BehaviorStack.GetDebugText();
                // Splits the stack's debug text at its first line break into a header and a body;
                // the text must contain a line break.
                string stackHeader = stackText.Substring(0, stackText.IndexOf('\n'));
                string stackBody = stackText.Substring(stackText.IndexOf('\n'));
                if (BehaviorStack.CurrentBehavior.CurrentState != null)
                {
                    stateText = BehaviorStack.CurrentBehavior.CurrentState.GetDebugText();
                }

                const float width = 200f;
                float height2 = 0;

                GUIStyle gstyle = new GUIStyle(GUI.skin.label);
                gstyle.wordWrap = false;
                gstyle.padding = new RectOffset(0, 0, 1, 1);
                gstyle.normal.textColor = Color.white;
                gstyle.fontSize = 10;

                Vector2 screenPos = position;
                gstyle.alignment = TextAnchor.UpperCenter;
                gstyle.fontStyle = FontStyle.Bold;
                Vector2 nameLabelSize = gstyle.CalcSize(new GUIContent(nameText));
                Vector2 headerPos = screenPos - new Vector2(width / 2f, nameLabelSize.y);

                gstyle.alignment = TextAnchor.UpperLeft;
                Vector2 headerLabelSize = gstyle.CalcSize(new GUIContent(stackHeader));
                headerLabelSize.x = width * 0.4f;
                Vector2 behaviorPos = new Vector2(screenPos.x - (0.1f * width), headerPos.y);
                Vector2 behaviorLabelSize = gstyle.CalcSize(new GUIContent(behaviorText));
                Vector2 statePos = behaviorPos - new Vector2(0, behaviorLabelSize.y + 4.0f);

                Vector2 stateLabelSize = gstyle.CalcSize(new GUIContent(stateText));

                height2 = Mathf.Max(height2, position.y - (statePos.y - stateLabelSize.y));

                Vector2 stackPos = new Vector2(headerPos.x, position.y - height2 + 10f);
                gstyle.fontStyle = FontStyle.Normal;
                Vector2 stackLabelSize = gstyle.CalcSize(new GUIContent(stackBody));
                height2 = Mathf.Max(height2, position.y - (stackPos.y - stackLabelSize.y));

                // Depth grows with the squared distance to the camera, so nearer panels draw over
                // farther ones.
                GUI.depth = (int)(100000f * (this.transform.position - mainCamera.transform.position).sqrMagnitude);

                // Draw a little box background
                GUI.Box(new Rect(position.x - width / 2f, mainCamera.pixelHeight - position.y, width, height2), string.Empty);

                gstyle.alignment = TextAnchor.UpperCenter;
                gstyle.fontStyle = FontStyle.Bold;
                DrawLabel(nameText, screenPos, nameLabelSize, gstyle, mainCamera);

                gstyle.alignment = TextAnchor.UpperLeft;

                DrawLabel(stackHeader, headerPos, headerLabelSize, gstyle, mainCamera);
                gstyle.fontStyle = FontStyle.Normal;
                DrawLabel(stackBody, stackPos, stackLabelSize, gstyle, mainCamera);
                DrawLabel(behaviorText, behaviorPos, behaviorLabelSize, gstyle, mainCamera);
                DrawLabel(stateText, statePos, stateLabelSize, gstyle, mainCamera);
            }
        }

        /// <summary>
        /// Converts from screen coordinates, where y grows upwards, to GUI coordinates, where y
        /// grows downwards, and centers the label when the style is centered.
        /// </summary>
        private void DrawLabel(string text, Vector2 position, Vector2 size, GUIStyle guiStyle, Camera mainCamera)
        {
            if (guiStyle.alignment == TextAnchor.UpperCenter)
            {
                position.x = position.x - size.x / 2.0f;
            }

            GUI.Label(new Rect(position.x, mainCamera.pixelHeight - position.y, size.x, size.y), text, guiStyle);
        }

        /// <summary>
        /// In the editor, shows the facing line, the perception radius (only with CharacterStats)
        /// and the shout radius.
        /// </summary>
        protected virtual void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, transform.position + (transform.forward));

            if (m_characterStats != null)
            {
                Gizmos.color = Color.white;
                GUIHelper.GizmoDrawCircle(transform.position, this.PerceptionDistance);
            }

            Gizmos.color = Color.red;
            GUIHelper.GizmoDrawCircle(transform.position, this.ShoutRange);
        }
        #endregion

        #region Dataobject interaction
        /// <summary>
        /// Adds the data of every referenced tree; references are not checked for empty here.
        /// </summary>
        public void GetDataObjects(List<OEIFormats.IDataObject> dataObjects)
        {
            for (int i = 0; i < m_decisionTreeReferences.Length; ++i)
            {
                dataObjects.Add(m_decisionTreeReferences[i].Data);
            }
        }

        /// <summary>
        /// Editor helper that collects the IDs of this component's valid tree references, after
        /// binding each to its base reference, followed by the character stats tree IDs.
        /// </summary>
        public Guid[] Editor_GetDecisionTreeGuids()
        {
            List<Guid> list = new List<Guid>();
            if (m_decisionTreeReferences.Length != 0)
            {
                for (int i = 0; i < m_decisionTreeReferences.Length; ++i)
                {
                    if (Onyx.DataReference.IsNullOrEmpty(m_decisionTreeReferences[i]) == false)
                    {
                        m_decisionTreeReferences[i].AssignBaseReference();
                        list.Add(m_decisionTreeReferences[i].ID);
                    }
                }
            }

            CharacterStats cs = GetComponent<CharacterStats>();

            if (cs != null)
            {
                System.Guid[] csGuids = cs.Editor_GetDecisionTreeGuids();

                if (csGuids != null)
                {
                    list.AddRange(csGuids);
                }
            }

            return list.ToArray();
        }
        #endregion

        #region Faction Relationship Methods

        /// <summary>
        /// Enemies this character engages.
        /// </summary>
        public ReadOnlyCollection<AIController> EngagedEnemies
        {
            get
            {
                if (m_engagedEnemiesReadOnly == null)
                {
                    m_engagedEnemiesReadOnly = new ReadOnlyCollection<AIController>(m_engagedEnemies);
                }

                return m_engagedEnemiesReadOnly;
            }
        }

        /// <summary>
        /// Characters engaging this one.
        /// </summary>
        public ReadOnlyCollection<AIController> EngagedBy
        {
            get
            {
                if (m_engagedByReadOnly == null)
                {
                    m_engagedByReadOnly = new ReadOnlyCollection<AIController>(m_engagedBy);
                }

                return m_engagedByReadOnly;
            }
        }

        public ReadOnlyCollection<AIController> ThreatenedEnemies
        {
            get
            {
                if (m_threatenedEnemiesReadOnly == null)
                {
                    m_threatenedEnemiesReadOnly = new ReadOnlyCollection<AIController>(m_threatenedEnemies);
                }

                return m_threatenedEnemiesReadOnly;
            }
        }

        public ReadOnlyCollection<AIController> ThreatenedBy
        {
            get
            {
                if (m_threatenedByReadOnly == null)
                {
                    m_threatenedByReadOnly = new ReadOnlyCollection<AIController>(m_threatenedBy);
                }

                return m_threatenedByReadOnly;
            }
        }

        /// <summary>
        /// Disabling threat also disables engagement.
        /// </summary>
        public bool EngagementDisabled
        {
            get { return m_engagementDisabled || ThreatDisabled; }
            set { m_engagementDisabled = value; }
        }

        public bool ThreatDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// Records an enemy and the time since it was disengaged. CheckForInvalidEngagements adds
        /// to WaitDuration each frame.
        /// </summary>
        protected class DisengagementTracker
        {
            public DisengagementTracker(AIController enemy)
            {
                Enemy = enemy;
                WaitDuration = 0f;
            }

            public AIController Enemy;
            public float WaitDuration;
        }

        /// <summary>
        /// Drops threats against enemies that can no longer be targeted, and releases incoming
        /// threat and engagement from enemies whose behavior no longer allows outgoing threat.
        /// </summary>
        private void DisengageUntargetable()
        {
            for (int index = m_threatenedEnemies.Count - 1; index >= 0; --index)
            {
                if (!IsTargetable(m_threatenedEnemies[index]))
                {
                    CancelThreat(m_threatenedEnemies[index]);
                }
            }

            for (int index = m_threatenedBy.Count - 1; index >= 0; --index)
            {
                AIController controller = m_threatenedBy[index];
                if (controller != null && !controller.AllowOutgoingThreat())
                {
                    NotifyEnemyBreaksThreat(controller);
                    NotifyEnemyBreaksEngagement(controller);
                }
            }
        }

        /// <summary>
        /// Removes destroyed entries from all four lists, breaks invalid threats and ages the
        /// disengagement trackers.
        /// </summary>
        protected void CheckForInvalidEngagements()
        {
            Onyx.UnityObjectUtilities.RemoveAllNull(m_engagedEnemies);
            Onyx.UnityObjectUtilities.RemoveAllNull(m_engagedBy);
            Onyx.UnityObjectUtilities.RemoveAllNull(m_threatenedEnemies);
            Onyx.UnityObjectUtilities.RemoveAllNull(m_threatenedBy);

            DisengageUntargetable();

            for (int index = 0; index < m_disengagementTrackers.Count; ++index)
            {
                DisengagementTracker tracker = m_disengagementTrackers[index];
                tracker.WaitDuration += Time.deltaTime;
            }
        }

        /// <summary>
        /// Being pushed back, dead, unconscious or grabbed stops others from threatening this
        /// character.
        /// </summary>
        private bool AllowIncomingThreat()
        {
            switch (GetCurrentBehaviorType())
            {
                case GameData.AIBehaviorType.PushedBack:
                case GameData.AIBehaviorType.Dead:
                case GameData.AIBehaviorType.Unconscious:
                case GameData.AIBehaviorType.Grabbed:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Disabling states stop this character from threatening others, and so does using an
        /// object while in its in-use state.
        /// </summary>
        private bool AllowOutgoingThreat()
        {
            switch (GetCurrentBehaviorType())
            {
                case GameData.AIBehaviorType.Stunned:
                case GameData.AIBehaviorType.PushedBack:
                case GameData.AIBehaviorType.Paralyzed:
                case GameData.AIBehaviorType.Terrified:
                case GameData.AIBehaviorType.KnockedDown:
                case GameData.AIBehaviorType.Dead:
                case GameData.AIBehaviorType.Unconscious:
                case GameData.AIBehaviorType.Launched:
                case GameData.AIBehaviorType.Grabbed:
                    return false;
            }

            Onyx.AIBehavior aiBehavior = BehaviorStack.CurrentBehavior;
            if (GetCurrentBehaviorType() == GameData.AIBehaviorType.UseObject && aiBehavior.CurrentState is Game.AI.InUseState)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the melee engagement pass each unpaused frame. It breaks threats the current state
        /// forbids, prunes trackers, reviews existing threats, threatens and engages the current
        /// target, fills free engagement slots nearby while fighting, and trims any excess over the
        /// limit.
        /// </summary>
        public void UpdateEngagement(AttackBase attack)
        {
            if (GameState.Paused)
            {
                return;
            }

            if (AllowIncomingThreat() == false)
            {
                BreakIncomingThreats();
            }

            if (AllowOutgoingThreat() == false)
            {
                BreakOutgoingThreats();
                return;
            }

            if (attack is AttackMelee == false)
            {
                return;
            }

            if (m_faction == null)
            {
                return;
            }

            // This is done here instead of in state changes because
            // certain AI behavior changes are not guaranteed to trigger the states involved with it.
            // For example, the Stunned status effect has no corresponding state, but is similar to
            // Terrified in the sense of it also being a higher priority than Fighting behavior.
            // As a result, if a character becomes Terrified or Stunned while you are engaged with him,
            // you will stay engaged with him until you use a different melee attack.
            for (int i = m_disengagementTrackers.Count - 1; i >= 0; --i)
            {
                // A tracker expires when its enemy becomes untargetable or the wait reaches
                // ReengagementWaitPeriod.
                if (IsTargetable(m_disengagementTrackers[i].Enemy) == false || m_disengagementTrackers[i].WaitDuration >= GameData.GlobalGameSettingsGameData.Instance.ReengagementWaitPeriod)
                {
                    m_disengagementTrackers.RemoveAt(i);
                }
            }

            GameObject target = CurrentTarget;
            // Zero when there are no stats, which later blocks all engagement through
            // CanEngageEnemy.
            m_cachedEngagementLimit = m_characterStats == null ? 0 : m_characterStats.GetEngageableEnemyCount();

            {
                IList<AIController> threatenedEnemies = ThreatenedEnemies;
                for (int i = threatenedEnemies.Count - 1; i >= 0; --i)
                {
                    AIController controller = threatenedEnemies[i];
                    if (IsTargetable(controller) == false)
                    {
                        CancelThreat(controller);
                    }
                    else if (m_mover.IsMoving && target != controller.gameObject)
                    {
                        // Moving and not our target, stop fighting them
                        CancelThreat(controller);
                    }
                    else
                    {
                        Faction otherFaction = controller.Faction;
                        if (otherFaction && !otherFaction.IsHostile(m_faction) && !m_faction.IsHostile(controller.Faction))
                        {
                            // We aren't hostile to each other anymore!
                            CancelThreat(controller);
                        }
                        else if (IsTargetBeingPushedBack(controller))
                        {
                            // They are out of combat and won't attack again
                            CancelThreat(controller);
                        }
                        else if (IsWithinThreatRange(controller, attack) == false)
                        {
                            // Check if they're still pursuing us or if we're the ones pursuing them
                            Mover otherMover = ComponentUtils.GetComponent<Mover>(controller);
                            // An enemy that moved out of range while this character stood still
                            // and was engaging it gets a disengagement attack; in every other case
                            // the threat simply ends.
                            if (otherMover.IsMoving && !m_mover.IsMoving && IsEngaging(controller))
                            {
                                DisengageEnemy(controller, attack);
                            }
                            else
                            {
                                // Both still moving or me moving away, abort!
                                CancelThreat(controller);
                            }
                        }
                    }
                }
            }

            // Threaten towards our target if applicable
            AIController targetAIController = null;
            if (target != null)
            {
                targetAIController = ComponentUtils.GetComponent<AIController>(target);
            }

            if (targetAIController != null)
            {
                // Threat comes before engagement; engagement is tried only once the target is
                // threatened.
                if (IsThreatening(targetAIController) == false)
                {
                    if (CanThreatenEnemy(targetAIController, attack))
                    {
                        ThreatenEnemy(targetAIController);
                    }
                }

                if (IsEngaging(targetAIController) == false && IsThreatening(targetAIController) == true)
                {
                    if (CanEngageEnemy(targetAIController, attack, false))
                    {
                        EngageEnemy(targetAIController);
                    }
                }
            }

            // If we're in combat, ensure we're engaging/threatening up our engagement limit
            if (IsFighting && FogOfWar.IsFullyVisible(this.transform.position) && EngagedEnemies.Count < m_cachedEngagementLimit)
            {
                RangeManager rangeManager = Onyx.SingletonBehavior<RangeManager>.Instance;

                // Searches up to this character's radius plus the largest radius plus 3 units,
                // matching the reach of IsWithinPotentialThreatRange.
                RangeManager.Data factionRange = rangeManager.GetFactionRange(this.transform.position.x, this.Mover.Radius + rangeManager.LargestRadius + 3.0f);

                for (int i = factionRange.m_start; i < factionRange.m_end && EngagedEnemies.Count < m_cachedEngagementLimit; ++i)
                {
                    Faction otherFaction = rangeManager.GetFaction(i);
                    if (otherFaction == null || otherFaction.AIController == null || otherFaction.AIController == this)
                    {
                        continue;
                    }

                    if (otherFaction != null && IsEngaging(otherFaction.AIController) == false)
                    {
                        if (CanEngageEnemy(otherFaction.AIController, attack, true))
                        {
                            EngageEnemy(otherFaction.AIController);
                        }
                    }
                }
            }

            // If we're over our engagement limit after initial calculation, which should only happen if we're attacking a new enemy
            // who has engaged us when we were already fighting a set number of enemies, drop all threatened enemies who are not within engagement range
            if (EngagedEnemies.Count > 0)
            {
                // Cancels at most one engagement per frame: the first one that is not the current
                // target, or the first one at all when the limit is zero. For example, with limit
                // 1, engaged enemies [A, T] and target T, A is dropped.
                int limit = Mathf.Max(0, m_cachedEngagementLimit);
                if (EngagedEnemies.Count > limit)
                {
                    for (int i = 0; i < EngagedEnemies.Count; ++i)
                    {
                        if (targetAIController == null || EngagedEnemies[i] != targetAIController || limit == 0)
                        {
                            CancelEngagement(EngagedEnemies[i]);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the threat on this side without adding a duplicate, but notifies the stats on
        /// every call.
        /// </summary>
        protected void AddThreatenedBy(AIController enemy)
        {
            if (m_threatenedBy.Contains(enemy) == false)
            {
                m_threatenedBy.Add(enemy);
            }

            if (this.CharacterStats != null)
            {
                this.CharacterStats.NotifyThreatenedByOther(enemy);
            }
        }

        /// <summary>
        /// Engagement implies threat. On a new engagement it notifies the stats and removes the
        /// first disengagement tracker for that enemy, so engaging clears the wait.
        /// </summary>
        protected void AddEngagedBy(AIController enemy)
        {
            AddThreatenedBy(enemy);

            if (m_engagedBy.Contains(enemy) == false)
            {
                m_engagedBy.Add(enemy);

                if (this.CharacterStats != null)
                {
                    this.CharacterStats.NotifyEngagedByOther(enemy);
                }

                for (int index = 0; index < m_disengagementTrackers.Count; ++index)
                {
                    if (m_disengagementTrackers[index].Enemy == enemy)
                    {
                        m_disengagementTrackers.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        // Does this character have an engagement with you
        public bool IsEngagedBy(AIController enemy)
        {
            // Each query below works on one of the four mirrored lists and treats null as "not
            // present".
            return enemy != null && m_engagedBy.Contains(enemy);
        }

        // Is this character engaged by anyone
        public bool IsEngaged()
        {
            return m_engagedBy.Count > 0;
        }

        // Do you have an engagement with any character, no matter who
        public bool IsEngaging()
        {
            return m_engagedEnemies.Count > 0;
        }

        // Do you have an engagement with this character
        public bool IsEngaging(AIController enemy)
        {
            return enemy != null && m_engagedEnemies.Contains(enemy);
        }

        /// <summary>
        /// Counts distinct characters across both engagement directions. For example, engaging A
        /// and B while engaged by B and C gives 3.
        /// </summary>
        public int GetUniqueEngagementsCount()
        {
            int count = m_engagedEnemies.Count;

            foreach (AIController engageby in m_engagedBy)
            {
                if (m_engagedEnemies.Contains(engageby) == false)
                {
                    ++count;
                }
            }

            return count;
        }

        public bool IsThreatenedBy(AIController enemy)
        {
            return enemy != null && m_threatenedBy.Contains(enemy);
        }

        public bool IsThreatened()
        {
            return m_threatenedBy.Count > 0;
        }

        public bool IsThreatening(AIController enemy)
        {
            return enemy != null && m_threatenedEnemies.Contains(enemy);
        }

        public void NotifyEnemyBreaksThreat(AIController enemy)
        {
            if (m_threatenedBy.Contains(enemy))
            {
                m_threatenedBy.Remove(enemy);

                if (m_characterStats != null)
                {
                    m_characterStats.NotifyThreatenedByOtherBroken(enemy);
                }
            }
        }

        public void NotifyEnemyBreaksEngagement(AIController enemy)
        {
            if (m_engagedBy.Contains(enemy))
            {
                m_engagedBy.Remove(enemy);

                if (m_characterStats != null)
                {
                    m_characterStats.NotifyEngagementByOtherBroken(enemy);
                }
            }
        }

        /// <summary>
        /// Adds a character to a "potentially engaged" list for use with engagement limits.
        /// Call EngageEnemy to actually fight them.
        /// This is done because we may potentially be threatening more enemies than we
        /// have an engagment limit for.
        /// </summary>
        /// <param name="enemy"></param>
        public void ThreatenEnemy(AIController enemy)
        {
            // The self check comes first, so a character never ends up in its own lists.
            if (enemy == this)
            {
                return;
            }

            // Both sides' behavior states must allow the threat.
            if (AllowOutgoingThreat() == false || enemy.AllowIncomingThreat() == false)
            {
                return;
            }

            if (DebugEngagement)
            {
                Game.UI.UIPopcornTextManager.ShowNotice("threaten (" + enemy.name + ")", this.gameObject, 3.0f);
            }

            if (m_threatenedEnemies.Contains(enemy) == false)
            {
                m_threatenedEnemies.Add(enemy);
            }

            if (m_characterStats != null)
            {
                m_characterStats.NotifyThreat(enemy);
            }

            // Mirrors the threat on the enemy's side.
            enemy.AddThreatenedBy(this);
        }

        /// <summary>
        /// Threatens first, then adds the engagement if it is new and both sides' states allow it.
        /// It notifies the enemy, which may push a behavior on the enemy, logs to the console when
        /// this character is visible, and finally mirrors the engagement on the enemy.
        /// </summary>
        public void EngageEnemy(AIController enemy)
        {
            ThreatenEnemy(enemy);

            if (IsEngaging(enemy))
            {
                return;
            }

            if (enemy == this)
            {
                return;
            }

            if (AllowOutgoingThreat() == false || enemy.AllowIncomingThreat() == false)
            {
                return;
            }

            if (DebugEngagement)
            {
                Game.UI.UIPopcornTextManager.ShowNotice("engage (" + enemy.name + ")", this.gameObject, 3.0f);
            }

            if (m_engagedEnemies.Contains(enemy) == false)
            {
                m_engagedEnemies.Add(enemy);
            }

            if (m_characterStats != null)
            {
                m_characterStats.NotifyEngagement(enemy);
            }

            enemy.NotifyMeleeEngaged(this);

            if (Onyx.SingletonBehavior<FogOfWar>.Instance.PointFullyVisible(gameObject.transform.position))
            {
                Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(GuiStrings.CONSOLE_ENGAGEMENT, GameData.Gender.Neuter), CharacterStatsUtility.NameColored(this.gameObject), CharacterStatsUtility.NameColored(enemy)));
            }

            enemy.AddEngagedBy(this);
        }

        /// <summary>
        /// Resolves a disengagement attack against the departing enemy unless it is immune, then
        /// cancels the threat and removes the engagement from both sides.
        /// </summary>
        public void DisengageEnemy(AIController enemy, AttackBase attack)
        {
            CharacterStats stats = enemy.CharacterStats;
            if (stats != null && stats.IsImmuneToEngagement == false)
            {
                attack.CloneAndResolveDisengagement(enemy.gameObject);

                // Popcorn text to inform user the enemy has broken engagement
                Game.UI.UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(GuiStrings.NOTICE_CHARACTER_BROKE_ENGAGEMENT), enemy.gameObject, 2.5f);
            }

            CancelThreat(enemy);

            if (this.CharacterStats != null)
            {
                m_characterStats.NotifyEngagementBreak(enemy);
            }

            NotifyEnemyBreaksEngagement(enemy);

            if (enemy)
            {
                enemy.NotifyEnemyBreaksEngagement(this);
            }
        }

        /// <summary>
        /// Cancels the engagement first. A null entry is removed quietly; otherwise a disengagement
        /// tracker is added so the enemy cannot be threatened again until it expires, and both
        /// sides are notified.
        /// </summary>
        public void CancelThreat(AIController enemy)
        {
            CancelEngagement(enemy);

            if (m_threatenedEnemies.Contains(enemy) == false)
            {
                return;
            }

            if (enemy == null)
            {
                m_threatenedEnemies.Remove(enemy);
                return;
            }

            if (DebugEngagement)
            {
                Game.UI.UIPopcornTextManager.ShowNotice("stop threat (" + enemy.name + ")", this.gameObject, 3.0f);
            }

            m_disengagementTrackers.Add(new DisengagementTracker(enemy));

            m_threatenedEnemies.Remove(enemy);

            if (enemy != null)
            {
                enemy.NotifyEnemyBreaksThreat(this);
            }

            if (m_characterStats != null)
            {
                m_characterStats.NotifyThreatBreak(enemy);
            }
        }

        /// <summary>
        /// Removes the engagement and mirrors the removal on the enemy. A null entry is removed
        /// without notifications.
        /// </summary>
        public void CancelEngagement(AIController enemy)
        {
            if (m_engagedEnemies.Contains(enemy) == false)
            {
                return;
            }

            if (enemy == null)
            {
                m_engagedEnemies.Remove(enemy);
                return;
            }

            if (DebugEngagement)
            {
                Game.UI.UIPopcornTextManager.ShowNotice("stop engagement (" + enemy.name + ")", this.gameObject, 3.0f);
            }

            m_engagedEnemies.Remove(enemy);

            // Keep the character focused on battle long enough to complete their attack,
            // which will re-trigger engagement after having this removed.
            TrackObjectLifetime(enemy, 2.0f);

            if (enemy)
            {
                enemy.NotifyEnemyBreaksEngagement(this);
            }

            if (m_characterStats != null)
            {
                m_characterStats.NotifyEngagementBreak(enemy);
            }
        }

        /// <summary>
        /// Walks backwards because CancelThreat removes entries from the list being walked.
        /// </summary>
        public void CancelAllThreats()
        {
            for (int i = ThreatenedEnemies.Count - 1; i >= 0; --i)
            {
                AIController enemy = ThreatenedEnemies[i];
                if (enemy != null)
                {
                    CancelThreat(enemy);
                }
            }
        }

        /// <summary>
        /// CancelThreat already adds a tracker, so each enemy ends up with two trackers here.
        /// </summary>
        public void CancelAllThreatsAndDelayReengagement()
        {
            for (int i = ThreatenedEnemies.Count - 1; i >= 0; --i)
            {
                AIController enemy = ThreatenedEnemies[i];
                if (enemy != null)
                {
                    CancelThreat(enemy);
                    m_disengagementTrackers.Add(new DisengagementTracker(enemy));
                }
            }
        }

        /// <summary>
        /// Threat requires: a nearby enemy, threat not disabled, neither side stealthed, a melee
        /// attack, both sides targetable and visible, neither a pet, not moving unless toward this
        /// enemy, mutual hostility, no disengagement tracker, and actual melee threat range.
        /// </summary>
        public bool CanThreatenEnemy(AIController enemy, AttackBase attack)
        {
            if (enemy == null)
            {
                // target doesn't have the AIController component, ignore it
                return false;
            }

            if (IsWithinPotentialThreatRange(enemy) == false)
            {
                return false;
            }

            if (ThreatDisabled)
            {
                return false;
            }

            // If either character combat status changed (weapon no longer used for attacks, stealth, etc)
            if (Stealth.IsInStealthMode(this.gameObject) ||
                Stealth.IsInStealthMode(enemy.gameObject))
            {
                return false;
            }

            // Must be a melee attack
            if (attack is AttackMelee == false)
            {
                return false;
            }

            if (IsTargetable(enemy) == false)
            {
                return false;
            }

            if (IsInvisible)
            {
                return false;
            }

            if (IsPet)
            {
                return false;
            }

            GameObject self = gameObject;
            if (enemy.gameObject == self)
            {
                return false;
            }

            GameObject target = CurrentTarget;
            if (m_mover.IsMoving && target != enemy.gameObject)
            {
                return false;
            }

            // Have to be fighting each other
            Faction faction = enemy.Faction;
            // Threat is refused only when neither side is hostile to the other; hostility on
            // either side is enough.
            if (faction && m_faction != null && !faction.IsHostile(m_faction) && !m_faction.IsHostile(faction))
            {
                return false;
            }

            for (int index = 0; index < m_disengagementTrackers.Count; ++index)
            {
                if (m_disengagementTrackers[index].Enemy == enemy)
                {
                    return false;
                }
            }

            if (enemy.IsInvisible)
            {
                return false;
            }

            if (enemy.IsPet)
            {
                return false;
            }

            return IsWithinThreatRange(enemy, attack);
        }

        /// <summary>
        /// Adds to CanThreatenEnemy: engagement enabled, no CannotEngage effect, no lifetime
        /// tracking from a recent engagement cancel, an enemy not immune, a free slot when
        /// checkLimit is set, and enough level to engage this enemy.
        /// </summary>
        public bool CanEngageEnemy(AIController enemy, AttackBase attack, bool checkLimit)
        {
            if (CanThreatenEnemy(enemy, attack) == false)
            {
                return false;
            }

            if (EngagementDisabled)
            {
                return false;
            }

            if (this.CharacterStats != null)
            {
                if (this.CharacterStats.StatusEffectManager.HasStatusEffectByType(GameData.StatusEffectType.CannotEngage))
                {
                    return false;
                }
            }

            if (IsObjectTracked(enemy))
            {
                return false;
            }

            CharacterStats otherStats = enemy.CharacterStats;
            if (otherStats != null && otherStats.IsImmuneToEngagement)
            {
                return false;
            }

            if (m_characterStats != null)
            {
                // If we're over our limit, ignore.  We may already be engaging this enemy.
                if (m_cachedEngagementLimit == 0 || (checkLimit && EngagedEnemies.Count >= m_cachedEngagementLimit))
                {
                    return false;
                }

                int minimumEngagementLevel = otherStats.GetMinimumLevelThatCanEngageMe();
                if (m_characterStats.Level < minimumEngagementLevel)
                {
                    return false;
                }
            }

            return true;
        }

        // Uses stats to determine how far away from a character you can threaten them
        // Target Character Radius + Weapon Distance + Our Radius + Our Weapon Radius (Overlapping and capsule distance, so we need this)
        protected bool IsWithinThreatRange(AIController enemy, AttackBase attack)
        {
            if (enemy == null || m_characterStats == null)
            {
                return false;
            }

            AttackMelee meleeAttack = attack as AttackMelee;
            if (meleeAttack == null)
            {
                return false;
            }

            GameObject self = this.gameObject;
            float distSq = Onyx.Math.Distance2DSquared(enemy.transform.position, self.transform.position);

            float ourRadius = this.Mover.Radius;
            Mover enemyMover = enemy.Mover;

            float enemyRadius = 0.5f;
            if (enemyMover != null)
            {
                enemyRadius = enemyMover.Radius;
            }

            // Reach is the weapon's engagement radius, plus the stat bonus, plus both radii (an
            // enemy without a mover counts as 0.5). For example, 1 + 0 + 0.5 + 0.5 gives 2, so
            // distances up to 4 squared pass.
            float distance = meleeAttack.AttackMeleeData.EngagementRadius + m_characterStats.StatusEffectManager.CalculateValueForStat(GameData.StatusEffectType.EngagementRadius) + ourRadius + enemyRadius;
            return distSq <= distance * distance;
        }

        /// <summary>
        /// A cheap pre-check: both radii plus 3 units, whatever the weapon. For example, two 0.5
        /// radii give 4 units, so distances up to 16 squared pass.
        /// </summary>
        protected bool IsWithinPotentialThreatRange(AIController enemy)
        {
            if (enemy == null)
            {
                return false;
            }

            GameObject self = this.gameObject;
            float ourRadius = this.Mover.Radius;

            Mover enemyMover = enemy.Mover;

            float enemyRadius = 0.5f;
            if (enemyMover != null)
            {
                enemyRadius = enemyMover.Radius;
            }

            // engagement radius = our radius + enemy radius + potential number of steps before new attack is selected
            float engagementRadius = ourRadius + enemyRadius + 3.0f;

            // If they are too far away they won't registry
            float distSq = Onyx.Math.Distance2DSquared(enemy.transform.position, self.transform.position);
            return distSq <= engagementRadius * engagementRadius;
        }

        /// <summary>
        /// Targetability comes from the character's Health and its test against the attack; no
        /// Health means not targetable.
        /// </summary>
        public bool IsTargetable(AIController character)
        {
            if (character == null)
            {
                return false;
            }

            return IsTargetable(character.gameObject, null);
        }

        public bool IsTargetable(GameObject character)
        {
            return IsTargetable(character, null);
        }

        public bool IsTargetable(GameObject character, AttackBase attack)
        {
            Health health = character.GetComponent<Health>();
            return health != null && health.IsTargetableByAttack(attack);
        }

        /// <summary>
        /// True when the character's current behavior is PushedBack.
        /// </summary>
        public bool IsTargetBeingPushedBack(AIController character)
        {
            if (character == null)
            {
                return false;
            }

            return character.GetCurrentBehaviorType() == GameData.AIBehaviorType.PushedBack;
        }
        #endregion

        #region Target Tracking
        /// <summary>
        /// Adds a new entry every call, so tracking the same controller twice keeps it blocked
        /// until the later entry expires.
        /// </summary>
        public void TrackObjectLifetime(AIController obj, float lifetime)
        {
            ObjectsWithLifetime newObj = new ObjectsWithLifetime(obj, lifetime);
            m_trackedObjectList.Add(newObj);
        }

        /// <summary>
        /// True while any unexpired entry holds the controller.
        /// </summary>
        public bool IsObjectTracked(AIController obj)
        {
            for (int i = 0; i < m_trackedObjectList.Count; ++i)
            {
                if (m_trackedObjectList[i] != null && m_trackedObjectList[i].Obj == obj)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Threat Helper Methods
        public void BreakAllThreats(bool engagementOnly = false)
        {
            BreakIncomingThreats(engagementOnly);
            BreakOutgoingThreats(engagementOnly);
        }

        /// <summary>
        /// Asks each character threatening this one to cancel its threat or, with engagementOnly,
        /// just its engagement.
        /// </summary>
        public void BreakIncomingThreats(bool engagementOnly = false)
        {
            for (int i = ThreatenedBy.Count - 1; i >= 0; --i)
            {
                AIController enemy = ThreatenedBy[i];
                if (enemy != null)
                {
                    if (engagementOnly)
                    {
                        enemy.CancelEngagement(this);
                    }
                    else
                    {
                        enemy.CancelThreat(this);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels this character's own outgoing threats or, with engagementOnly, just the
        /// engagements, walking backwards because entries are removed.
        /// </summary>
        public void BreakOutgoingThreats(bool engagementOnly = false)
        {
            for (int i = ThreatenedEnemies.Count - 1; i >= 0; --i)
            {
                AIController enemy = ThreatenedEnemies[i];
                if (enemy != null)
                {
                    if (engagementOnly)
                    {
                        CancelEngagement(enemy);
                    }
                    else
                    {
                        CancelThreat(enemy);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Draws four layers of arrows raised 0.2 apart: threatened by, threatening, engaged by,
        /// and engaging.
        /// </summary>
        private void DrawEngagementDebug()
        {
            // Draw "who's fighting me?" debug
            Vector3 offset = Vector3.zero;
            Color color0 = new Color(0.5f, 0.5f, 0.0f);
            Color color1 = new Color(0.5f, 0.0f, 0.0f);

            for (int i = 0; i < ThreatenedBy.Count; ++i)
            {
                GUIHelper.DrawArrow(ThreatenedBy[i].transform.position + offset, this.transform.position + offset, color0);
            }

            offset.y += 0.2f;
            for (int i = 0; i < ThreatenedEnemies.Count; ++i)
            {
                GUIHelper.DrawArrow(this.transform.position + offset, ThreatenedEnemies[i].transform.position + offset, Color.yellow);
            }

            offset.y += 0.2f;
            for (int i = 0; i < EngagedBy.Count; ++i)
            {
                GUIHelper.DrawArrow(EngagedBy[i].transform.position + offset, this.transform.position + offset, color1);
            }

            offset.y += 0.2f;
            for (int i = 0; i < EngagedEnemies.Count; ++i)
            {
                GUIHelper.DrawArrow(this.transform.position + offset, EngagedEnemies[i].transform.position + offset, Color.red);
            }
        }

        #region Perception
        /// <summary>
        /// Runs the delayed-combat countdown every frame, then scans for targets once per
        /// ScanInterval, or every frame while suspicion is being tracked or a townie needs it. Pets
        /// skip all of it, and it is suspended during cutscenes and conversations.
        /// </summary>
        protected void UpdateScanning()
        {
            if (GameState.IsCutsceneOrConversationRunning())
            {
                return;
            }

            if (IsPet)
            {
                return;
            }

            // Certain actions may override the predetermined wait timer.
            bool forceScan = m_trackingSuspicion;
            if (m_townie != null && forceScan == false)
            {
                forceScan = m_townie.RequiresImmediateScanning();
            }

            // Handle pending combat updates
            if (m_delayedCombatParams.IsPendingCombat)
            {
                if (m_delayedCombatParams.IsTime)
                {
                    // Combat starts on the scan where the delay has run out, and the pending state
                    // is cleared right after.
                    EnterCombat(m_delayedCombatParams.Target, m_delayedCombatParams.PreparingToActType);
                    m_delayedCombatParams.Reset();
                }
                else
                {
                    m_delayedCombatParams.Update();
                }
            }

            if (!forceScan)
            {
                m_scanWaitDuration -= Time.deltaTime;
                if (m_scanWaitDuration > 0f)
                {
                    return;
                }
                // Adding the interval instead of assigning it keeps the scan rhythm steady even
                // when a frame overshoots.
                m_scanWaitDuration += ScanInterval;
            }

            if (m_shipController != null)
            {
                m_shipController.ScanForTargets();
            }

            // Party members do not scan for targets; other characters run the townie scan first,
            // if one is needed, and then the party scan.
            if (PartyMember == null)
            {
                if (m_townie != null && m_townie.RequiresScanning())
                {
                    m_townie.Scan();
                }

                ScanForTargets();
            }
        }

        /// <summary>
        /// Checks each active party member within perception range. Stealthed members build
        /// suspicion, which can lead to an investigation at 100 and detection at 200. Members who
        /// are not stealthed are perceived by line of sight, and hostile non-townies then schedule
        /// delayed combat.
        /// </summary>
        private void ScanForTargets()
        {
            m_trackingSuspicion = false;
            if (ScanForTargetsEnabled && m_faction != null)
            {
                Game.GameData.Relationship rs = m_faction.GetRelationshipToPlayer();
                // Friendly characters scan only when a perception script forces it.
                if (rs == GameData.Relationship.Neutral || rs == GameData.Relationship.Hostile || m_forcePerceptionChecks)
                {
                    float visionDistance = PerceptionDistance;
                    visionDistance *= visionDistance; // Square it

                    bool foundHostile = false;
                    bool foundPerception = false;
                    var activePartyMembers = PartyManager.Instance.GetActivePartyMembers();
                    for (int i = 0; i < activePartyMembers.Count; ++i)
                    {
                        var partyAIController = activePartyMembers[i];
                        if (partyAIController == null)
                        {
                            continue;
                        }

                        float distSq = Onyx.Math.Distance2DSquared(this.transform.position, partyAIController.transform.position);
                        // Both sides are squared, so no square root is needed.
                        if (distSq >= visionDistance)
                        {
                            continue;
                        }

                        // Dead/unconscious characters can't be perceived
                        Health health = partyAIController.GetComponent<Health>();
                        if (health == null || health.IsTargetable() == false)
                        {
                            continue;
                        }

                        // Any targetable party member in range counts here, whether or not it is
                        // finally perceived.
                        foundHostile = true;

                        // First see if we can hear them
                        if (Stealth.IsInStealthMode(partyAIController.gameObject))
                        {
                            Stealth stealth = partyAIController.GetComponent<Stealth>();
                            if (stealth)
                            {
                                m_trackingSuspicion = true;
                                UpdateSuspicion(stealth, m_suspicionDeltaTime, distSq);
                                float sus = stealth.GetSuspicion(this.gameObject);

                                if (!IsInCombat && sus >= 100f && rs == GameData.Relationship.Hostile && GetCurrentBehaviorType() != Game.GameData.AIBehaviorType.Investigate)
                                {
                                    AIBehavior investigate = AIBehaviorManager.AllocateInvestigateBehavior(
                                        partyAIController.transform.position,
                                        this.transform.position,
                                        GameData.MovementType.Walk,
                                        GameData.MovementType.Walk,
                                        2.0f,
                                        true);
                                    BehaviorStack.PushBehavior(investigate);
                                    UIAudioManager.Instance.Play(GameData.StealthUIAudioEventType.StealthInvestigated);

                                    ExecuteOnInvestigate();
                                }

                                // Spotted
                                if (sus >= 200f)
                                {
                                    ExecuteOnPerception(partyAIController.gameObject, true);
                                    foundPerception = true;
                                }
                            }
                        }
                        // Otherwise see if we can see them
                        else if (IsInCombat == false && foundPerception == false && m_delayedCombatParams.IsPendingCombat == false && GameUtilities.LineofSight(transform.position, partyAIController.transform.position))
                        {
                            ExecuteOnPerception(partyAIController.gameObject, false);
                            foundPerception = true;

                            if (rs == GameData.Relationship.Hostile && m_townie == null)
                            {
                                if (GetCurrentBehaviorType() == GameData.AIBehaviorType.Investigate)
                                {
                                    Game.UI.UIInvestigateManager.ShowIcon(this.gameObject, Game.UI.UIInvestigateIndicator.IconType.Spotted, 1.0f);
                                }

                                m_delayedCombatParams.SetTarget(partyAIController.AIController.Faction, AIBehaviorManager.PreparingToActType.PreferredTarget);
                            }
                        }
                    }

                    // Tell systems that we no longer see the player or a party member if they aren't found.
                    if (foundPerception == false)
                    {
                        // Losing sight of everyone re-arms the perception edge trigger. Suspicion
                        // tracking continues only if someone was in range.
                        m_previousPerceptionState = false;
                        m_trackingSuspicion = foundHostile;
                    }
                }
            }

            // Suspicion time is used once per scan and reset even when no suspicion was applied.
            m_suspicionDeltaTime = 0f;
        }

        /// <summary>
        /// Needs stealth detection on, a faction, and an actual Stealth component.
        /// </summary>
        public bool ShouldDetectStealthedCharacter(Stealth enemyStealth)
        {
            if (DetectsStealthedCharacters == false || m_faction == null || enemyStealth == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds hearing suspicion and vision suspicion for one stealthed character. Hearing works
        /// within hearing range but only with line of sight. Vision works within vision range
        /// inside half the cone angle on each side.
        /// </summary>
        private void UpdateSuspicion(Stealth enemyStealth, float deltaTime, float distanceSq)
        {
            if (ShouldDetectStealthedCharacter(enemyStealth) == false)
            {
                return;
            }

            CharacterStats stealthStats = enemyStealth.GetComponent<CharacterStats>();
            if (stealthStats == null)
            {
                return;
            }

            Mover stealthMover = enemyStealth.GetComponent<Mover>();
            if (stealthMover == null)
            {
                return;
            }

            float stealthSkill = stealthStats.CalculateSkill(SkillManager.StealthSkill);

            // Can we hear them
            bool hearing = false;
            bool visible = false;

            float hearingDistance = StealthedCharacterHearingDistance;
            if (distanceSq < hearingDistance * hearingDistance)
            {
                // Hearing is always with deltaTime
                float stealthRadius = stealthMover.Radius;
                if (stealthMover.IsMoving == true)
                {
                    // Use at least one frames worth of time if moving.
                    deltaTime = Mathf.Max(deltaTime, Time.deltaTime);
                }

                if (Mover != null)
                {
                    stealthRadius += Mover.Radius;
                }

                // How far into the hearing range the target is, measured from its edge. For
                // example, distance 4 with combined radii 1 and hearing 6 gives (4 - 1) / 5 = 0.6.
                float percentAudible = (Mathf.Sqrt(distanceSq) - stealthRadius) / Mathf.Max(hearingDistance - stealthRadius, 1.0f);

                // Almost touching counts as zero, which makes CalculateSuspicion return the full
                // 200 at once.
                if (distanceSq - stealthRadius * stealthRadius < 0.45f)
                {
                    percentAudible = 0.0f;
                }

                visible = GameUtilities.LineofSight(transform.position, enemyStealth.gameObject);
                hearing = true;

                if (visible && m_faction != null)
                {
                    // Uses m_characterStats.Level, so a character without stats is not expected
                    // here.
                    float suspicion = CalculateSuspicion(deltaTime, percentAudible, SkillManager.StealthSettings.HearingSuspicionRate, stealthSkill, m_characterStats.Level);
                    enemyStealth.AddSuspicion(this.gameObject, suspicion, m_faction.GetRelationship(enemyStealth.gameObject), DetectionType.Hearing);

                    // Set the hearing time
                    m_lastDetectingTimestamp[(int)DetectionType.Hearing] = Time.realtimeSinceStartup;
                    visible = true;
                }
            }

            // Can we see them
            float visionDistance = StealthedCharacterVisionDistance;
            if (distanceSq < visionDistance * visionDistance)
            {
                Vector3 directionToStealthy = enemyStealth.transform.position - transform.position;
                // Vector3.Angle is unsigned, so comparing with half the cone angle covers both
                // sides.
                float visionAngle = Vector3.Angle(transform.forward, directionToStealthy);

                if (visionAngle < StealthedCharacterVisionAngle * 0.5f)
                {
                    if (!hearing)
                    {
                        visible = GameUtilities.LineofSight(transform.position, enemyStealth.gameObject);
                    }

                    if (visible)
                    {
                        float suspicion = CalculateSuspicion(deltaTime, 1.0f, SkillManager.StealthSettings.VisionSuspicionRate, stealthSkill, m_characterStats.Level);
                        enemyStealth.AddSuspicion(this.gameObject, suspicion, m_faction.GetRelationship(enemyStealth.gameObject), DetectionType.Vision);

                        // Set the vision time
                        m_lastDetectingTimestamp[(int)DetectionType.Vision] = Time.realtimeSinceStartup;
                    }
                }
            }
        }

        // returns the time in seconds of the last detection attempt of type type
        public float GetLastDetectionTimestamp(DetectionType type)
        {
            // Indexed by DetectionType, with three slots. It returns real time since startup, or 0
            // if that type was never recorded.
            return m_lastDetectingTimestamp[(int)type];
        }

        /// <summary>
        /// Suspicion gained for one step. Distance percent zero returns the full 200. Otherwise
        /// rate times time is scaled between the minimum and maximum distance multipliers, then
        /// lowered or raised by how the stealth skill compares with three quarters of the
        /// observer's level.
        /// </summary>
        protected static float CalculateSuspicion(float deltaTime, float distancePercent, float baseSuspicionRate, float stealthSkill, float creatureLevel)
        {
            if (distancePercent <= float.Epsilon)
            {
                return 200f;
            }

            float distanceMultiplierRange = SkillManager.StealthSettings.MaxDistanceMultiplier - SkillManager.StealthSettings.MinDistanceMultiplier;
            float multiplier = distanceMultiplierRange * Mathf.Clamp01(distancePercent) + SkillManager.StealthSettings.MinDistanceMultiplier;
            float baseSuspicion = (baseSuspicionRate * deltaTime) * multiplier;

            // How much higher our stealth skill is than the opponent's scaled level, divided by the creature's level
            // in order to scale for lower and higher levels. The result is capped by the stealth settings' maximum
            // acceleration and deceleration values.
            float percentStealthLevelDifference = (stealthSkill - creatureLevel * 0.75f) / Mathf.Max(1f, creatureLevel);

            // If we have some positive stealth difference from our creature level, apply that multiplier.
            if (percentStealthLevelDifference > 0.0f)
            {
                percentStealthLevelDifference = Mathf.Min(percentStealthLevelDifference, 1.0f - SkillManager.StealthSettings.MaxSuspicionStealthDecelerationMultiplier);
                return baseSuspicion - (baseSuspicion * percentStealthLevelDifference);
            }

            // Otherwise it's negative multiplier which speeds up suspicion.
            percentStealthLevelDifference = Mathf.Abs(percentStealthLevelDifference);
            if (percentStealthLevelDifference > SkillManager.StealthSettings.MaxSuspicionStealthAccelerationMultiplier)
            {
                percentStealthLevelDifference = SkillManager.StealthSettings.MaxSuspicionStealthAccelerationMultiplier;
            }

            return baseSuspicion + (baseSuspicion * percentStealthLevelDifference);
        }

        /// <summary>
        /// Re-arms the perception trigger, so the next sighting fires the perception events again.
        /// </summary>
        public void ClearPerceptionState()
        {
            m_previousPerceptionState = false;
        }

        /// <summary>
        /// On a new perception it marks the perceived character as the scripts' special target and
        /// fires OnPerception and the matching scripts. On the first one ever, it also runs the
        /// per-load script and a bark. The special target is then removed.
        /// </summary>
        private void ExecuteOnPerception(GameObject perceivedCharacter, bool isPerceivedCharacterStealthed)
        {
            if (!m_previousPerceptionState)
            {
                SpecialCharacterInstanceID.Add(perceivedCharacter, SpecialCharacterInstanceID.SpecialCharacterInstance.Target);
                m_previousPerceptionState = true;

                OnPerception.Trigger(gameObject, perceivedCharacter, isPerceivedCharacterStealthed);
                if (m_scriptEvent != null)
                {
                    m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnPerception);
                    if (isPerceivedCharacterStealthed)
                    {
                        m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnPerceptionOfStealthed);
                    }
                    else
                    {
                        m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnPerceptionOfNonStealthed);
                    }
                }

                if (!m_perceptionTriggered)
                {
                    if (m_scriptEvent != null)
                    {
                        m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnPerceptionPerLoad);
                    }
                    m_perceptionTriggered = true;

                    // Bark at first sight.
                    Onyx.SingletonBehavior<ChatterManager>.Instance.StartNPCReactiveBarkChatter(GameData.ChatterEventType.PartyMemberSpotted, gameObject);
                }

                SpecialCharacterInstanceID.Remove(SpecialCharacterInstanceID.SpecialCharacterInstance.Target);
            }
        }

        private void ExecuteOnInvestigate()
        {
            if (m_scriptEvent != null)
            {
                m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnInvestigate);
            }
        }

        private void ExecuteOnShoutAlert()
        {
            if (m_scriptEvent != null)
            {
                m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnShoutAlert);
            }
        }

        private void ExecuteOnFriendlyDeathAlert()
        {
            if (m_scriptEvent != null)
            {
                m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnFriendlyDeathAlert);
            }
        }

        /// <summary>
        /// Enters tactical combat, then pushes the PreparingToAct variant for how combat began. A
        /// preferred-target start also shouts to allies, but only if the push succeeded.
        /// </summary>
        private void EnterCombat(Faction target, AIBehaviorManager.PreparingToActType preparingToActType)
        {
            TacticalModeManager.Instance.EnterCombat(this); // This will move this into combat phase to start picking actions.

            switch (preparingToActType)
            {
                case AIBehaviorManager.PreparingToActType.HelpRequest:
                    AIBehavior preparingToActHelpRequest = AIBehaviorManager.AllocatePreparingToActBehaviorWithHelpRequest(target.gameObject, target.IsHostileToPlayer());
                    BehaviorStack.PushBehavior(preparingToActHelpRequest, true);
                    ExecuteOnShoutAlert();
                    break;

                case AIBehaviorManager.PreparingToActType.PreferredTarget:
                    AIBehavior preparingToActPreferredTarget = AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(target, target.IsInPlayerFaction);
                    if (BehaviorStack.PushBehavior(preparingToActPreferredTarget, true))
                    {
                        ShoutToAllies(target.gameObject, ShoutRange, false, false, Vector3.zero);
                    }
                    break;
            }
        }
        #endregion

        #region Damage Tracking
        /// <summary>
        /// Records one timestamped hit for the attacker's faction, using a pooled record. Attackers
        /// without a faction are ignored.
        /// </summary>
        protected void TrackDamage(GameObject attacker, float damageAmount)
        {
            Faction attackerFaction = ComponentUtils.GetComponent<Faction>(attacker);
            if (attackerFaction == null)
            {
                return;
            }

            if (m_damageTracker.ContainsKey(attackerFaction) == false)
            {
                m_damageTracker.Add(attackerFaction, new List<AIDamageTracker>());
            }

            AIDamageTracker hitTracker = m_damageTrackerPool.Allocate();
            hitTracker.Damage = damageAmount;
            hitTracker.Timestamp = Onyx.SingletonBehavior<TimeController>.Instance.GameTimeSinceStartup;
            m_damageTracker[attackerFaction].Add(hitTracker);
        }

        /// <summary>
        /// Sums the damage a faction dealt within ThreatTrackingDuration. Older hits are removed
        /// and returned to the pool while summing, walking backwards.
        /// </summary>
        public float GetDamageThreatValue(Faction attacker)
        {
            float totalDamage = 0.0f;

            List<AIDamageTracker> hitTrackers;
            if (m_damageTracker.TryGetValue(attacker, out hitTrackers))
            {
                for (int i = hitTrackers.Count - 1; i >= 0; --i)
                {
                    AIDamageTracker hit = hitTrackers[i];

                    // Expire tracked damage over time
                    if (hit.Timestamp + GameData.GlobalGameSettingsGameData.Instance.ThreatTrackingDuration < Onyx.SingletonBehavior<TimeController>.Instance.GameTimeSinceStartup)
                    {
                        hitTrackers.Remove(hit);
                        m_damageTrackerPool.Free(hit);
                    }
                    else
                    {
                        // Accumulate damage
                        totalDamage += hit.Damage;
                    }
                }
            }

            return totalDamage;
        }

        /// <summary>
        /// Returns every hit record to the pool and then forgets all factions.
        /// </summary>
        protected void CLearTargetTracking()
        {
            foreach (var pair in m_damageTracker)
            {
                List<AIDamageTracker> hitTrackers = pair.Value;
                for (int i = hitTrackers.Count - 1; i >= 0; --i)
                {
                    AIDamageTracker hit = hitTrackers[i];
                    hitTrackers.Remove(hit);
                    m_damageTrackerPool.Free(hit);
                }
            }

            m_damageTracker.Clear();
        }
        #endregion

        #region Persistence

        /// <summary>
        /// These private accessors read and write the nested PersistentData, so the saved values
        /// and the live properties cannot drift apart.
        /// </summary>
        private GameData.AISummonType ObsoleteSummonType
        {
            get { return m_persistentAIController.ObsoleteSummonType; }
            set { m_persistentAIController.ObsoleteSummonType = value; }
        }

        private System.Guid ObsoleteSummonerGuid
        {
            get { return m_persistentAIController.ObsoleteSummonerGuid; }
            set { m_persistentAIController.ObsoleteSummonerGuid = value; }
        }

        private GameData.ScriptedBehaviorType PersistentScriptedBehavior
        {
            get { return m_persistentAIController.PersistentScriptedBehavior; }
            set { m_persistentAIController.PersistentScriptedBehavior = value; }
        }

        private System.Guid PersistentScriptedUseObjectGuid
        {
            get { return m_persistentAIController.PersistentScriptedUseObjectGuid; }
            set { m_persistentAIController.PersistentScriptedUseObjectGuid = value; }
        }

        /// <summary>
        /// Checked at the start of ScanForTargets; false stops this character from perceiving the
        /// party.
        /// </summary>
        public bool ScanForTargetsEnabled
        {
            get { return m_persistentAIController.ScanForTargetsEnabled; }
            set { m_persistentAIController.ScanForTargetsEnabled = value; }
        }

        // This is more of an internal setting. Never changed in editor.
        public bool IsEmerging
        {
            get { return m_persistentAIController.IsEmerging; }
            set { m_persistentAIController.IsEmerging = value; }
        }

        private bool m_IsGuard
        {
            get { return m_persistentAIController.m_IsGuard; }
            set { m_persistentAIController.m_IsGuard = value; }
        }

        /// <summary>
        /// Setting true shows the guard icon; setting false does not remove an icon already shown.
        /// </summary>
        public bool IsGuard
        {
            get
            {
                return m_IsGuard;
            }
            set
            {
                m_IsGuard = value;
                if (IsGuard)
                {
                    Game.UI.UIInvestigateManager.ShowIcon(this.gameObject, Game.UI.UIInvestigateIndicator.IconType.Guard, 1f);
                }
            }
        }

        public virtual System.Guid GetTypeID()
        {
            return AIController.TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return AIController.SaveVersion;
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Write order must match LoadVersion3 field for field.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            Onyx.PersistentUtils.WriteEnum(writer, m_persistentAIController.ObsoleteSummonType);
            Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIController.ObsoleteSummonerGuid);
            Onyx.PersistentUtils.WriteEnum(writer, m_persistentAIController.PersistentScriptedBehavior);
            Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIController.PersistentScriptedUseObjectGuid);
            Onyx.PersistentUtils.WriteBool(writer, m_persistentAIController.ScanForTargetsEnabled);
            Onyx.PersistentUtils.WriteBool(writer, m_persistentAIController.IsEmerging);

            Onyx.PersistentUtils.WriteBool(writer, m_persistentAIController.m_IsGuard);
        }

        /// <summary>
        /// Same fields as Save, as comma-separated named JSON values.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            Onyx.PersistentUtils.WriteJsonEnum(writer, "ObsoleteSummonType", m_persistentAIController.ObsoleteSummonType);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonGuid(writer, "ObsoleteSummonerGuid", m_persistentAIController.ObsoleteSummonerGuid);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonEnum(writer, "PersistentScriptedBehavior", m_persistentAIController.PersistentScriptedBehavior);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonGuid(writer, "PersistentScriptedUseObjectGuid", m_persistentAIController.PersistentScriptedUseObjectGuid);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonBool(writer, "ScanForTargetsEnabled", m_persistentAIController.ScanForTargetsEnabled);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonBool(writer, "IsEmerging", m_persistentAIController.IsEmerging);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonBool(writer, "m_IsGuard", m_persistentAIController.m_IsGuard);
        }

        /// <summary>
        /// Records the version, registers this object as loaded and reads the matching layout. Any
        /// other version throws.
        /// </summary>
        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion3(reader);
                    break;

                case 2:
                    LoadVersion2(reader);
                    break;

                case 1:
                    LoadVersion1(reader);
                    break;

                default:
                    throw new System.Exception("Invalid version number " + version + " passed into AIController.");
            }
        }

        /// <summary>
        /// Reads no fields from the JSON and registers as loaded with version 1.
        /// </summary>
        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Version 3 adds the guard flag to the version 2 layout.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            m_persistentAIController.Clear();
            m_persistentAIController.ObsoleteSummonType = (GameData.AISummonType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.AISummonType));
            m_persistentAIController.ObsoleteSummonerGuid = Onyx.PersistentUtils.ReadGuid(reader);
            m_persistentAIController.PersistentScriptedBehavior = (GameData.ScriptedBehaviorType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.ScriptedBehaviorType));
            m_persistentAIController.PersistentScriptedUseObjectGuid = Onyx.PersistentUtils.ReadGuid(reader);
            m_persistentAIController.ScanForTargetsEnabled = Onyx.PersistentUtils.ReadBool(reader);
            m_persistentAIController.IsEmerging = Onyx.PersistentUtils.ReadBool(reader);
            m_persistentAIController.m_IsGuard = Onyx.PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Version 2 adds IsEmerging to the version 1 layout; the guard flag keeps the default set
        /// by Clear.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            m_persistentAIController.Clear();
            m_persistentAIController.ObsoleteSummonType = (GameData.AISummonType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.AISummonType));
            m_persistentAIController.ObsoleteSummonerGuid = Onyx.PersistentUtils.ReadGuid(reader);
            m_persistentAIController.PersistentScriptedBehavior = (GameData.ScriptedBehaviorType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.ScriptedBehaviorType));
            m_persistentAIController.PersistentScriptedUseObjectGuid = Onyx.PersistentUtils.ReadGuid(reader);
            m_persistentAIController.ScanForTargetsEnabled = Onyx.PersistentUtils.ReadBool(reader);
            m_persistentAIController.IsEmerging = Onyx.PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Version 1 stops after ScanForTargetsEnabled; IsEmerging and the guard flag keep the
        /// defaults set by Clear.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentAIController.Clear();
            m_persistentAIController.ObsoleteSummonType = (GameData.AISummonType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.AISummonType));
            m_persistentAIController.ObsoleteSummonerGuid = Onyx.PersistentUtils.ReadGuid(reader);
            m_persistentAIController.PersistentScriptedBehavior = (GameData.ScriptedBehaviorType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.ScriptedBehaviorType));
            m_persistentAIController.PersistentScriptedUseObjectGuid = Onyx.PersistentUtils.ReadGuid(reader);
            m_persistentAIController.ScanForTargetsEnabled = Onyx.PersistentUtils.ReadBool(reader);
        }

        #endregion
    }
}
