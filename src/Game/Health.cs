/*
 * Tracks a character's hit points and its alive, unconscious or dead state, and turns changes in
 * health into events, messages, injuries, knockouts and deaths. Every healing and damage path ends
 * in AddHealth: the DoDamage overloads get the final damage from CharacterStats and pass it in as
 * a negative amount. AddHealth applies its modifiers and calls SetCurrentHealth, which clamps the
 * value and, at zero, calls TryKillOrKnockOut to choose between HandleDeath and HandleKnockOut.
 * The live values sit in a nested PersistentData object, and the binary and JSON save methods
 * write them in a fixed order. OnyxUpdate drives regeneration outside combat, the expiry of timed
 * summons and a delayed check for a wiped party. Static flags such as NoDamage, PartyInvisible and
 * HealthRegenerationRestricted are shared by every instance.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Game.UI;
using Game.GameData;
using Onyx;
using UnityEngine;
using UnityEngine.Serialization;
using System.Text;
using System.IO;

namespace Game
{
    /// <summary>
    /// The script events listed here are the ones this component runs through ScriptEvent in
    /// NotifyDamaged, HandleKnockOut and HandleDeath. RequireComponent makes Unity add
    /// CharacterStats alongside it, yet most members still allow m_stats to be null and fall back
    /// to defaults.
    /// </summary>
    [Serializable]
    [ScriptEventType(
        ScriptEvent.ScriptEvents.OnAttacked,
        ScriptEvent.ScriptEvents.OnAttackedByParty,
        ScriptEvent.ScriptEvents.OnHealthPercent75,
        ScriptEvent.ScriptEvents.OnHealthPercent50,
        ScriptEvent.ScriptEvents.OnHealthPercent25,
        ScriptEvent.ScriptEvents.OnUnconscious,
        ScriptEvent.ScriptEvents.OnDeath
        )]
    [RequireComponent(typeof(CharacterStats))]
    public class Health : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Fixed identifier returned by GetTypeID for the IPersistentData contract. GetTypeID is
        /// virtual, so a subclass can report its own identifier.
        /// </summary>
        public static readonly Guid TypeID = new Guid("ef0b9244-8ee7-4e7d-b65d-12109b24769f");
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        /// <summary>
        /// The version written with each save. It matches the layout read by LoadVersion2, and Load
        /// accepts only 1 or 2. If the field order in Save changes, this number and a new Load case
        /// have to change with it.
        /// </summary>
        public const Int32 SaveVersion = 2;
        public virtual Int32 GetSaveVersion()
        {
            return SaveVersion;
        }

        #region IPersistentData

        /// <summary>
        /// Holds the version last passed to Load and is used only to choose the reader for that
        /// version.
        /// </summary>
        [NonSerialized]
        private Int32 m_loadVersion;

        /// <summary>
        /// When true, a character that is dead at enable or start has its body destroyed at once.
        /// HandlePartyMemberPermanentDeath forces it to true.
        /// </summary>
        public bool ShouldDecay
        {
            get { return m_persistentHealth.ShouldDecay; }
            set { m_persistentHealth.ShouldDecay = value; }
        }

        /// <summary>
        /// Seconds of summon lifetime left. Any positive value marks a timed summon: OnTimeElapsed
        /// counts it down in effect time, OnyxUpdate unsummons it as soon as combat ends, and
        /// TryKillOrKnockOut kills it rather than knocking it out.
        /// </summary>
        public Single Lifetime
        {
            get { return m_persistentHealth.Lifetime; }
            set { m_persistentHealth.Lifetime = value; }
        }

        /// <summary>
        /// Forwards to the PersistentData field, so gameplay code and Save/Load read and write the
        /// same storage.
        /// </summary>
        private Single m_currentHealth
        {
            get { return m_persistentHealth.m_currentHealth; }
            set { m_persistentHealth.m_currentHealth = value; }
        }

        /// <summary>
        /// Counts down seconds until the party-death check. HandleKnockOut sets it for party
        /// members and OnyxUpdate consumes it.
        /// </summary>
        private float m_checkPartyDeathTimer
        {
            get { return m_persistentHealth.m_checkPartyDeathTimer; }
            set { m_persistentHealth.m_checkPartyDeathTimer = value; }
        }

        /// <summary>
        /// The single state behind IsDead, IsUnconscious and IsDeadOrUnconscious. It holds one
        /// value at a time, so a character is never dead and unconscious together.
        /// </summary>
        private GameData.DeathState DeathState
        {
            get { return m_persistentHealth.DeathState; }
            set { m_persistentHealth.DeathState = value; }
        }

        /// <summary>
        /// Created inline so the forwarding properties can be used before anything is loaded.
        /// </summary>
        [SerializeField]
        private PersistentData m_persistentHealth = new PersistentData();

        /// <summary>
        /// Only ShouldDecay goes through Unity serialization, so it can be set in the inspector.
        /// The NonSerialized fields reach disk only through Save and Load.
        /// </summary>
        [Serializable]
        class PersistentData
        {
            public bool ShouldDecay = true;

            [NonSerialized]
            public Single m_currentHealth = 100f;

            [NonSerialized]
            public Single Lifetime;

            [NonSerialized]
            // If positive, we need to check if the party is dead after this amount of time elapses,
            // starting from the time we became unconscious.
            public float m_checkPartyDeathTimer;

            [NonSerialized]
            public GameData.DeathState DeathState;
        }

        public virtual void PreSave()
        {
        }

        /// <summary>
        /// This component is included in every save.
        /// </summary>
        public virtual Boolean ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes five values in a fixed order: decay flag, lifetime, current health, party-death
        /// timer and death state. LoadVersion2 reads them back in exactly this order, so both
        /// methods must change together.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteBool(writer, m_persistentHealth.ShouldDecay);
            PersistentUtils.WriteFloat(writer, m_persistentHealth.Lifetime);
            // Don't need to write max health because we already will include BaseCharacter (which should incorporate health).
            PersistentUtils.WriteFloat(writer, m_persistentHealth.m_currentHealth);
            PersistentUtils.WriteFloat(writer, m_persistentHealth.m_checkPartyDeathTimer);
            PersistentUtils.WriteEnum(writer, m_persistentHealth.DeathState);
        }

        /// <summary>
        /// Writes the same fields as named JSON members joined by commas. No enclosing braces are
        /// written here.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonBool(writer, "ShouldDecay", m_persistentHealth.ShouldDecay);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "Lifetime", m_persistentHealth.Lifetime);
            // Don't need to write max health because we already will include BaseCharacter (which should incorporate health).
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "m_currentHealth", m_persistentHealth.m_currentHealth);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "m_checkPartyDeathTimer", m_persistentHealth.m_checkPartyDeathTimer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "DeathState", m_persistentHealth.DeathState);
        }

        /// <summary>
        /// Registers with SaveLoadManager before reading, then picks a field layout by version. Any
        /// version other than 1 or 2 throws, and no fields are read in that case.
        /// </summary>
        public virtual void Load(BinaryReader reader, Int32 version)
        {
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 2: LoadVersion2(reader); break;
                case 1: LoadVersion1(reader); break;
                default: throw new System.Exception("Invalid version number " + version + " passed into Health.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Reads the layout that Save writes today.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            m_persistentHealth.ShouldDecay = PersistentUtils.ReadBool(reader);
            m_persistentHealth.Lifetime = PersistentUtils.ReadFloat(reader);
            m_persistentHealth.m_currentHealth = PersistentUtils.ReadFloat(reader);
            m_persistentHealth.m_checkPartyDeathTimer = PersistentUtils.ReadFloat(reader);
            m_persistentHealth.DeathState = (GameData.DeathState)PersistentUtils.ReadEnum(reader, typeof(GameData.DeathState));
        }

        /// <summary>
        /// Version 1 has one extra float between current health and the party-death timer.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentHealth.ShouldDecay = PersistentUtils.ReadBool(reader);
            m_persistentHealth.Lifetime = PersistentUtils.ReadFloat(reader);
            m_persistentHealth.m_currentHealth = PersistentUtils.ReadFloat(reader);
            // Reading and discarding it keeps the reader positioned on the timer. Without this
            // read, the timer and death state would both be read from the wrong bytes.
            PersistentUtils.ReadFloat(reader); // legacy code no longer in this version.
            m_persistentHealth.m_checkPartyDeathTimer = PersistentUtils.ReadFloat(reader);
            m_persistentHealth.DeathState = (GameData.DeathState)PersistentUtils.ReadEnum(reader, typeof(GameData.DeathState));
        }

        #endregion

        #region Gibs, godgifts, cheats, misc

        /// <summary>
        /// Uses the gib data of the creature type when stats exist and that data is set. Otherwise
        /// it falls back to the global kith gibs.
        /// </summary>
        public GibGameData GibData
        {
            get
            {
                if (m_stats != null && !DataObject.IsNullOrEmpty(m_stats.CharacterStatsData.CreatureTypeGD))
                {
                    return m_stats.CharacterStatsData.CreatureTypeGD.GibData;
                }

                return GlobalReferencesGameData.Instance.KithGibs;
            }
        }

        /// <summary>
        /// Gibbing is off when NeverGib is set, when the player's gib option is disabled, or when
        /// no gib data can be resolved.
        /// </summary>
        public bool CanGib
        {
            get
            {
                if (NeverGib || !GameState.Option.GetOption(GameOption.BoolOption.GIBS) || DataObject.IsNullOrEmpty(GibData))
                {
                    return false;
                }
                return true;
            }
        }

        // This is true if damage killed, but the victim is halted
        // using status effects.
        public bool WillGib
        {
            get
            {
                // Both conditions are needed: Gib must have been requested, and gibbing must still
                // be allowed at the moment of reading.
                return m_shouldGib && CanGib;
            }
        }

        /// <summary>
        /// The flag is set before WillGib is checked, so that check reflects this request. OnGibbed
        /// and the combat event manager are told only when gibbing is allowed.
        /// </summary>
        public void Gib()
        {
            m_shouldGib = true;
            if (WillGib)
            {
                OnGibbed.Trigger(gameObject);
                if (CombatEventManager.Instance != null)
                {
                    CombatEventManager.Instance.OnCharacterGibbed(gameObject);
                }
            }
        }

        // This can't be const, because we don't load in GodGifts until after statics initialized, and it's not idempotent
        // to do so.
        public static bool HealthRegenerationRestricted = false;
        /// <summary>
        /// Runs once, before Health is first used. It calls the god-challenge handler once by hand
        /// so the regeneration restriction matches the current list before any list change arrives.
        /// </summary>
        static Health()
        {
            GameState.OnReset.Subscribe(OnGameStateReset);
            GameState.Option.EnabledGodChallenges.ListChanged += OnGodChallengesChanged;
            OnGodChallengesChanged(GameState.Option.EnabledGodChallenges, null);
        }

        /// <summary>
        /// While set, AddHealth turns incoming damage into zero and TryParry plays no flinch.
        /// Healing is not affected.
        /// </summary>
        public bool Invulnerable
        {
            get;
            set;
        }

        // If this character should never gib, set this to true. Otherwise,
        // it will gib if within its KithGib.
        [Tooltip("If set, this character will never gib.")]
        public bool NeverGib = false;

        // If this character should always gib when killed, set this to true.
        [Tooltip("If set, this character will always gib when killed.")]
        public bool AlwaysGib = false;

        /// <summary>
        /// Set by Gib and read through WillGib. Nothing in this component clears it.
        /// </summary>
        private bool m_shouldGib = false;

        /// <summary>
        /// Recomputes the flag from the whole challenge list rather than from the event arguments,
        /// which is why the static constructor can pass null for them.
        /// </summary>
        private static void OnGodChallengesChanged(object sender, ListChangedEventArgs e)
        {
            HealthRegenerationRestricted = GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.RestrictHealthRegenerationPredicate);
        }

        /// <summary>
        /// Clears the debug and cheat flags on a game reset. HealthRegenerationRestricted is left
        /// alone because it follows the god challenges.
        /// </summary>
        private static void OnGameStateReset(GameState.ResetStyle resetStyle)
        {
            NoDamage = false;
            BloodyMess = false;
            HideGrazes = false;
            PartyInvisible = false;
        }

        /// <summary>
        /// When set, AddHealth skips applying negative amounts, but it still runs notifications and
        /// popups for them.
        /// </summary>
        public static bool NoDamage = false;
        public static bool BloodyMess = false;
        /// <summary>
        /// When set, DoDamage hides the popup for graze results.
        /// </summary>
        public static bool HideGrazes = false;

        /// <summary>
        /// When set, MeetsTargetingRequirements rejects every active party member.
        /// </summary>
        public static bool PartyInvisible = false;

        /// <summary>
        /// Active party members never spawn gibs. An effect whose keyword the attack carries wins
        /// at once; otherwise the last effect with an empty keyword is used. For effects [A empty,
        /// B fire, C empty], a fire attack gives B and a null attack gives C.
        /// </summary>
        public void SpawnGibs(AttackBase attack)
        {
            if (PartyManager.Instance.IsActivePartyMember(this))
            {
                return;
            }

            string effectName = string.Empty;
            Vector3 position = transform.position;
            if (!DataObject.IsNullOrEmpty(GibData))
            {
                for (int i = 0; i < GibData.Effects.Length; i++)
                {
                    KeywordEffect effect = GibData.Effects[i];
                    if (attack != null && attack.HasKeyword(effect.Keyword))
                    {
                        effectName = effect.Effect;
                        break;
                    }
                    if (DataObject.IsNullOrEmpty(effect.Keyword))
                    {
                        effectName = effect.Effect;
                    }
                }

                AnimationBoneMapper boneMapper = ComponentUtils.GetComponent<AnimationBoneMapper>(gameObject);
                // The visual starts at the configured attach bone if the mapper finds it, and at
                // the character's own position otherwise.
                Transform bone = boneMapper ? boneMapper.GetBone(GibData.AttachPoint) : null;
                if (bone)
                {
                    position = bone.position;
                }
            }

            GameObject prefab = null;
            if (!string.IsNullOrEmpty(effectName))
            {
                prefab = ResourceManager.GetEffectsPrefab(effectName, null);
            }
            // Gib is called only when a prefab was found, so the gib state is never set without a
            // visual to go with it.
            if (prefab != null)
            {
                Gib();
                GameUtilities.LaunchEffect(prefab, 1.0f, position, null);
            }
        }

        #endregion

        #region OnyxBehavior methods

        /// <summary>
        /// If we just paged in a savegame where we died in the last moment,
        /// destroy the corpse immediately.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (IsDead && ShouldDecay)
            {
                DestroyBody();
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            // A character that starts dead or unconscious, for example from a loaded DeathState,
            // goes through HandleDeath or HandleKnockOut again with no killer or damage info. This
            // runs the events and side effects for the new instance.
            if (IsDead)
            {
                HandleDeath(null, null);

                if (ShouldDecay)
                {
                    DestroyBody();
                }
            }
            else if (IsUnconscious)
            {
                HandleKnockOut(null, null);
            }

            // Preload gib prefabs.
            if (!DataObject.IsNullOrEmpty(GibData))
            {
                // Looks up each configured gib effect ahead of time and throws the result away.
                // Only the lookup is needed here.
                for (int i = 0; i < GibData.Effects.Length; i++)
                {
                    if (!string.IsNullOrEmpty(GibData.Effects[i].Effect))
                    {
                        ResourceManager.GetEffectsPrefab(GibData.Effects[i].Effect, GibData);
                    }
                }
            }

            // Paired with the unsubscribe in OnyxDestroy.
            GameState.OnDifficultyChanged.Subscribe(OnDifficultyChanged);
        }
        /// <summary>
        /// New characters start at full health.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            CurrentHealth = MaxHealth;
        }

        /// <summary>
        /// The Loot component gets its own DestroyBody first, then the character object is
        /// destroyed with no delay.
        /// </summary>
        private void DestroyBody()
        {
            Loot loot = GetComponent<Loot>();
            if (loot != null)
            {
                loot.DestroyBody();
            }
            CharacterObjectManager.Instance.DestroyCharacter(gameObject, 0);
        }
        protected override void OnyxDestroy()
        {
            // Removes the handlers added in CacheComponents from the cached components before the
            // base teardown.
            UnsubscribeComponentEvents();
            base.OnyxDestroy();
            OnyxEventUtility.UnsubscribeSafe<Action<GameDifficulty>>(GameState.OnDifficultyChanged, OnDifficultyChanged);
        }

        /// <summary>
        /// Unsubscribes from the previously cached components before fetching them again, so
        /// calling this more than once does not attach duplicate handlers. The TacticalModeManager
        /// subscription is made even when the AI controller reference is null.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();
            UnsubscribeComponentEvents();
            m_stats = GetComponent<CharacterStats>();
            m_animationController = GetComponent<AnimationController>();
            m_aiController = GetComponent<AIController>();

            TacticalModeManager.SubscribeTimeElapsed(m_aiController, OnTimeElapsed);
            if (m_animationController != null)
            {
                m_animationController.OnTargetableToggled += OnAnimationTargetableToggled;
                m_animationController.OnTargetableOn += OnAnimationTargetableOn;
                m_animationController.OnTargetableOff += OnAnimationTargetableOff;
            }
            if (m_stats != null)
            {
                m_stats.OnLevelUp += OnLevelUp;
            }
        }
        private void UnsubscribeComponentEvents()
        {
            TacticalModeManager.UnsubscribeTimeElapsed(m_aiController, OnTimeElapsed);
            if (m_animationController != null)
            {
                m_animationController.OnTargetableToggled -= OnAnimationTargetableToggled;
                m_animationController.OnTargetableOn -= OnAnimationTargetableOn;
                m_animationController.OnTargetableOff -= OnAnimationTargetableOff;
            }
            if (m_stats != null)
            {
                m_stats.OnLevelUp -= OnLevelUp;
            }
        }
        /// <summary>
        /// The cached health must be reset before the heal so that MaxHealth already reflects the
        /// new level when health is filled to it.
        /// </summary>
        private void OnLevelUp(object sender, EventArgs e)
        {
            ResetCachedStats();
            SetCurrentHealth(MaxHealth);
        }
        /// <summary>
        /// Only flips the local flag. Unlike the On and Off handlers, it leaves the untargetable
        /// counter and the Faction alone.
        /// </summary>
        private void OnAnimationTargetableToggled(GameObject sender)
        {
            m_animationTargetable = !m_animationTargetable;
        }
        /// <summary>
        /// Each Off adds to the untargetable counter and each On removes one, so the animation
        /// events must come in pairs. The Faction component is switched off along with
        /// targetability.
        /// </summary>
        private void OnAnimationTargetableOff(GameObject sender)
        {
            m_animationTargetable = false;
            SetIsTargetable(false);
            Faction faction = GetComponent<Faction>();
            if (faction)
            {
                faction.enabled = false;
            }
        }
        private void OnAnimationTargetableOn(GameObject sender)
        {
            m_animationTargetable = true;
            SetIsTargetable(true);
            Faction faction = GetComponent<Faction>();
            if (faction)
            {
                faction.enabled = true;
            }
        }
        /// <summary>
        /// Only effect time shortens a summon's lifetime. The lifetime is clamped to zero at expiry
        /// so the positive-lifetime checks elsewhere stop matching. In tactical combat the unsummon
        /// is deferred through m_needsUnsummon; otherwise it happens at once.
        /// </summary>
        private void OnTimeElapsed(TimeType timeType, float deltaTime)
        {
            if (timeType == TimeType.EffectTime
                && Lifetime > 0f)
            {
                Lifetime = GenericAbility.DeductDuration(Lifetime, deltaTime);
                if (Lifetime <= 0f)
                {
                    Lifetime = 0f;
                    if (m_aiController != null
                        && TacticalModeManager.IsInTacticalCombat(m_aiController))
                    {
                        // Combat rolls need this to complete before death, so wait until the end of the turn.
                        m_needsUnsummon = true;
                    }
                    else
                    {
                        Unsummon();
                    }
                }
            }
        }
        /// <summary>
        /// Carries out an unsummon that OnTimeElapsed deferred during tactical combat.
        /// </summary>
        private void EndTurn()
        {
            if (m_needsUnsummon)
            {
                Unsummon();
            }
        }
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // A timed summon cannot outlive combat. Once combat ends it is unsummoned and the rest
            // of the frame's work is skipped.
            if (Lifetime > 0f
                && !GameState.InCombat)
            {
                Lifetime = 0f;
                Unsummon();
                return;
            }

            // Records base max health every frame so OnDifficultyChanged can measure how far it
            // moved.
            if (m_stats != null)
            {
                m_lastBaseMaxHealth = m_stats.BaseMaxHealth;
            }

            // The timer runs on frame time, so the party-death check fires about half a second
            // after a party member goes down, rather than during the knockout itself.
            if (m_checkPartyDeathTimer > 0.0f)
            {
                m_checkPartyDeathTimer -= Time.deltaTime;
                if (m_checkPartyDeathTimer <= 0.0f)
                {
                    CheckPartyDeath();
                    m_checkPartyDeathTimer = 0.0f;
                }
            }

            // Max and current health are read before any regeneration, so the animation ratio
            // below uses this frame's starting value.
            float max = MaxHealth;
            float current = CurrentHealth;
            // Regeneration needs all of these at once: the character is allowed to regenerate,
            // there is no combat, health is below max, and no conversation, scripted interaction
            // or cutscene is running.
            if (CanRegenerateHealth
                && !GameState.InCombat
                && current < max
                && !ConversationManager.Instance.IsConversationOrSIRunning()
                && !Cutscene.CutsceneActive)
            {
                bool regen = true;
                if (HealthRegenerationRestricted
                    && PartyManager.Instance != null
                    && PartyManager.Instance.IsActivePartyMember(gameObject))
                {
                    // Cannot regen when a GodGift is restricting health regeneration and
                    // we're a party member.
                    regen = false;
                }

                if (regen)
                {
                    // The regen timer is reset by damage in ResetHealthRegenTimer, so healing
                    // waits that delay after the last hit. Each frame then adds rate times frame
                    // time: at 2 per second and 0.02 s a frame that is 0.04 HP. DoNotRevive means
                    // an unconscious character gains nothing, and Hide keeps the ticks silent.
                    m_canRegenTimer -= Time.deltaTime;
                    if (m_canRegenTimer <= 0.0f)
                    {
                        AddHealth((AdjustedValue)(GetOutOfCombatRegenerationRate() * Time.deltaTime), null, null, null, HealBehavior.DoNotRevive, ReportingBehavior.Hide);
                    }
                }
            }

            if (m_animationController)
            {
                m_animationController.Health = current / max;
            }
        }

        /// <summary>
        /// Only an increase in base max health is passed on to current health, scaled by the stat
        /// multiplier. For example, a change from 50 to 60 with multiplier 2 adds 20 HP. A decrease
        /// leaves current health alone, and a zero recorded value means nothing has been measured
        /// yet, so no change is made.
        /// </summary>
        private void OnDifficultyChanged(GameDifficulty newDifficulty)
        {
            if (m_stats != null)
            {
                float baseMaxHealth = m_stats.BaseMaxHealth;
                if (m_lastBaseMaxHealth > 0f && baseMaxHealth > m_lastBaseMaxHealth)
                {
                    CurrentHealth += (baseMaxHealth - m_lastBaseMaxHealth) * m_stats.StatHealthMultiplier;
                }
                m_lastBaseMaxHealth = baseMaxHealth;
            }
        }

        #endregion

        #region Health Modification Methods

        // This is true if the target was hit with a display-worthy, hostile, attack.
        // (It's just bookkeeping to show attack prompts on hit).
        protected bool m_attackedByPlayer = false;

        public float MaxHealth
        {
            get
            {
                return GetMaxHealth();
            }
        }

        /// <summary>
        /// Fetches CharacterStats lazily if it was not cached yet. It falls back to 100 when the
        /// character has none.
        /// </summary>
        public float GetMaxHealth()
        {
            if (m_stats == null) // For some reason, this is an OnyxBehavior, whose bool conversion operator counts destroying.
            {
                m_stats = GetComponent<CharacterStats>();
            }

            if (m_stats)
            {
                return m_stats.GetMaxHealth();
            }
            else
            {
                return 100.0f;
            }
        }

        // HACK - Call this only after events have occured that could change max health
        // (e.g. health_max ability effects, endurance, or anything else that adjusts
        // a stat that flows into max health).
        // For some reason the cached max health is still being used in some cases even
        // after other things changed it.
        public void ResetCachedStats()
        {
            if (m_stats)
            {
                m_stats.ResetCachedHealth();
            }
        }

        /// <summary>
        /// Max health at the desired difficulty level
        /// </summary>
        public float BaseMaxHealth
        {
            get
            {
                if (m_stats == null) // For some reason, this is an OnyxBehavior, whose bool conversion operator counts destroying.
                {
                    m_stats = GetComponent<CharacterStats>();
                }

                if (m_stats)
                {
                    return m_stats.BaseMaxHealth;
                }
                else
                {
                    return 100.0f;
                }
            }
        }

        /// <summary>
        /// The rate at which the creature heals outside of combat.
        /// </summary>
        public float GetOutOfCombatRegenerationRate()
        {
            // Uses the global default rate when there are no stats, and the character's own
            // regeneration stat otherwise.
            return !m_stats ? GlobalGameSettingsGameData.Instance.NormalHealthRechargeRate
                            : m_stats.HealthRegenerationRate;
        }

        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the earlier field name.
        /// </summary>
        [HideInInspector]
        [FormerlySerializedAs("CanRegenerateStamina")]
        [Tooltip("If set, the character can passively regenerate health outside of combat.")]
        public Boolean CanRegenerateHealth = true;

        // We save the last base max health here and then adjust
        // the current health if the base max has increased (so that current health
        // benefits from difficulty like it does for the player).
        private float m_lastBaseMaxHealth;

        // Prevent flinching too frequently. This isn't currently set properly,
        // but maybe it can be.
        public Single HitReactInterval = 1.3f;

        /// <summary>
        /// The setter does no clamping; SetCurrentHealth does that. A NaN is logged and stored as
        /// 0, so a bad calculation cannot spread NaN through the later ratio checks.
        /// </summary>
        public Single CurrentHealth
        {
            get
            {
                return m_currentHealth;
            }
            private set
            {
                if (float.IsNaN(value))
                {
                    Debug.LogError("Prevented attempt to set '" + name + "' health to NaN.");
                    m_currentHealth = 0f;
                } else
                {
                    m_currentHealth = value;
                }
            }
        }

        /// <summary>
        /// Rounds up and never shows a negative number: 0.2 shows as 1 and -3 shows as 0. When
        /// health is hidden, a fixed GUI string is returned instead.
        /// </summary>
        public String CurrentHealthString()
        {
            if (HealthVisible)
            {
                return IntUtils.ToStringObfuscate(Mathf.Max(0, Mathf.CeilToInt(CurrentHealth)), "#0");
            }

            return GuiStringTable.GetText(1980);
        }

        public Boolean HealthVisible
        {
            get
            {
                // Could this be cached? It seems to be used for display only.
                return !m_stats.GetHideHealth();
            }
        }

        /// <summary>
        /// True while the health ratio is at or above the minimum of the first HUD health stage.
        /// </summary>
        public Boolean Uninjured
        {
            get
            {
                return CurrentHealth / MaxHealth >= InGameHUD.Instance.CharacterHealthStages[0].HealthRatioMin;
            }
        }

        public Single CurrentHealthRatio
        {
            get
            {
                return CurrentHealth / MaxHealth;
            }
        }

        /// <summary>
        /// The sign of the amount picks the message ID for healing or damage, and the absolute
        /// value is what gets printed.
        /// </summary>
        public void Report(string target, float amount, GameObject source, StatusEffectInstance sourceEffect)
        {
            Report(amount >= 0f ? 126 : 122, target, Mathf.Abs(amount), source, sourceEffect);
        }

        /// <summary>
        /// With a source, the next message ID is used, which takes a third name argument. That name
        /// comes from the status effect's display name, or from the source character's colored name
        /// if the effect gives none. Any error while formatting goes to the console in red and to
        /// the Unity log instead of being thrown.
        /// </summary>
        private void Report(int stringId, string target, float absAmount, GameObject source, StatusEffectInstance sourceEffect)
        {
            try
            {
                if (source != null)
                {
                    string sourceName = "*SourceError*";
                    if (sourceEffect != null)
                    {
                        sourceName = IDisplayNameUtilities.GetName(sourceEffect);
                    }
                    if ((sourceEffect == null || string.IsNullOrEmpty(sourceName)) && source)
                    {
                        sourceName = CharacterStatsUtility.NameColored(source);
                    }
                    Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(stringId + 1, Gender.Neuter),
                        target, FloatUtils.ToStringObfuscate(absAmount, "#0"), sourceName), gameObject, Color.white);
                }
                else
                {
                    Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(stringId, Gender.Neuter),
                        target, FloatUtils.ToStringObfuscate(absAmount, "#0")), gameObject, Color.white);
                }
            }
            catch (Exception e)
            {
                Console.AddMessage("Health.Report Error: " + e.Message, gameObject, Color.red);
                Debug.LogException(e, this);
            }
        }

        /// <summary>
        /// Restarts the wait before out-of-combat regeneration can begin. Every drop in health
        /// calls it.
        /// </summary>
        public void ResetHealthRegenTimer()
        {
            m_canRegenTimer = GlobalGameSettingsGameData.Instance.HealthRechargeDelay;
        }

        /// <summary>
        /// The first positive lifetime is taken as given, and later calls can only shorten it. From
        /// 10, SetLifetime(15) keeps 10 and SetLifetime(5) gives 5. When configured, the
        /// summon-duration status effect is added with its total duration set to the resulting
        /// lifetime.
        /// </summary>
        public void SetLifetime(float lifetime)
        {
            if (Lifetime <= 0f)
            {
                Lifetime = lifetime;
            }
            else
            {
                Lifetime = Mathf.Min(Lifetime, lifetime);
            }

            if (!DataObject.IsNullOrEmpty(GlobalReferencesGameData.Instance.SummonDurationEffect) && Lifetime > 0f)
            {
                StatusEffectAddResult result = m_stats.StatusEffectManager.AddNewEffect(GlobalReferencesGameData.Instance.SummonDurationEffect);
                result.StatusEffect.OverrideTotalDuration = Lifetime;
            }
        }

        /// <summary>
        /// Effects collected here are launched at the character's position by PlayDeathEffects,
        /// which runs from both Unsummon and HandleDeath.
        /// </summary>
        public void AddDeathVisualEffect(GameObject effect)
        {
            m_onDeathVfx.Add(effect);
        }

        private List<GameObject> m_onDeathVfx = new List<GameObject>();

        public void PlayDeathEffects()
        {
            for (int i = 0; i < m_onDeathVfx.Count; i++)
            {
                GameUtilities.LaunchEffect(m_onDeathVfx[i], 1.0f, transform.position, null);
            }
        }

        /// <summary>
        /// Party membership is read before the character is destroyed, and the party-death check
        /// runs after. An animal companion is taken off its summoner's companion manager; any other
        /// summon is taken off the summoner's AI child list. Unsummon sets DeathState directly and
        /// does not go through HandleDeath.
        /// </summary>
        public void Unsummon()
        {
            bool playerchar = false;
            if (PartyManager.Instance != null
                && PartyManager.Instance.IsActivePartyMember(gameObject))
            {
                playerchar = true;
            }

            if (m_aiController != null)
            {
                m_aiController.KillSummonedCreatures(false);
            }

            SummonedCharacter summoned = GetComponent<SummonedCharacter>();
            if (summoned != null)
            {
                SavedGameObject summoner = summoned.Summoner;
                if (summoner.GameObject != null)
                {
                    AnimalCompanionManager ac = summoned.Summoner.GetComponent<AnimalCompanionManager>();
                    if (ac)
                    {
                        ac.RemoveAnimalCompanion(gameObject);
                    }
                    else
                    {
                        AIController manager = summoned.Summoner.GetComponent<AIController>();
                        if (manager != null)
                        {
                            manager.RemoveChildSummon(gameObject);
                        }
                    }
                }
            }

            PlayDeathEffects();

            DeathState = GameData.DeathState.Dead;
            if (CharacterObjectManager.Instance)
            {
                CharacterObjectManager.Instance.DestroyCharacter(gameObject, 0);
            }

            if (playerchar)
            {
                CheckPartyDeath();
            }
        }

        /// <summary>
        /// A healer with stats adjusts the amount by its healing stat. If the result is zero or
        /// negative and the healer is not in the active party, the difficulty damage multiplier is
        /// also applied and recorded in the breakdown. Without healer stats, the amount comes back
        /// unchanged.
        /// </summary>
        private AdjustedValue AdjustDirectHealthChange(AdjustedValue amount, GameObject healer, StatBreakdown breakdown = null)
        {
            CharacterStats healerStats = ComponentUtils.GetComponent<CharacterStats>(healer);
            if (healerStats != null)
            {
                amount = healerStats.AdjustHealing(null, amount, null, breakdown);

                // If an enemy attempts to heal, also adjust their healing based on difficulty
                if (amount <= 0f && !PartyManager.Instance.IsActivePartyMember(healer))
                {
                    amount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown,
                        CharacterStats.GetEnemyDamageMultiplierForDifficulty(this), StringTableType.Gui, 166));
                }
            }
            return amount;
        }

        /// <summary>
        /// With Revive, AddHealth first wakes an unconscious target and then applies the amount.
        /// With DoNotRevive, healing an unconscious target returns 0.
        /// </summary>
        public enum HealBehavior
        {
            DoNotRevive,
            Revive
        }

        /// <summary>
        /// Popoff shows floating text over the character, CombatLog writes a line through Report,
        /// and PopoffAndCombatLog does both.
        /// </summary>
        public enum ReportingBehavior
        {
            Hide,
            PopoffOnly,
            CombatLogOnly,
            PopoffAndCombatLog,
        }

        /// <summary>
        /// Similar to AddHealth, but includes adjusting the heal amount by the healer's Healing stat.
        /// </summary>
        /// <returns>The number of health points gained (it only 'gains' actual health if you're alive).</returns>
        public AdjustedValue AddHealthWithStatAdjustments(AdjustedValue amount, GameObject source = null, DamageInfo damageInfo = null, StatusEffectInstance sourceEffect = null, StatBreakdown breakdown = null, HealBehavior healBehavior = HealBehavior.DoNotRevive, ReportingBehavior reportingBehavior = ReportingBehavior.PopoffOnly)
        {
            return AddHealth(AdjustDirectHealthChange(amount, source, breakdown), source, damageInfo, sourceEffect, healBehavior, reportingBehavior);
        }

        /// <summary>
        /// This is the main method for changing the health of an actor. This could be
        /// animal companions or actual player characters too, and not just NPCs.
        /// </summary>
        /// <returns>The number of health points gained (it only 'gains' actual health if you're alive).</returns>
        public AdjustedValue AddHealth(AdjustedValue amount, GameObject source = null, DamageInfo damageInfo = null, StatusEffectInstance sourceEffect = null, HealBehavior healBehavior = HealBehavior.DoNotRevive, ReportingBehavior reportingBehavior = ReportingBehavior.PopoffOnly)
        {
            // A disabled component or a dead character takes no change and reports 0.
            if (!enabled)
            {
                return 0;
            }
            if (IsDead)
            {
                return 0;
            }

            // On a revive, Revive first raises health to at least 1 and the amount is added after
            // that. A heal of 10 on an unconscious character at 0 therefore ends at 11, capped at
            // max.
            if (IsUnconscious)
            {
                if (healBehavior == HealBehavior.Revive)
                {
                    Revive(source);
                }
                else
                {
                    return 0;
                }
            }

            // Any damage, or any hostile attack, from a player-faction source marks the character
            // as attacked by the player.
            Faction sourceFaction = ComponentUtils.GetComponent<Faction>(source);
            if (sourceFaction && sourceFaction.IsInPlayerFaction)
            {
                if ((damageInfo != null && damageInfo.AttackIsHostile)
                    || amount < 0)
                {
                    m_attackedByPlayer = true;
                }
            }

            // Party members take no damage during cutscenes.
            bool inCutscene = PartyManager.Instance.IsActivePartyMember(this.gameObject) && Cutscene.CutsceneActive;
            // Only damage is cancelled here. Healing still goes through during cutscenes and while
            // invulnerable.
            if (amount < 0 && (inCutscene || Invulnerable))
            {
                amount = 0f;
            }

            // HACK - This fixes the save game with a 9000 HP companion. Would be better to have better save game handling.
            if (CurrentHealth > MaxHealth)
            {
                SetCurrentHealth(MaxHealth);
                ResetHealthRegenTimer();
            }

            // Captured after the over-max clamp, so the returned change is measured from the
            // clamped value.
            Single oldHealth = CurrentHealth;

            // This case is needed for SetIncapacitationStatuses
            if (damageInfo == null)
            {
                // Callers without a DamageInfo get one built here with the negated amount. It
                // counts as hostile if the amount is damage or the source effect is hostile.
                damageInfo = new DamageInfo(gameObject, -amount, null);
                damageInfo.AttackIsHostile = damageInfo.AttackIsHostile || (float) amount < 0 || (sourceEffect != null && sourceEffect.GameData.IsHostile);
            }

            bool healMultApplied = false;
            bool healModified = false;

            // The heal multiplier from status effects scales every heal. A value between 0 and 1
            // flags reduced healing and exactly 0 flags blocked healing, and the warnings are
            // shown later. For example, a heal of 20 at 0.5 becomes 10 with a warning, and at 1.5
            // it becomes 30 with none.
            if (amount > 0)
            {
                if (m_stats != null)
                {
                    var healMult = (float) m_stats.StatusEffectManager.CalculateValueForStat(StatusEffectType.BonusHealMult);
                    amount.Multiply(healMult);

                    if (healMult > 0 && healMult < 1)
                    {
                        healMultApplied = true;
                    }
                    else if (healMult == 0)
                    {
                        healModified = true;
                    }
                }
            }
            else if (amount < 0)
            {
                ResetHealthRegenTimer();
            }

            // With NoDamage on, damage is still notified and shown, but health is left untouched.
            if (!(amount < 0 && NoDamage))
            {
                // SetCurrentHealth can already trigger death or knockout here, before any of the
                // notifications below. The amount is rewritten to the real change only when the
                // result reaches max or zero. At 95/100, a heal of 20 reports 5; at 10 HP, a hit
                // of 30 reports -10. Values in between keep the requested amount.
                SetCurrentHealth(CurrentHealth + amount, source, damageInfo);

                // CurrentHealth may not be oldHealth + amount because SetCurrentHealth
                // can clamp it.
                if (CurrentHealth >= MaxHealth)
                {
                    amount = (CurrentHealth - oldHealth);
                }
                else if (CurrentHealth <= 0f)
                {
                    amount = (CurrentHealth - oldHealth);
                }
            }

            // Not happy we're adjusting the bullet object here, but... couldn't find another good solution and...
            if (damageInfo != null)
            {
                // Lets the attack system read the damage actually applied, as a positive number
                // for damage.
                damageInfo.FinalAdjustedDamage = -amount;
            }

            // A zero amount still counts as damage when the player was the attacker, so scripts
            // and AI react to misses and blocked hits.
            if (amount > 0)
            {
                NotifyHealed(amount, source, damageInfo);
            }
            else if (amount < 0
                || m_attackedByPlayer)
            {
                NotifyDamaged(-amount, source, damageInfo);
            }

            // Nothing is shown for zero changes. Heal-multiplier warnings appear before the number
            // so the popups come in a readable order.
            if (amount != 0)
            {
                if (reportingBehavior == ReportingBehavior.PopoffOnly
                    || reportingBehavior == ReportingBehavior.PopoffAndCombatLog)
                {
                    if (healMultApplied)
                    {
                        UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(4341), gameObject);
                    }

                    if (healModified)
                    {
                        UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(4342), gameObject);
                    }

                    if (damageInfo != null)
                    {
                        UIPopcornTextManager.ShowNumber(damageInfo, gameObject);
                    }
                    else
                    {
                        UIPopcornTextManager.ShowNumber(-amount, gameObject);
                    }
                }
                if (reportingBehavior == ReportingBehavior.CombatLogOnly
                    || reportingBehavior == ReportingBehavior.PopoffAndCombatLog)
                {
                    Report(CharacterStatsUtility.NameColored(this.gameObject), amount, source, sourceEffect);
                }
            }

            // Do this last so focusReceived is last to ensure proper poppup text order
            if (amount < 0)
            {
                TryParry(source, damageInfo);
            }

            return amount;
        }

        /// <summary>
        /// Needs an AI controller. A hit on a target that is not invulnerable plays a flinch. A
        /// miss has a one-in-two chance to parry, and only when the attack was armed melee, was the
        /// attacker's primary or secondary weapon attack, and the defender's primary attack is also
        /// armed melee.
        /// </summary>
        private void TryParry(GameObject source, DamageInfo damageInfo)
        {
            if (m_aiController != null)
            {
                if (!damageInfo.IsMiss && !Invulnerable)
                {
                    if (m_animationController)
                    {
                        m_animationController.PlayFlinch();
                    }
                }
                else if (damageInfo.IsMiss && OEIRandom.Chance(0.5f)) // 50% parry chance on miss
                {
                    AttackMelee meleeAtk = damageInfo.Attack as AttackMelee;
                    if (meleeAtk != null && !meleeAtk.AttackMeleeData.IsUnarmed)
                    {
                        Equipment equipment = source.GetComponent<Equipment>();
                        if (equipment)
                        {
                            if (damageInfo.Attack == equipment.PrimaryAttack ||
                                damageInfo.Attack == equipment.SecondaryAttack)
                            {
                                Equipment e = GetComponent<Equipment>();
                                if (e)
                                {
                                    AttackMelee meleeAtk2 = e.PrimaryAttack as AttackMelee;
                                    if (meleeAtk2 != null && !meleeAtk2.AttackMeleeData.IsUnarmed)
                                    {
                                        if (m_animationController)
                                        {
                                            m_animationController.PlayParry(damageInfo.Attack.WeaponOrigin);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the damage as coming from the player before applying raw damage with no source
        /// object.
        /// </summary>
        public AdjustedValue ApplyDamageDirectlyAsPlayer(AdjustedValue amount)
        {
            m_attackedByPlayer = true;
            return DoDamage(amount, DamageType.Raw, null, null);
        }

        public AdjustedValue DoDamage(AdjustedValue amount)
        {
            return DoDamage(amount, DamageType.Raw, null, null);
        }

        public AdjustedValue DoDamage(AdjustedValue amount, DamageType damageType, StatusEffectInstance sourceEffect)
        {
            // Damage from a status effect is credited to the object that owns the effect.
            return DoDamage(amount, damageType, sourceEffect.GetStatusEffectOriginGameObjectOwner(), sourceEffect);
        }

        public AdjustedValue DoDamage(AdjustedValue amount, DamageType damageType, GameObject source)
        {
            return DoDamage(amount, damageType, source, null);
        }

        /// <summary>
        /// Every convenience overload builds a DamageInfo with the attacker and damage type filled
        /// in and goes through DoDamage(DamageInfo), so all of them share the same stat adjustments
        /// and reporting.
        /// </summary>
        private AdjustedValue DoDamage(AdjustedValue amount, DamageType damageType, GameObject source, StatusEffectInstance sourceEffect)
        {
            DamageInfo damageInfo = new DamageInfo(gameObject, amount, null);
            damageInfo.Attacker = source;
            damageInfo.DamageType = damageType;
            amount.BaseValue = -amount.BaseValue;

            return DoDamage(damageInfo, sourceEffect);
        }

        /// <summary>
        /// All of the damage in the game ends up here: calculates the final damage,
        /// triggers and modifies it if necessary, then applies the change in health.
        /// </summary>
        public AdjustedValue DoDamage(DamageInfo damageInfo, StatusEffectInstance sourceEffect = null)
        {
            // Null damage or damage flagged to negate its effects changes nothing and reports 0.
            if (damageInfo == null || damageInfo.NegateEffects)
            {
                return 0;
            }

            // Calculate final damage taken based on current stats, if available
            // NOTE - Currently, the Attacker (CharacterStats.OwnerObject) is only correct if the damage is caused through the attack system,
            // not if caused directly by the ability.
            float finalDamage;
            // Stats turn raw damage into damage taken. Without stats, the raw amount is used as it
            // is.
            if (m_stats != null)
            {
                finalDamage = m_stats.CalculateDamageTaken(damageInfo);
            }
            else
            {
                finalDamage = (float)damageInfo.DamageAmount;
            }

            // The popup appears only for hostile attacks that do damage, for misses that come from
            // an ability, and for grazes while HideGrazes is off. Everything else is applied
            // silently.
            bool showAttacks = (damageInfo.AttackIsHostile
                && (damageInfo.Damage == null || damageInfo.Damage.DoesDamage)
                && (!damageInfo.IsMiss || damageInfo.Ability != null)
                && (!damageInfo.IsGraze || !HideGrazes));

            // Damage is passed in as negative health and the result is negated back, so the caller
            // gets the positive damage actually taken. For example, 12 damage at 5 HP returns 5.
            return -AddHealth(-finalDamage, damageInfo.Attacker, damageInfo, sourceEffect, HealBehavior.DoNotRevive, showAttacks ? ReportingBehavior.PopoffOnly : ReportingBehavior.Hide);
        }

        /// <summary>
        /// Dead characters ignore this call. Without CanDie, health cannot drop below 1. Otherwise
        /// the floor is 0, and respectMax decides whether max health caps the value. For an
        /// unconscious character outside loading, neither branch runs, so health keeps its old
        /// value.
        /// </summary>
        public void SetCurrentHealth(float value, GameObject source = null, DamageInfo damageInfo = null, bool respectMax = true)
        {
            if (IsDead)
            {
                return;
            }

            float oldHealth = CurrentHealth;

            if (!CanDie)
            {
                if (respectMax)
                {
                    CurrentHealth = Mathf.Clamp(value, 1, MaxHealth);
                }
                else
                {
                    CurrentHealth = Mathf.Max(value, 1);
                }
            }
            else if (GameState.IsLoading || !IsUnconscious)
            {
                // 12/2/13: Added !IsUnconscious
                // The reason for this is some abilities (Threatening Aura)
                // would do damage (trigger OnDamaged) which would cause our
                // health to be clamped at 0 here, which would prevent us
                // from going to unconsciousness.
                if (respectMax)
                {
                    CurrentHealth = Mathf.Clamp(value, 0, MaxHealth);
                }
                else
                {
                    CurrentHealth = Mathf.Max(value, 0);
                }
            }

            // Any drop in health restarts the regeneration delay, whatever the caller.
            if (CurrentHealth < oldHealth)
            {
                ResetHealthRegenTimer();
            }

            if (CurrentHealth <= 0f)
            {
                // May not be negative now that we respect both upper and lower bounds.
                CurrentHealth = 0;
                // Reaching zero hands the source and damage to the kill-or-knockout decision.
                TryKillOrKnockOut(source, damageInfo);
            }
        }

        /// <summary>
        /// Chooses the destroyed wording over the killed wording in LogKill. It is set by Kill when
        /// destroying, and by LogKill itself for Destructible objects.
        /// </summary>
        private bool m_destroyed = false;

        /// <summary>
        /// Raises OnHealed with the damage info, the source and this object.
        /// </summary>
        private void NotifyHealed(float amount, GameObject source, DamageInfo damageInfo)
        {
            OnHealed.Trigger(gameObject, new CombatEventArgs(damageInfo, source, gameObject));
        }

        /// <summary>
        /// The AI hears about every call. Hostile attacks run the attack scripts and OnAttacked
        /// even at zero damage, and only after that does zero damage return early. Real damage then
        /// resets regeneration, raises OnDamaged, informs analytics and the attacker's stats, and
        /// checks the health thresholds.
        /// </summary>
        private void NotifyDamaged(float amount, GameObject source, DamageInfo damageInfo)
        {
            if (m_aiController != null)
            {
                m_aiController.NotifyAttacked(source, damageInfo, amount);
            }

            var args = new CombatEventArgs(damageInfo, source, gameObject);

            ScriptEvent script;
            if (damageInfo.AttackIsHostile)
            {
                script = GetComponent<ScriptEvent>();
                if (script)
                {
                    script.ExecuteScript(ScriptEvent.ScriptEvents.OnAttacked);
                    if (m_attackedByPlayer)
                    {
                        script.ExecuteScript(ScriptEvent.ScriptEvents.OnAttackedByParty);
                    }
                }

                OnAttacked.Trigger(gameObject, args);
            }

            if (amount == 0f)
            {
                return;
            }

            ResetHealthRegenTimer();

            OnDamaged.Trigger(gameObject, args);

            if (!Cutscene.CutsceneActive && m_stats != null && amount > 0 && AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.CharacterReceiveDamage(gameObject, amount, damageInfo);
            }

            bool partyCharacter = PartyManager.Instance.IsActivePartyMember(gameObject);
            CharacterStats sourceStats = ComponentUtils.GetComponent<CharacterStats>(source);
            if (sourceStats != null)
            {
                sourceStats.NotifyDamageDealt(args);
            }

            // The ratio before the hit comes from the DamageInfo, so a single large hit can cross
            // several thresholds. Going from 80% to 20% runs the 75, 50 and 25 scripts in that
            // order.
            float oldRatio = damageInfo.TargetOriginalHealth / MaxHealth;
            float newRatio = CurrentHealthRatio;

            ScriptEvent healthThresholdEvent;
            if (oldRatio > 0.75f && newRatio <= 0.75f)
            {
                healthThresholdEvent = GetComponent<ScriptEvent>();
                if (healthThresholdEvent)
                {
                    healthThresholdEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnHealthPercent75);
                }
            }
            if (oldRatio > 0.5f && newRatio <= 0.5f)
            {
                healthThresholdEvent = GetComponent<ScriptEvent>();
                if (healthThresholdEvent)
                {
                    healthThresholdEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnHealthPercent50);
                }
            }
            // Only crossing 25% brings low-health chatter, plus the auto-pause and tutorial for
            // party members.
            if (oldRatio > 0.25f && newRatio <= 0.25f)
            {
                healthThresholdEvent = GetComponent<ScriptEvent>();
                if (healthThresholdEvent)
                {
                    healthThresholdEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnHealthPercent25);
                }

                if (partyCharacter)
                {
                    GameState.AutoPause(AutoPauseOptions.PauseEvent.LowHealth, gameObject);
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberLowHealth);
                }

                ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.LowHealth, gameObject);
            }

            if (partyCharacter)
            {
                GameState.AutoPause(AutoPauseOptions.PauseEvent.CharacterDamaged, gameObject, source);
            }

            PlayDamagedGrunt();

            Faction srcFaction = ComponentUtils.GetComponent<Faction>(source);
            Faction thisFaction = GetComponent<Faction>();
            // Friendly-fire chatter needs both factions to exist and be friendly, and the source
            // must be a different object from this one.
            if (srcFaction != null
                && thisFaction != null
                && srcFaction.GetRelationship(thisFaction) == Relationship.Friendly
                && gameObject != source.gameObject)
            {
                ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.HitByFriendlyFire, gameObject);
            }
        }

        /// <summary>
        /// The sound-set chatter is always requested. If the speaker data is empty or has no
        /// chatter file, the animation's hit-react audio is played as well, so a character without
        /// chatter still makes a sound.
        /// </summary>
        private void PlayDamagedGrunt()
        {
            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.DamagedGrunt, gameObject);
            
            SpeakerGameData speaker = null;
            CharacterStats stats = gameObject.GetComponent<CharacterStats>();
            if (stats != null)
            {
                speaker = stats.Speaker;
                if (speaker.IsEmpty() || speaker.ChatterFile == Guid.Empty)
                {
                    AnimationAudioPlayer audio = gameObject.GetComponent<AnimationAudioPlayer>();

                    if (audio != null)
                    {
                        audio.PlayAIEventEnter(AnimationAIAudioEventType.HitReact);
                    }
                }
            }
        }

        /// <summary>
        /// Kills the object with Destroy or gibbing.
        /// This is quite brutal, consider using the other methods unless
        /// you have no choice.
        /// </summary>
        public void KillAsPlayer()
        {
            m_attackedByPlayer = true;
            Kill(null);
        }
        /// <summary>
        /// Nothing happens while CanDie is false, even when destroy is set. A corpse that is
        /// already dead is only gibbed, if allowed, and removed when destroy is set. A living
        /// target is killed first, then gibbed and removed when destroy or AlwaysGib is set.
        /// </summary>
        public void Kill(GameObject source = null, DamageInfo damage = null, Boolean destroy = false)
        {
            if (!CanDie)
            {
                return;
            }

            if (IsDead)
            {
                if (destroy)
                {
                    if (CanGib)
                    {
                        SpawnGibs(null);
                    }

                    DestroyBody();
                }
            }
            else
            {
                m_destroyed = destroy;

                TryKill(source, damage);

                if (destroy || AlwaysGib)
                {
                    if (CanGib)
                    {
                        SpawnGibs(null);
                    }

                    DestroyBody();
                }
            }
        }

        /// <summary>
        /// TryKnockOut repeats this check, and it may delay the knockout through a status effect.
        /// </summary>
        public void KnockOut(GameObject source, DamageInfo damage)
        {
            if (IsDeadOrUnconscious)
            {
                return;
            }

            TryKnockOut(source, damage);
        }

        #endregion

        #region Targeting and Interaction

        /// <summary>
        /// A PreventDeath status effect makes the character immortal. SetCurrentHealth then keeps
        /// at least 1 HP, and Kill, TryKill and the injury limit will not kill.
        /// </summary>
        public bool CanDie
        {
            get
            {
                if (m_stats != null
                    && m_stats.StatusEffectManager != null
                    && m_stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.PreventDeath))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsDead
        {
            get
            {
                return DeathState == DeathState.Dead;
            }
        }
        public bool IsUnconscious
        {
            get
            {
                return DeathState == DeathState.Unconscious;
            }
        }
        public bool IsDeadOrUnconscious
        {
            get
            {
                return IsDead || IsUnconscious;
            }
        }

        public bool IsUnconsciousButNotDead
        {
            get
            {
                return IsUnconscious && !IsDead; 
            }
        }
        
        /// <summary>
        /// The plain check requires a living, conscious target.
        /// </summary>
        public Boolean IsTargetable()
        {
            return IsTargetable(DeathState.Alive);
        }

        /// <summary>
        /// Active party members can always be picked with the cursor. While the player previews an
        /// attack, that attack's target rules decide. Otherwise the plain alive check applies.
        /// </summary>
        public Boolean IsTargetableByCursor()
        {
            if (PartyManager.Instance.IsActivePartyMember(gameObject))
            {
                return true;
            }

            if (GameState.PlayerCharacter != null
                && GameState.PlayerCharacter.CastingAttack != null)
            {
                // Player must be previewing an attack, default to alive combat touchies.
                return IsTargetableByAttack(GameState.PlayerCharacter.CastingAttack);
            }

            return IsTargetable();
        }

        public Boolean IsTargetable(DeathState allowedDeathState)
        {
            if (!MeetsDeathStateRequirement(allowedDeathState))
            {
                return false;
            }

            return MeetsTargetingRequirements();
        }

        /// <summary>
        /// Skips the death-state check, so dead or unconscious characters pass if the other
        /// targeting rules allow it.
        /// </summary>
        public bool DecisionTreeIsTargetable()
        {
            return MeetsTargetingRequirements();
        }

        /// <summary>
        /// Alive means neither dead nor unconscious, and the other two states must match exactly.
        /// Any other value throws.
        /// </summary>
        public bool MeetsDeathStateRequirement(DeathState allowedDeathState)
        {
            switch (allowedDeathState)
            {
                case DeathState.Alive:
                    return !this.IsDeadOrUnconscious;
                case DeathState.Unconscious:
                    return this.IsUnconscious;
                case DeathState.Dead:
                    return this.IsDead;
            }
            throw new ArgumentOutOfRangeException("allowedDeathState");
        }

        private bool m_animationTargetable = true;

        /// <summary>
        /// Rejects the character while any untargetable request is open, while the designer flag or
        /// the animation flag is off, while the component is inactive, while the AI is busy or
        /// invisible, or for party members while PartyInvisible is set.
        /// </summary>
        public bool MeetsTargetingRequirements()
        {
            if (m_untargetableCounter > 0
                || !m_canBeTargeted
                || !m_animationTargetable
                || !isActiveAndEnabled)
            {
                return false;
            }

            if (m_aiController != null)
            {
                if (m_aiController.IsBusy || m_aiController.IsInvisible)
                {
                    return false;
                }
            }
            if (PartyInvisible
                && PartyManager.Instance.IsActivePartyMember(gameObject))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works as a counter. Each false needs a matching true, and extra trues stop at zero. Off,
        /// off, on leaves the counter at 1, so the character is still untargetable.
        /// </summary>
        public void SetIsTargetable(bool value)
        {
            if (value)
            {
                m_untargetableCounter = Mathf.Max(0, m_untargetableCounter - 1);
            }
            else
            {
                m_untargetableCounter += 1;
            }
        }

        /// <summary>
        /// Set in the inspector to turn targeting off entirely, separate from the counter.
        /// FormerlySerializedAs keeps values saved under the earlier name.
        /// </summary>
        [Tooltip("Can this character be attacked?")]
        [SerializeField]
        [FormerlySerializedAs("CanBeTargeted")]
        private bool m_canBeTargeted = true;
        private int m_untargetableCounter = 0;

        /// <summary>
        /// When an attack is given, it alone decides, and it may accept dead or unconscious
        /// targets. Without one, the target must be alive.
        /// </summary>
        public bool IsTargetableByAttack(AttackBase attack)
        {
            if (attack != null)
            {
                return attack.IsValidTarget(gameObject);
            }

            if (!IsTargetable(DeathState.Alive))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only an unconscious character can be revived; dead characters are left as they are.
        /// Health is raised to at least 1, bonded grief is removed from the linked companion and
        /// summoner, and OnRevived fires.
        /// </summary>
        public void Revive(GameObject healer = null)
        {
            if (DeathState == DeathState.Unconscious)
            {
                DeathState = DeathState.Alive;
            }
            else
            {
                return;
            }

            if (CurrentHealth <= 0f)
            {
                CurrentHealth = 1;
            }

            RemoveGrief(SummonedCharacter.FindAnimalCompanionSummoner(gameObject));
            RemoveGrief(GameUtilities.FindAnimalCompanion(gameObject)); 
            OnRevived.Trigger(gameObject, new CombatEventArgs(healer, gameObject));
        }

        /// <summary>
        /// With injuries disabled, this returns null. At the injury limit, a character that can die
        /// is killed, except on story-time difficulty, and no new injury is added in either case.
        /// Below the limit, the injury table for the damage type is walked for the first affliction
        /// not already present. Fatigue and then maimed follow as fallbacks, and an on-screen
        /// warning appears if none can be added.
        /// </summary>
        public StatusEffectInstance AddInjury(GameObject source, DamageInfo damage)
        {
            if (GameState.Option.GetOption(GameOption.BoolOption.DISABLE_INJURIES))
            {
                return null;
            }

            int numInjuries = CountInjuries();
            if (CanDie && numInjuries >= GlobalGameSettingsGameData.Instance.MaximumInjuriesBeforeDeath)
            {
                if (GameState.Instance && !GameState.Instance.IsDifficultyStoryTime)
                {
                    TryKill(source, damage);
                    if (AnalyticsManager.Instance != null)
                    {
                        AnalyticsManager.Instance.CharacterReceiveInjury(gameObject, InstanceID.GetObjectID(source), source.name, numInjuries + 1, true);
                    }
                }
                return null;
            }

            if (PartyManager.Instance.IsActivePartyMember(gameObject))
            {
                // Tutorials fire on a party member's first injury and on the injury that reaches
                // the limit. With a limit of 4, that is when the count goes from 3 to 4.
                if (numInjuries == 0)
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberInjury);
                }
                else if (numInjuries + 1 == GlobalGameSettingsGameData.Instance.MaximumInjuriesBeforeDeath)
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberMaxInjuries);
                }
            }

            DamageType type = damage == null ? DamageType.None : damage.DamageType;
            InjuryList injuries = GlobalReferencesGameData.Instance.DamageTypeInjuries[(int)type];
            int i;
            for (i = 0; i < injuries.Injuries.Count; i++)
            {
                StatusEffectInstance instance = TryAddInjury(injuries.Injuries[i]);
                if (instance != null)
                {
                    return instance;
                }
            }

            StatusEffectInstance fatigue = TryAddFatigue();
            if (fatigue != null)
            {
                return fatigue;
            }

            UIDebug.LogOnScreenWarning("Failed to apply an injury for damage type '" + type + "'.", this, UIDebug.Department.Design, 10.0f);

            return null;
        }

        /// <summary>
        /// The UI is told only when an injury was actually added. The return value says whether one
        /// was.
        /// </summary>
        public bool AddInjuryByScript(GameObject source, AfflictionGameData affliction, bool tryKill)
        {
            StatusEffectInstance newEffect = AddInjury(source, affliction, tryKill);
            if (newEffect != null)
            {
                UIInteractionManager.ReportInjury(newEffect);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Follows the same limit and tutorial rules as the damage-type version, but adds one given
        /// affliction. It kills only when tryKill is set, building its own DamageInfo for that
        /// kill.
        /// </summary>
        public StatusEffectInstance AddInjury(GameObject source, AfflictionGameData affliction, Boolean tryKill)
        {
            if (GameState.Option.GetOption(GameOption.BoolOption.DISABLE_INJURIES))
            {
                return null;
            }

            int numInjuries = CountInjuries();
            if (CanDie && numInjuries >= GlobalGameSettingsGameData.Instance.MaximumInjuriesBeforeDeath)
            {
                if (tryKill && GameState.Instance && !GameState.Instance.IsDifficultyStoryTime)
                {
                    DamageInfo damage = new DamageInfo();
                    damage.Attacker = source;
                    damage.Target = gameObject;
                    TryKill(source, damage);
                    if (AnalyticsManager.Instance != null)
                    {
                        AnalyticsManager.Instance.CharacterReceiveInjury(gameObject, InstanceID.GetObjectID(source), source.name, CountInjuries() + 1, true);
                    }
                }
                return null;
            }

            if (PartyManager.Instance.IsActivePartyMember(gameObject))
            {
                if (numInjuries == 0)
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberInjury);
                }
                else if (numInjuries + 1 == GlobalGameSettingsGameData.Instance.MaximumInjuriesBeforeDeath)
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberMaxInjuries);
                }
            }

            StatusEffectInstance instance = TryAddInjury(affliction) ?? TryAddFatigue();
            return instance;
        }

        /// <summary>
        /// Tries fatigue first and then maimed, each only when it is configured and not already on
        /// the character.
        /// </summary>
        private StatusEffectInstance TryAddFatigue()
        {
            if (!DataObject.IsNullOrEmpty(GlobalReferencesGameData.Instance.FatigueAffliction))
            {
                StatusEffectInstance fatigue = TryAddInjury(GlobalReferencesGameData.Instance.FatigueAffliction);
                if (fatigue != null)
                {
                    return fatigue;
                }
            }
            if (!DataObject.IsNullOrEmpty(GlobalReferencesGameData.Instance.MaimedAffliction))
            {
                StatusEffectInstance maimed = TryAddInjury(GlobalReferencesGameData.Instance.MaimedAffliction);
                if (maimed != null)
                {
                    return maimed;
                }
            }

            return null;
        }

        /// <summary>
        /// An affliction the character already has is never added again here, so the same injury
        /// does not stack through this path. The animation's injury count is updated after each
        /// addition.
        /// </summary>
        private StatusEffectInstance TryAddInjury(AfflictionGameData affliction)
        {
            if (!m_stats.StatusEffectManager.HasStatusEffect(affliction))
            {
                StatusEffectAddResult result = m_stats.StatusEffectManager.AddNewEffect(affliction);
                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.CharacterReceiveInjury(gameObject, Guid.Empty, affliction.DebugName, CountInjuries(), false);
                }
                if (m_animationController)
                {
                    m_animationController.InjuryCount = CountInjuries();
                }
                return result.StatusEffect;
            }

            return null;
        }

        /// <summary>
        /// Summons other than animal companions whose summoner still exists, and anything with a
        /// lifetime, are killed. Party members are knocked out unless they can die, the difficulty
        /// is not story time and they are at the injury limit. Ship defenders are always knocked
        /// out. Player-team crew are killed under the same conditions as party members, or when an
        /// active party member dealt the blow. Everyone else is killed.
        /// </summary>
        public void TryKillOrKnockOut(GameObject source, DamageInfo damage)
        {
            bool isCrewMember = false;
            bool isShipDefender = false;
            if (ShipCrewManager.Instance)
            {
                Faction faction = GetComponent<Faction>();
                if (faction != null && faction.RealTeam == TeamManager.Instance.PlayerTeam.Data)
                {
                    isCrewMember = ShipCrewManager.Instance.IsCrewMember(gameObject);
                }
                isShipDefender = ShipCrewManager.Instance.IsShipDefender(gameObject);
            }

            SummonedCharacter summon = GetComponent<SummonedCharacter>();
            if ((summon != null && summon.Summoner.GameObject != null && summon.SummonType != AISummonType.AnimalCompanion) || Lifetime > 0)
            {
                TryKill(source, damage);
                return;
            }

            if (PartyManager.Instance.IsActivePartyMember(gameObject))
            {
                if (CanDie && !GameState.Instance.IsDifficultyStoryTime && CountInjuries() >= GlobalGameSettingsGameData.Instance.MaximumInjuriesBeforeDeath)
                {
                    TryKill(source, damage);
                }
                else
                {
                    TryKnockOut(source, damage);
                }
            }
            else if (isShipDefender)
            {
                TryKnockOut(source, damage);
            }
            else if (isCrewMember)
            {
                if (CanDie && !GameState.Instance.IsDifficultyStoryTime
                    && (CountInjuries() >= GlobalGameSettingsGameData.Instance.MaximumInjuriesBeforeDeath || PartyManager.Instance.IsActivePartyMember(source)))
                {
                    TryKill(source, damage);
                }
                else
                {
                    TryKnockOut(source, damage);
                }
            }
            else
            {
                TryKill(source, damage);
            }
        }

        /// <summary>
        /// Dead or immortal characters are skipped here, so HandleDeath never runs twice for one
        /// death.
        /// </summary>
        void TryKill(GameObject source, DamageInfo damage)
        {
            if (IsDead || !CanDie)
            {
                return;
            }
            HandleDeath(source, damage);
        }

        /// <summary>
        /// A DelayUnconsciousness effect supplies a delay in seconds. During the delay the
        /// character stays alive at 0 HP, and the knockout happens only if health is still at or
        /// below 0 afterwards, so a heal in time prevents it.
        /// </summary>
        void TryKnockOut(GameObject source, DamageInfo damage)
        {
            if (IsDeadOrUnconscious)
            {
                return;
            }
            if (m_stats != null && m_stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DelayUnconsciousness))
            {
                float time = m_stats.StatusEffectManager.CalculateValueForStat(StatusEffectType.DelayUnconsciousness);
                StartCoroutine(HandleKnockOutDelayed(source, damage, time));
            }
            else
            {
                HandleKnockOut(source, damage);
            }
        }
        private IEnumerator HandleKnockOutDelayed(GameObject killer, DamageInfo damage, float time)
        {
            yield return new WaitForSeconds(time);
            if (CurrentHealth <= 0f)
            {
                HandleKnockOut(killer, damage);
            }
        }
        /// <summary>
        /// Health is forced to 0 and only a living character becomes unconscious. After that come
        /// kill credit, the pause, events, the team broadcast, removal of its summons, grief on the
        /// bonded companion, one new injury, the log line and the script. For party members outside
        /// loading, the party-death check is set for half a second later instead of running now.
        /// </summary>
        private void HandleKnockOut(GameObject killer, DamageInfo damage)
        {
            CurrentHealth = 0f;
            if (DeathState == DeathState.Alive)
            {
                DeathState = DeathState.Unconscious;
            }
            ResetHealthRegenTimer();

            CharacterStats killerStats = ComponentUtils.GetComponent<CharacterStats>(killer);
            if (killerStats != null)
            {
                killerStats.NotifyKill(gameObject, damage);
            }

            if (PartyManager.Instance.IsActivePartyMember(gameObject) && !GameState.IsLoading)
            {
                GameState.AutoPause(AutoPauseOptions.PauseEvent.CharacterDown, gameObject);
            }

            if (CombatEventManager.Instance != null)
            {
                CombatEventManager.Instance.OnCharacterDowned(gameObject);
            }

            OnUnconscious.Trigger(gameObject, new CombatEventArgs(damage, killer, gameObject));

            TeamManager.Instance.BroadcastTeamDeathEvent(gameObject);

            if (m_aiController != null)
            {
                m_aiController.KillSummonedCreatures(false);
            }

            ApplyGrief(SummonedCharacter.FindAnimalCompanionSummoner(gameObject));
            ApplyGrief(GameUtilities.FindAnimalCompanion(gameObject));

            AddInjury(killer, damage);
            LogKnockout(killer);

            ScriptEvent script = GetComponent<ScriptEvent>();
            if (script != null)
            {
                script.ExecuteScript(ScriptEvent.ScriptEvents.OnUnconscious);
            }

            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.KnockedOut, gameObject);

            if (PartyManager.Instance.IsActivePartyMember(gameObject) && !GameState.IsLoading)
            {
                m_checkPartyDeathTimer = 0.5f;

                PlayPartyMemberIncapacitatedVoiceTrigger(DeathState.Unconscious);
                
                if (AnalyticsManager.Instance != null && m_stats != null)
                {
                    AnalyticsManager.Instance.CharacterUnconscious(gameObject, killer);
                }
            }
            else if (!GameState.IsLoading)
            {
                PlayFactionIncapacitatedVoiceTrigger(gameObject);
            }
        }

        /// <summary>
        /// Marks the killing blow for the attack system before anything else reads the DamageInfo.
        /// Health drops to 0 and the state becomes dead. Kill credit, chatter and a bestiary record
        /// follow, the last only after a player attack. The character's summons are killed and it
        /// is removed from its own summoner.
        /// </summary>
        private bool HandleDeath(GameObject killer, DamageInfo damageInfo)
        {
            if (damageInfo != null)
            {
                damageInfo.IsKillingBlow = true;
            }

            CurrentHealth = 0f;
            DeathState = DeathState.Dead;
            ResetHealthRegenTimer();

            SummonedCharacter summoned = GetComponent<SummonedCharacter>();

            CharacterStats killerStats = ComponentUtils.GetComponent<CharacterStats>(killer);
            if (killerStats != null)
            {
                killerStats.NotifyKill(gameObject, damageInfo);
            }

            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.Death, gameObject);

            if (m_stats != null
                && m_attackedByPlayer)
            {
                BestiaryManager.Instance.RecordKill(m_stats.CharacterStatsData.BestiaryEntry);
            }

            if (m_aiController != null)
            {
                m_aiController.KillSummonedCreatures(false);
            }

            if (summoned != null)
            {
                SavedGameObject summoner = summoned.Summoner;
                if (summoner.GameObject != null)
                {
                    AIController manager = summoned.Summoner.GetComponent<AIController>();
                    if (manager != null)
                    {
                        manager.RemoveChildSummon(gameObject);
                    }
                }
            }

            // Party members lose their animal companion and are removed from the party
            // permanently. Other characters instead put grief on their bonded companion or
            // summoner, and a kill by a party member goes to analytics.
            PartyMemberData partyMemberData = PartyManager.Instance.GetPartyMemberData(gameObject);

            // If our character is a party member, do a bunch of additional stuff
            if (partyMemberData != null)
            {
                GameUtilities.KillAnimalCompanion(gameObject);

                PlayPartyMemberIncapacitatedVoiceTrigger(DeathState.Dead);

                GameState.AutoPause(AutoPauseOptions.PauseEvent.CharacterDown, gameObject);

                HandlePartyMemberPermanentDeath();

                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.CharacterDeath(gameObject, killer);
                }

                if (partyMemberData.MemberType == PartyMemberType.Primary)
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberDeath);
                }
            }
            else
            {
                ApplyGrief(SummonedCharacter.FindAnimalCompanionSummoner(gameObject));
                ApplyGrief(GameUtilities.FindAnimalCompanion(gameObject));

                if (PartyManager.Instance.IsActivePartyMember(killer))
                {
                    if (AnalyticsManager.Instance != null)
                    {
                        AnalyticsManager.Instance.KillCreature(gameObject, killer, damageInfo);
                    }
                }
            }

            // Unlike a knockout, a death checks for a party wipe at once.
            CheckPartyDeath();

            LogKill(killer);
            PlayDeathEffects();

            OnDeath.Trigger(gameObject, new CombatEventArgs(damageInfo, killer, gameObject));

            TeamManager.Instance.BroadcastTeamDeathEvent(gameObject);
            ScriptEvent script = GetComponent<ScriptEvent>();
            if (script)
            {
                script.ExecuteScript(ScriptEvent.ScriptEvents.OnDeath);
            }

            if (CombatEventManager.Instance != null)
            {
                CombatEventManager.Instance.OnCharacterDeath(gameObject);
            }

            if (ShipCrewManager.Instance)
            {
                ShipCrewManager.Instance.TryKillCrewMember(gameObject);
            }

            // Summoned bodies are removed at once, except for animal companions without a
            // lifetime. A companion with lifetime 0 leaves a corpse, while one with a positive
            // lifetime does not.
            bool destroyBody = false;
            if (summoned != null && summoned.SummonType != AISummonType.NotSummoned)
            {
                destroyBody = (summoned.SummonType != AISummonType.AnimalCompanion || Lifetime > 0);
            }

            if (destroyBody)
            {
                CharacterObjectManager.Instance.DestroyCharacter(gameObject, 0f);
            }

            return true;
        }

        /// <summary>
        /// Counts the status effects that carry any of the global injury keywords.
        /// </summary>
        public int CountInjuries()
        {
            return m_stats.StatusEffectManager.CountStatusEffectsWithKeywords(GlobalReferencesGameData.Instance.InjuryKeywords, true);
        }

        /// <summary>
        /// Adds the global bonded-grief affliction to the given character, if it has
        /// CharacterStats.
        /// </summary>
        private static void ApplyGrief(GameObject victim)
        {
            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(victim);
            if (stats != null)
            {
                stats.StatusEffectManager.AddNewEffect(GlobalReferencesGameData.Instance.BondedGriefAffliction);
            }
        }

        /// <summary>
        /// Clears the bonded-grief affliction that ApplyGrief adds.
        /// </summary>
        private static void RemoveGrief(GameObject victim)
        {
            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(victim);
            if (stats != null)
            {
                stats.StatusEffectManager.ClearStatusEffectsByGameData(GlobalReferencesGameData.Instance.BondedGriefAffliction);
            }
        }

        /// <summary>
        /// Writes only for dead characters. A killer with a display name gets the two-name message;
        /// otherwise a single-name message is used. Either way, the destroyed or killed wording
        /// follows m_destroyed.
        /// </summary>
        private void LogKill(GameObject killer)
        {
            if (IsDead)
            {
                if (ComponentUtils.GetComponent<Destructible>(gameObject) != null)
                {
                    // A destructible was destroyed (not 'killed') apparently.
                    m_destroyed = true;
                }

                if (killer != null && killer.GetComponent<IDisplayName>() != null)
                {
                    Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(
                        m_destroyed ? 2235 : 98, Gender.Neuter),
                        CharacterStatsUtility.NameColored(gameObject),
                        CharacterStatsUtility.NameColored(killer)), gameObject, Color.red);
                }
                else
                {
                    Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(
                        m_destroyed ? 2939 : 2938, Gender.Neuter),
                        CharacterStatsUtility.NameColored(gameObject)), gameObject, Color.red);
                }
            }
        }

        /// <summary>
        /// Writes a line only when the character is unconscious and a killer is known.
        /// </summary>
        private void LogKnockout(GameObject killer)
        {
            if (IsUnconscious && killer != null)
            {
                Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(99, Gender.Neuter),
                    CharacterStatsUtility.NameColored(gameObject),
                    CharacterStatsUtility.NameColored(killer)), gameObject, Color.red);
            }
        }

        /// <summary>
        /// Asks RangeManager for the factions near the victim's x position, out to the largest
        /// perception distance, and has each one that is friendly to the victim bark an ally-death
        /// line.
        /// </summary>
        private static void PlayFactionIncapacitatedVoiceTrigger(GameObject deadObject)
        {
            Faction victimFaction = ComponentUtils.GetComponent<Faction>(deadObject);
            if (victimFaction)
            {
                RangeManager rmanager = RangeManager.Instance;
                RangeManager.Data factionRange = rmanager.GetFactionRange(deadObject.transform.position.x, rmanager.LargestPerceptionDistance);
                for (int i = factionRange.m_start; i < factionRange.m_end; ++i)
                {
                    Faction f = rmanager.GetFaction(i);
                    if (f.GetRelationship(victimFaction) == Relationship.Friendly)
                    {
                        ChatterManager.Instance.StartNPCReactiveBarkChatter(ChatterEventType.AllyDeathGeneric, f.gameObject);
                    }
                }
            }
        }
        /// <summary>
        /// A living state plays nothing. Death and knockout each pick their own party line, spoken
        /// by a random living party member.
        /// </summary>
        private void PlayPartyMemberIncapacitatedVoiceTrigger(DeathState deathStatus)
        {
            if (deathStatus == DeathState.Alive)
            {
                return;
            }
            ChatterEventType eventType = (deathStatus == DeathState.Dead) ? ChatterEventType.PartyAllyDeath : ChatterEventType.PartyAllyKnockOut;
            GameUtilities.HaveRandomAlivePartyMemberSay(gameObject, eventType);
        }
        /// <summary>
        /// Setting ShouldDecay means the corpse is removed on a later enable or start, and the
        /// member is taken out of the party after the party manager has been told.
        /// </summary>
        private void HandlePartyMemberPermanentDeath()
        {
            ShouldDecay = true;

            GameUtilities.KillAnimalCompanion(gameObject);
            PartyManager.Instance.NotifyPartyMemberPermanentDeath(gameObject);
            PartyManager.Instance.RemoveFromParty(gameObject);
        }

        /// <summary>
        /// The party counts as dead if the player character is dead. Otherwise it counts as dead
        /// when no active member is alive, conscious and active. If PartyManager is missing, the
        /// party is treated as dead. This method only ever sets the flag to true.
        /// </summary>
        private static void CheckPartyDeath()
        {
            bool playerIsDead = false;
            bool wholePartyDead = false;

            Health playerHealth = ComponentUtils.GetComponent<Health>(GameState.PlayerCharacter);
            if (playerHealth != null && playerHealth.IsDead)
            {
                playerIsDead = true;
            }
            else
            {
                wholePartyDead = true;
                if (PartyManager.Instance != null)
                {
                    foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
                    {
                        Health memberHealth = ComponentUtils.GetComponent<Health>(member);
                        if (memberHealth != null && !memberHealth.IsUnconscious && !memberHealth.IsDead && memberHealth.gameObject.activeSelf)
                        {
                            wholePartyDead = false;
                            break;
                        }
                    }
                }
            }

            if (playerIsDead || wholePartyDead)
            {
                GameState.PartyDead = true;
            }
        }

        /// <summary>
        /// The largest float value revives unconscious characters, and SetCurrentHealth then caps
        /// it at max, so resting fully heals the living without popups. Dead characters are
        /// unchanged because AddHealth returns early for them.
        /// </summary>
        public void HandleGameOnResting()
        {
            AddHealth((AdjustedValue)float.MaxValue, null, null, null, HealBehavior.Revive, ReportingBehavior.Hide);
            if (m_animationController)
            {
                m_animationController.InjuryCount = CountInjuries();
            }
        }
        #endregion

        #region Targeting and Interaction

        /// <summary>
        /// A NaN health from a save is replaced with 1. Revive then acts only on unconscious
        /// characters, bringing them back at their loaded health or 1.
        /// </summary>
        public void PostLoad()
        {
            if (float.IsNaN(CurrentHealth))
            {
                CurrentHealth = 1;
            }
            Revive(null);
        }
        #endregion

        #region Field Declarations

        /// <summary>
        /// Filled in by CacheComponents. GetMaxHealth and BaseMaxHealth also fetch the stats
        /// lazily.
        /// </summary>
        protected CharacterStats m_stats;
        protected AnimationController m_animationController;
        protected AIController m_aiController;
        /// <summary>
        /// Seconds left before out-of-combat regeneration may start. ResetHealthRegenTimer restarts
        /// it and OnyxUpdate counts it down.
        /// </summary>
        private Single m_canRegenTimer;

        /// <summary>
        /// OnDamaged fires only for damage above zero, while OnAttacked fires for any hostile
        /// attack, even one that deals no damage.
        /// </summary>
        public OnyxEvent<GameObject, CombatEventArgs> OnDamaged = new OnyxEvent<GameObject, CombatEventArgs>();
        public OnyxEvent<GameObject, CombatEventArgs> OnAttacked = new OnyxEvent<GameObject, CombatEventArgs>();
        public OnyxEvent<GameObject, CombatEventArgs> OnHealed = new OnyxEvent<GameObject, CombatEventArgs>();
        public OnyxEvent<GameObject, CombatEventArgs> OnDeath = new OnyxEvent<GameObject, CombatEventArgs>();
        public OnyxEvent<GameObject, CombatEventArgs> OnUnconscious = new OnyxEvent<GameObject, CombatEventArgs>();
        public OnyxEvent<GameObject, CombatEventArgs> OnRevived = new OnyxEvent<GameObject, CombatEventArgs>();
        public OnyxEvent<GameObject> OnGibbed = new OnyxEvent<GameObject>();

        #endregion

        /// <summary>
        /// Set when a summon's lifetime runs out during tactical combat, so EndTurn can unsummon it
        /// later.
        /// </summary>
        private bool m_needsUnsummon = false;
    }
}
