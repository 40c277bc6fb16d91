namespace Game
{
    using Onyx;

    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.AI;
    using Game.GameData;

    public class PartyMember : OnyxBehavior
    {
        /// <summary>
        /// Minimum time in seconds character should wait in combat before they will path towards enemies to get into combat.
        /// </summary>
        private const float InCombatButNotFightingDuration = 3.0f;

        /// <summary>
        /// component based on owning world archetype
        /// generally unique per character in world
        /// </summary>
        public PartyMemberData PartyMemberData;

        /// <summary>
        /// This player was actually desired to be in the party
        /// </summary>
        [HideInInspector]
        public bool AddedThroughScript;

        private Inventory m_inventory;
        private QuickbarInventory m_quickbarInventory;

        private float m_combatIdleDuration;

        private bool m_isConfused;
        private bool m_destroyCalled;

        private DestinationCircle m_destinationCircle;
        private GameObject m_previewDestinationCircle;
        private UI.UIRetargetingElement m_retargetingElement;

        private Vector3 m_desiredFormationPosition;

        protected CharacterStats m_stats;
        private AIController m_aiController;
        private Mover m_mover;
        private Stealth m_stealth;
        private PartyMemberStats m_statTracker;
        private float m_spottingTimer;
        private PaperdollCharacter m_paperDollCharacter;
        private bool doesOverlap;
        private static Vector3[] s_resolveOffsets =
        {
            new Vector3(1.5f, 0f, 1.5f),
            new Vector3(2.12f, 0f, 0f),
            new Vector3(1.5f, 0f, -1.5f),
            new Vector3(0f, 0f, 2.12f),
            new Vector3(0f, 0f, -2.12f),
            new Vector3(-1.5f, 0f, 1.5f),
            new Vector3(-2.12f, 0f, 0f),
            new Vector3(-1.5f, 0f, -1.5f),
        };

        private static List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>(20);
        private static List<IAuraAbility> s_removeList = new List<IAuraAbility>(10);
        private List<GameObject> m_enemyObjectsDetected = new List<GameObject>(20);

        #region Properties

        /// <summary>
        /// Gets whether this is a controllable party member.
        /// </summary>
        /// <value>
        /// Whether this is a controllable party member.
        /// </value>
        public bool IsControllable
        {
            get { return (!this.Health || (!this.Health.IsDead && !this.Health.IsUnconscious)) && this.IsControllableExceptDead; }
        }
        /// <summary>
        /// Gets whether the character is active and can be controlled except for being dead
        /// </summary>
        /// <value>
        /// Whether the character is active and can be controlled except for being dead
        /// </value>
        public bool IsControllableExceptDead
        {
            get { return gameObject.activeInHierarchy && this.enabled && !(PartyManager.Instance.GetPartyMemberStatus(gameObject) == GameData.PartyMemberStatus.ActiveNotControllable); }
        }

       /// <summary>
       /// Gets whether the party member is busy in a scripted interaction
       /// </summary>
       /// <value>
       /// Whether the party member is busy in a scripted interaction
       /// </value>
       public bool IsBusyInScriptedInteraction { set; get; }

        /// <summary>
        /// Returns whether the party member is confused. Confused is an AI state where they will attack their allies and enemies.
        /// </summary>
        public bool IsConfused
        {
            get { return m_isConfused; }
        }

        /// <summary>
        /// Returns whether a party member is unconscious
        /// </summary>
        public bool IsUnconscious
        {
            get { return this.Health != null && this.Health.IsUnconscious; }
        }

        /// <summary>
        /// Returns whether a party member is dead
        /// </summary>
        public bool IsDead
        {
            get { return this.Health != null && this.Health.IsDead; }
        }

        /// <summary>
        /// Returns whether a party member is unconscious but not dead
        /// </summary>
        public bool IsUnconsciousButNotDead
        {
            get
            {
                if (this.Health != null)
                {
                    return this.Health.IsUnconscious && !this.Health.IsDead;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if a party member is near combat.
        /// </summary>
        public bool IsNearCombat
        {
            get; private set;
        }

        /// <summary>
        /// True when near combat, usually to keep track of someone who wants to be in combat but isn't attacking due to some behavior such as Wait.
        /// False when combat complete, which can be immediate or after a delay depending on behavior.
        /// </summary>
        public bool IsNearCombatAndNotFighting
        {
            get; private set;
        }

        public AutoAttackSettings AutoAttackSettings
        {
            get { return this.PartyMemberData.AutoAttackSettings; }
        }

        /// <summary>
        /// Party member's AIController
        /// </summary>
        public AIController AIController
        {
            get { return m_aiController; }
        }

        /// <summary>
        /// Gets the mover.
        /// </summary>
        /// <value>
        /// The mover.
        /// </value>
        public Mover Mover
        {
            get { return m_mover; }
        }

        /// <summary>
        /// Gets or sets the desired formation position for this party member.
        /// </summary>
        /// <value>
        /// The desired formation position.
        /// </value>
        public Vector3 DesiredRotationPosition
        {
            get { return m_desiredFormationPosition; }
            set { m_desiredFormationPosition = value; }
        }


        /// <summary>
        /// Gets the inventory.
        /// </summary>
        public Inventory Inventory
        {
            get
            {
                if (m_inventory == null)
                {
                    m_inventory = ResourceManager.GetOrAddComponent<Inventory>(gameObject);
                }

                return m_inventory;
            }
        }

        /// <summary>
        /// Gets the Quickbar inventory.
        /// </summary>
        public QuickbarInventory QuickbarInventory
        {
            get
            {
                if (m_quickbarInventory == null)
                {
                    m_quickbarInventory = ResourceManager.GetOrAddComponent<QuickbarInventory>(gameObject);
                }

                return m_quickbarInventory;
            }
        }

        /// <summary>
        /// Fog Revealer tied to this character
        /// </summary>
        public FogOfWar.Revealer FogOfWarRevealer { get; private set; }

        /// <summary>
        /// Returns the cached Health component
        /// </summary>
        public Health Health { get; private set; }

        /// <summary>
        /// Returns the cached Faction
        /// </summary>
        public Faction Faction { get; private set; }

        /// <summary>
        /// Returns the cached PaperDollCharacter. Lazy loaded to avoid creating character's paper doll when party member is not used.
        /// </summary>
        public PaperdollCharacter PaperdollCharacter
        {
            get
            {
                InitializePaperDoll(false);
                return m_paperDollCharacter;
            }
        }
        #endregion

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            InGameHUD.Instance.OnHudVisibilityChanged.Subscribe(OnHudVisibilityChanged);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            CheckStatComponent();
            if (m_statTracker != null)
                m_statTracker.enabled = true;

            CharacterStats stats = GetComponent<CharacterStats>();
            if (stats)
            {
                stats.RevealDefense(GameData.DefenseType.Deflect);
                stats.RevealDefense(GameData.DefenseType.Fortitude);
                stats.RevealDefense(GameData.DefenseType.Reflex);
                stats.RevealDefense(GameData.DefenseType.Will);
                stats.RevealArmorRating(GameData.DamageType.All);
            }

            if (m_mover != null)
            {
                m_mover.BiasToAvoidDetectedTraps = true;
            }

            if (m_aiController != null && this.PartyMemberData != null)
            {
                // Apply AutoAttackSettings from level-up decision trees.
                if (this.AutoAttackSettings.DecisionTrees != null && this.AutoAttackSettings.DecisionTrees.Length > 0)
                {
                    this.AutoAttackSettings.ApplyDecisionTrees();
                }
                // Check if AutoAttackSettings was populated from party or editor load.
                else if (!this.AutoAttackSettings.AreBehaviorsInitialized())
                {
                    CharacterProgression.ApplyDefaultCustomAI(stats);
                }
                this.AutoAttackSettings.SetBehaviorsInitialized();
            }

			AlphaControl alphaControl = GetComponent<AlphaControl> ();
			if (alphaControl) 
			{
				alphaControl.EnableOcclusion (true);
			}

            if (PartyManager.Instance.IsActivePartyMember(this))
            {
                UI.UIOffscreenObjectManager.AddPointer(UI.UIOffscreenObjectManager.Style.Default, gameObject);
            }
        }
        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            // Check if the calling UnityEngine variables have already been destroyed.
            if (gameObject == null)
                return;

            HideDestination();
            CheckStatComponent();
            if (m_statTracker != null)
                m_statTracker.enabled = false;

            if (m_mover != null)
            {
                m_mover.BiasToAvoidDetectedTraps = false;
            }

            UI.UIOffscreenObjectManager.RemovePointer(gameObject);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (FogOfWarRevealer != null)
            {
                FogOfWarRevealer.WorldPos = transform.position;
                FogOfWarRevealer.RequiresRefresh = false;
                AdjustedValue los = Game.GameData.GlobalGameSettingsGameData.Instance.PartyDefogRadius;

                bool addStat = false;
                if (WorldTime.Instance.IsCurrentlyNighttime() || GameState.Instance.CurrentMapIsInterior)
                {
                    if (!Cutscene.CutsceneActive)
                    {
                        foreach (var godChallenge in GameState.Option.EnabledGodChallenges)
                        {
                            var localRevealBonus = !GameState.Instance.CurrentMapIsWellLit 
                                ? godChallenge.FogRevealRadiusBonus
                                : godChallenge.WellLitFogRevealRadiusBonus;
                            if (localRevealBonus != 0)
                            {
                                los += localRevealBonus;
                                addStat = true;
                            }
                        }

                        if (addStat)
                        {
                            los += m_stats.FogRevealRadiusBonus;
                        }
                    }
                }

                FogOfWarRevealer.LOSDistance = los;
            }

            UpdateAutoAttack();

            // If near combat but not fighting, begin timer.
            if (IsNearCombat && (m_aiController.IsFighting == false || m_aiController.IsInCombatAndWaiting()))
            {
                m_combatIdleDuration += Time.deltaTime;
                IsNearCombatAndNotFighting = m_combatIdleDuration > InCombatButNotFightingDuration;
            }
            else
            {
                // Not fighting, reset timer.
                m_combatIdleDuration = 0f;
                IsNearCombatAndNotFighting = false;
            }

            UpdateEnemySpotted();

            if (m_aiController != null && m_destinationCircle != null)
            {
              AIParams movement = null;
              for (int i = m_aiController.BehaviorStack.BehaviorCount - 1; i > 0; i--)
              {
                var aiBehavior = m_aiController.BehaviorStack.GetBehavior(i);
                movement = aiBehavior.AIParams;
                if (movement is Game.AI.MoveParams)
                    break;
                else if (!(movement is Game.AI.WaitDurationParams || movement is Game.AI.WaitForClearPathParams))
                    break;
              }

        

              if (movement != null)
              {
                Game.AI.MoveParams moveParams = movement as Game.AI.MoveParams;
                Game.AI.UseObjectParams useObjectParams = movement as Game.AI.UseObjectParams;

                if (moveParams != null)
                {
                  m_destinationCircle.SetPosition(moveParams.GetPosition());
                }
                else if (useObjectParams != null && ComponentUtils.GetComponent<CharacterStats>(useObjectParams.Usable) == null)
                {
                  m_destinationCircle.SetObject(useObjectParams.InteractionPoint);
                }
                else
                {
                  HideDestination();
                }
              }
              else
              {
                HideDestination();
              }
            }

            if (GameState.PlayerCharacter != null && GameState.PlayerCharacter.RotatingFormation && PartyManager.Instance.IsSelectedPartyMember(GetComponent<PartyMember>()))
            {
                ShowPreviewDestination(m_desiredFormationPosition);
            }
            else
            {
                HidePreviewDestination();
            }
        }

        protected override void OnyxDestroy()
        {
            m_destroyCalled = true;

            if (InGameHUD.Instance != null)
            {
                InGameHUD.Instance.OnHudVisibilityChanged.UnsubscribeSafe(OnHudVisibilityChanged);
            }

            if (m_previewDestinationCircle != null)
            {
                ResourceManager.DestroyGameObject(m_previewDestinationCircle);
            }

            if (m_destinationCircle != null)
            {
                ResourceManager.DestroyGameObject(m_destinationCircle.gameObject);
            }

            if (m_retargetingElement != null)
            {
                ResourceManager.DestroyGameObject(m_retargetingElement.gameObject);
            }

            if (m_mover != null)
            {
                m_mover.OnFrozenChanged -= OnFrozenMovementChanged;
            }

            if (m_paperDollCharacter)
            {
                m_paperDollCharacter.StopAnyLoadRoutines();
                ResourceManager.DestroyGameObject(m_paperDollCharacter.gameObject, 5.0f);
                m_paperDollCharacter = null;
            }

            CharacterStats stats = GetComponent<CharacterStats>();
            if (stats)
            {
                stats.OnKill -= StatsOnKill;
                stats.OnPostCalculateDamageDealt -= StatsOnHit;
            }

            if (Health)
            {
                Health.OnUnconscious -= StatsOnUnconscious;
                Health.OnDamaged -= StatsOnDamaged;
                Health.OnRevived -= OnPartyMemberRevive;
            }

            if (PartyManager.Instance)
            {
                if (IsSecondaryTemporaryPartyMember())
                {
                    PartyManager.Instance.RemoveFromParty(PartyMemberData.PartyMemberReferenceGuid);
                }

                PartyManager.Instance.DeselectPartyMember(this);
            }
            if (WorldTime.Instance != null)
            {
                WorldTime.Instance.OnTimeJump -= StatsOnTimePass;
            }

            base.OnyxDestroy();
        }

        #region Initialization
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            PartyMemberData = PartyManager.Instance.GetPartyMemberData(gameObject);

            CheckStatComponent();

            m_stats = GetComponent<CharacterStats>();
            if (m_stats == null)
            {
                Debug.LogError("PartyMember has no CharacterStats (required for stat tracking).");
            }
            else
            {
                m_stats.OnKill += StatsOnKill;
                m_stats.OnPostCalculateDamageDealt += StatsOnHit;
            }

            Health = GetComponent<Health>();
            if (Health == null)
            {
                Debug.LogError("PartyMember has no Health (required for stat tracking).");
            }
            else
            {
                Health.OnUnconscious += StatsOnUnconscious;
                Health.OnDamaged += StatsOnDamaged;
            }

            if (InGameHUD.Instance)
            {
                m_destinationCircle = ResourceManager
                    .InstantiateObject<GameObject>(InGameHUD.Instance.DestinationCircle, RootObjectContainer.ContainerType.LocalScene)
                    .GetComponent<DestinationCircle>();
                m_destinationCircle.Set(this);

                RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).ParentGameObjectToRootContainer(m_destinationCircle.gameObject);
            }

            if (UI.UIRetargetingManager.Instance)
            {
                m_retargetingElement = UI.UIRetargetingManager.Instance.Allocate();
                m_retargetingElement.SelectedObject = m_stats;
            }

            if (InGameHUD.Instance)
            {
                m_previewDestinationCircle = ResourceManager.InstantiateObject<GameObject>(InGameHUD.Instance.TargetCircle, Game.RootObjectContainer.ContainerType.LocalScene);
                m_previewDestinationCircle.GetComponent<TargetCircle>().Set(this);
                m_previewDestinationCircle.SetActive(false);

                RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).ParentGameObjectToRootContainer(m_previewDestinationCircle.gameObject);
            }

            if (m_mover != null)
            {
                if (m_previewDestinationCircle)
                {
                    m_previewDestinationCircle.transform.localScale *= m_mover.Radius;
                }

                m_mover.OnFrozenChanged -= OnFrozenMovementChanged;
                m_aiController.Mover.OnFrozenChanged += OnFrozenMovementChanged;
            }
            
            if (WorldTime.Instance != null)
            {
                WorldTime.Instance.OnTimeJump += StatsOnTimePass;
            }
        }

        public override void CacheComponents()
        {
            base.CacheComponents();

            m_stats = GetComponent<CharacterStats>();
            m_aiController = GetComponent<AIController>();
            m_mover = GetComponent<Mover>();
            Faction = GetComponent<Faction>();
        }

        /// <summary>
        /// Whether this is a secondary party member loaded from dialog or game flags.
        /// </summary>
        /// <returns></returns>
        public bool IsSecondaryPartyMember()
        {
            return this.PartyMemberData.IsSecondaryPartyMember();
        }

        /// <summary>
        /// Whether this is a secondary temporary party member loaded from dialog or game flags.
        /// </summary>
        /// <returns></returns>
        public bool IsSecondaryTemporaryPartyMember()
        {
            return this.PartyMemberData.IsSecondaryTemporaryPartyMember();
        }

        #endregion

        #region Events
        private void OnPartyMemberRevive(GameObject myObject, CombatEventArgs args)
        {
            GameState.GameOver = false;
            GameState.PartyDead = false;
            PartyManager.OnPartyMemberRevived.Trigger();
        }

        private void StatsOnHit(GameObject source, CombatEventArgs args)
        {
            CheckStatComponent();
            if (m_statTracker)
            {
                m_statTracker.NotifyHit(source, args);
            }
        }

        private void StatsOnKill(GameObject me, CombatEventArgs args)
        {
            Destructible destructible = ComponentUtils.GetComponent<Destructible>(args.Victim);
            if (destructible)
                return;

            CheckStatComponent();
            if (m_statTracker)
            {
                m_statTracker.NotifyKill(me, args);
            }

            if (SingletonBehavior<AchievementTracker>.Instance)
            {
                AchievementTracker.Instance.IncrementTrackedStat(GameData.TrackedAchievementStat.NumEnemiesKilled);
            }
        }

        private void StatsOnUnconscious(GameObject self, CombatEventArgs args)
        {
            CheckStatComponent();
            if (m_statTracker)
            {
                m_statTracker.NotifyUnconscious(self, args);
            }

            List<PartyMember> primaryPartyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
            for (int i = 0; i < primaryPartyMembers.Count; ++i)
            {
                if (primaryPartyMembers[i].gameObject == self)
                {
                    if (SingletonBehavior<AchievementTracker>.Instance)
                    {
                        AchievementTracker.Instance.IncrementTrackedStat(GameData.TrackedAchievementStat.NumPartyMemberKnockouts);
                    }

                    break;
                }

            }

        }

        private void StatsOnDamaged(GameObject me, CombatEventArgs args)
        {
            CheckStatComponent();
            if (m_statTracker)
            {
                m_statTracker.NotifyDamaged(me, args);
            }
        }

        private void StatsOnTimePass(GameTimeInterval interval, WorldTimeJumpType jumpType)
        {
            CheckStatComponent();
            if (m_statTracker)
            {
                m_statTracker.NotifyTimePass(interval, jumpType);
            }
        }

        private void OnFrozenMovementChanged(GameObject target, bool isFrozen)
        {
            if (target != gameObject || enabled == false || !(PartyManager.Instance.IsActivePartyMember(this)))
                return;

            // Let the chatter manager know for the purpose of what is considered immobile chatter.
            if (isFrozen)
            {
                ChatterManager.Instance.StartSoundSetChatter(GameData.ChatterEventType.Immobilized, target);
            }
        }
        #endregion

        public void HandleNewPartyMemberProgression(GameData.CompanionGameData companionData)
        {
            var characterStats = gameObject.GetComponent<CharacterStats>();

            if (!DataObject.IsNullOrEmpty(characterStats.ProgressionTable))
            {
                CharacterProgression.HandleCharacterProgressionPartyMember(characterStats, characterStats.ProgressionTable);
            }
            else
            {
                CharacterProgression.ApplyDefaultCustomAI(characterStats);
            }
        }

        public void HandleAddToActiveParty()
        {
            GameObject gameObject = this.gameObject;

            // Use stats to initialize fog of war
            CreateFogRevealer();

			// Update Private variables from new team
			Health health = gameObject.GetComponent<Health>();
			if (health)
			{
				health.ShouldDecay = false;
				health.NeverGib = true;
				health.OnRevived += OnPartyMemberRevive;
			}
			Faction = gameObject.GetComponent<Faction>();
			if (Faction && GameState.PlayerCharacter != null)
            {
				Faction playerFaction = GameState.PlayerCharacter.GetComponent<Faction>();
				Faction.CurrentTeam = playerFaction.RealTeam;
			}

            CharacterStats stats = gameObject.GetComponent<CharacterStats>();

            if (PartyMemberData.MemberType == GameData.PartyMemberType.Primary)
            {
                UI.UIOffscreenObjectManager.AddPointer(UI.UIOffscreenObjectManager.Style.Default, gameObject);

                // We assume that party players will never remove their inventory component since BaseInventory removal is disabled.
                // Therefore the call can be optimized during addition since removal is irrelevant until loading another mission. 
                ResourceManager.GetOrAddComponent<Inventory>(gameObject);

                foreach (BaseInventory inventory in gameObject.GetComponents<BaseInventory>())
                {
                    inventory.SetPartyMemberInventory(true);
                }

                if (stats && !GameState.IsLoading)
                {
                    Console.AddMessage(Console.Format(GuiStringTable.GetText(406, stats.GetGender()), stats.NameColored()));
                    stats.AddPartyMemberAbilities();
                    stats.RefreshRacialAbilities();
                }
            }

            m_stealth = gameObject.GetComponent<Stealth>();
            if (!m_stealth)
            {
                m_stealth = ResourceManager.AddComponent<Stealth>(gameObject);
            }

            // Add their summon(s) to the party as well.
            AIController controller = GetComponent<AIController>();
            if (controller != null)
            {
                for (int i = 0; i < controller.SummonedCreatureList.Count; i++)
                {
                    AIController summoned = ComponentUtils.GetComponent<AIController>(controller.SummonedCreatureList[i]);
                    if (summoned != null && !summoned.IsPet)
                    {
                        PartyManager.Instance.AddToParty(summoned.gameObject, GameData.PartyMemberType.AnimalCompanion,
                            GameData.PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);

                    }
                }
            }

            if (SingletonBehavior<SevereInjuryManager>.Instance)
            {
                var instGUID = gameObject.GetComponent<InstanceID>();
                if (instGUID != null)
                {
                    SevereInjuryManager.Instance.AddCharacter(instGUID.Guid);
                    var injuries = SevereInjuryManager.Instance.GetInjuries(instGUID.Guid);
                    var sem = gameObject.GetComponent<StatusEffectManager>();
                    for (int i = 0; i < injuries.Count; i++)
                    {
                        sem.AddNewEffect(injuries[i]);
                    }
                    UpdateRecoveryState();
                }
            }
            
            PartyMemberData.SyncDataToReference();
            InitializePaperDoll(true);
            RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).ParentGameObjectToRootContainer(gameObject);
        }

        public void HandleRemoveFromActiveParty()
        {
            m_destroyCalled = true;

            GameObject myGobj = gameObject;

            PrepareRemovePartyMember();

            PartyMemberData.SyncDataFromReference();

            // Remove the instantiated GUID if it was assigned.
            var instGUID = gameObject.GetComponent<InstanceID>();
            if (instGUID != null)
            {
                instGUID.InvalidateGUID();

                if (SevereInjuryManager.Instance != null)
                {
                    SevereInjuryManager.Instance.SetRecoveryState(instGUID.Guid, GameData.SevereInjuryRecoveryState.RecoverMedicine);
                }
            }

            if (myGobj.activeInHierarchy)
            {
                ResourceManager.DestroyGameObject(myGobj);
            }
            else
            {
                RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.Temporary).ParentGameObjectToRootContainer(myGobj);
                ResourceManager.DestroyGameObject(myGobj, 1.0f);

            }
        }

        public void PrepareRemovePartyMember()
        {
            if (FogOfWarRevealer != null && SingletonBehavior<FogOfWar>.Instance)
            {
                FogOfWar.Instance.RemoveRevealer(FogOfWarRevealer);
                FogOfWarRevealer = null;
            }

            if (m_stats)
            {
                Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(425, GameData.Gender.Neuter), m_stats.NameColored()));
                m_stats.RemovePartyMemberAbilities();
                CancelAuras();
            }

            if (m_paperDollCharacter)
            {
                m_paperDollCharacter.StopAnyLoadRoutines();
                ResourceManager.DestroyGameObject(m_paperDollCharacter.gameObject, 5.0f);
                m_paperDollCharacter = null;
            }

			Health health = gameObject.GetComponent<Health>();
			if (health)
			{
				health.ShouldDecay = true;
                // If the party member isn't dead. make them killable.
                if (!health.IsDead)
                {
                    health.NeverGib = false;
                }

				health.OnRevived -= OnPartyMemberRevive;
			}

        }

        public void PrepareAddToPartyRoster()
        {
            // Note: special case where a temporary party member that was in the field is now being added to the roster.
            CancelAuras();
        }

        public void CancelAuras()
        {
            var statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(gameObject);
            if (statusEffectManager)
            {
                s_removeList.Clear();
                s_statusEffectInstances.Clear();
                statusEffectManager.FindStatusEffects(StatusEffectUtility.IsStatusEffectFromAura, s_statusEffectInstances);
                var statusEffectCount = s_statusEffectInstances.Count;
                for (int iStatus = 0; iStatus < statusEffectCount; ++iStatus)
                {
                    // Remove aura effects the character gave...
                    StatusEffectInstance statusEffectInstance = s_statusEffectInstances[iStatus];
                    IAuraAbility aura = statusEffectInstance.GetOriginOfType<IAuraAbility>();
                    s_removeList.Add(aura);
                }
                for (int iRemove = s_removeList.Count - 1; iRemove >= 0; --iRemove)
                {
                    s_removeList[iRemove].RemoveAuraEffects(gameObject);
                }
                s_statusEffectInstances.Clear();
                s_removeList.Clear();
            }

            var abilityList = ComponentUtils.GetComponent<AbilityList>(gameObject);
            if (abilityList)
            {
                List<GenericAbility> abilities = abilityList.Abilities;

                int abilityCount = abilities.Count;
                for (int iAbility = 0; iAbility < abilityCount; ++iAbility)
                {
                    var aura = abilities[iAbility] as IAuraAbility;
                    if (aura != null)
                    {
                        aura.ClearAllEffects();
                    }
                }
            }
        }

        /// <summary>
        /// Whether this is a primary party member. 
        /// </summary>
        /// <returns></returns>
        public bool IsPrimaryPartyMember()
        {
            return PartyMemberData.MemberType == GameData.PartyMemberType.Primary;
        }

        /// <summary>
        /// Whether the character is "faction-swapped" which all factors of AI show up as the wrong faction (behaviors, state).
        /// </summary>
        /// <returns></returns>
        public bool IsFactionSwapped()
        {
            if (IsConfused)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Notify the PartyMember when the weapon set changes. This could be due to forced weapon summons or a weapon swap ability.
        /// </summary>
        /// <param name="isWeaponSummon"></param>
        /// <param name="isWeaponSetSwap"></param>
        public void UpdateStateAfterWeaponSetChange(bool isWeaponSummon, bool isWeaponSetSwap)
        {
            // Pop all behaviors involving weapons. Changing the weapon set implies that all weapon needs are cancelled.
            m_aiController.PopAllBehaviorsOfType(GameData.AIBehaviorType.Reload);

            // Cancel current action when forcing weapon summons or weapon swap _if_ any behavior is relying on a weapon.
            if (isWeaponSetSwap || (!isWeaponSummon && m_aiController.IsCurrentBehaviorUsingWeapon()))
            {
                m_aiController.CancelAndLoseCurrentAction(false);
            }
        }

        /// <summary>
        /// Triggers the ability or attack for this party member.
        /// </summary>
        public void TriggerAbility(GenericAbility ability, AttackBase attack, bool empower)
        {
            if (attack == null && ability != null)
                attack = ability.Attack;

            if (this.Health.IsDead || this.Health.IsUnconscious)
            {
                if (ability != null)
                {
                    ability.CastImmediately(gameObject);
                }
                return;
            }

            GameState.PlayerCharacter.StartCastingInput(ability, attack, this, empower, GameInput.GetControl(MappedControl.QUEUE));
        }

        /// <summary>
        /// Create a FogOfWarRevealer for this party member.
        /// </summary>
        public void CreateFogRevealer()
        {
            RemoveFogRevealer();

            if (FogOfWar.Instance != null)
            {
                FogOfWarRevealer = FogOfWar.Instance.AddRevealer(true, Game.GameData.GlobalGameSettingsGameData.Instance.PartyDefogRadius, transform.position, null, false, true);
                FogOfWarRevealer.RequiresRefresh = true;
            }
            else
            {
                FogOfWarRevealer = null;
            }
        }

        /// <summary>
        /// Remove the FogOfWarRevealer for this party member.
        /// </summary>
        public void RemoveFogRevealer()
        {
            if (FogOfWar.Instance != null)
            {
                if (FogOfWarRevealer != null)
                {
                    FogOfWar.Instance.RemoveRevealer(FogOfWarRevealer);
                }
            }

            FogOfWarRevealer = null;
        }

        private void OnHudVisibilityChanged()
        {
            if (!InGameHUD.Instance.GetHudFlagVisible(HUDVisibleFlags.Navigation) && m_previewDestinationCircle != null)
            {
                m_previewDestinationCircle.SetActive(false);
            }
        }
        public void HideDestination()
        {
            if (m_destinationCircle != null)
            {
                m_destinationCircle.Visible = false;
            }
        }

        public void HidePreviewDestination()
        {
            if (m_previewDestinationCircle != null)
            {
                m_previewDestinationCircle.SetActive(false);
            }
        }

        /// <summary>
        /// Resolves the desired rotation position to find the best position that will give a formation based on rotation that mimics the original formation
        /// while also preventing other party members from overlapping.
        /// </summary>
        /// <returns></returns>
        public void ResolveDesiredRotationPosition(Vector3 formationRotationPickPosition, List<PartyMember> anchoredPartyMembers)
        {
            NavMeshHit hit;
            NavMeshUtility.Raycast(formationRotationPickPosition, m_desiredFormationPosition, out hit, m_mover);
            m_desiredFormationPosition = hit.position;

            doesOverlap = false;
            float radius = m_mover.Radius;
            // Check to see if the others would overlap another person. If they don't then we can just leave this as is.
            for (int i = 0; i < anchoredPartyMembers.Count; i++)
            {
                PartyMember anchoredPM = anchoredPartyMembers[i];
                float range = anchoredPM.Mover.Radius + radius;
                float distance = Math.Distance2DSquared(m_desiredFormationPosition, anchoredPM.m_desiredFormationPosition);
                if (distance < (range * range))
                {
                    doesOverlap = true;
                    break;
                }
            }

            if (!doesOverlap)
                return;

            float bestDistance = float.MaxValue;
            Vector3 bestPosition = m_desiredFormationPosition;
            for (int i = 0; i < anchoredPartyMembers.Count; i++)
            {
                PartyMember anchoredPM = anchoredPartyMembers[i];
                for (int j = 0; j < s_resolveOffsets.Length; j++)
                {
                    Vector3 offset = s_resolveOffsets[j];
                    Vector3 possiblePosition = anchoredPM.m_desiredFormationPosition + offset*radius;
                    doesOverlap = false;
                    float pDistance = Math.Distance2DSquared(m_desiredFormationPosition, possiblePosition);
                    if (pDistance > bestDistance)
                        continue;
                    // The new position shouldn't conflict with any anchored positions.
                    for (int k = 0; k < anchoredPartyMembers.Count; k++)
                    {
                        PartyMember otherAnchoredPM = anchoredPartyMembers[k];
                        if (otherAnchoredPM == anchoredPM)
                            continue;
                        float range = otherAnchoredPM.Mover.Radius + radius;
                        float distance = Math.Distance2DSquared(possiblePosition, otherAnchoredPM.m_desiredFormationPosition);
                        if (distance < (range * range))
                        {
                            doesOverlap = true;
                            break;
                        }
                    }
                    // Low quality nav meshes may be easy to hop over via raycast - so double check the difference in y-coordinates and prevent that from happening.
                    Vector3 nextBestNavPosition;
                    if (!doesOverlap && NavMeshUtility.GetPositionOnNavMesh(possiblePosition, m_mover, out nextBestNavPosition))
                    {
                        float yDiff = Mathf.Abs(formationRotationPickPosition.y - nextBestNavPosition.y);
                        if (yDiff > 1.0f && NavMeshUtility.GetPathingDistance(m_mover, formationRotationPickPosition, nextBestNavPosition) > 5.0f)
                        {
                            continue;
                        }
                        bestPosition = nextBestNavPosition;
                        bestDistance = pDistance;
                    }
                }
            }
            m_desiredFormationPosition = bestPosition;
        }

        /// <summary>
        /// Determine whether this PartyMember has already started destruction or has already run its OnyxDestroy. Should be used very sparingly since this just
        /// delays write-on-use destruction checks in many cases.
        /// </summary>
        /// <returns></returns>
        public bool IsDestroyingOrHasBeenDestroyed()
        {
            return (this == null || m_destroyCalled);
        }

        /// <summary>
        /// Updates this PartyMember's recovery state according to the severe injury manager.
        /// </summary>
        public void UpdateRecoveryState()
        {
            if (SevereInjuryManager.Instance)
            {
                var instGUID = ComponentUtils.GetComponent<InstanceID>(gameObject);
                if (instGUID)
                {
                    GameData.SevereInjuryRecoveryState state = GameData.SevereInjuryRecoveryState.RecoverAtInn;
                    if (GameState.Instance.CurrentMapHasShipCrew ||
                        (SingletonBehavior<WorldMapController>.Instance &&
                        SingletonBehavior<WorldMapController>.Instance.Player &&
                        SingletonBehavior<WorldMapController>.Instance.Player.CurrentTransitMode == GameData.WorldMapTransitMode.Sailing))
                    {
                        state = GameData.SevereInjuryRecoveryState.RecoverMedicine;
                    }
                    SevereInjuryManager.Instance.SetRecoveryState(instGUID.Guid, state);
                }
            }
        }

        private void InitializePaperDoll(bool useCoroutine)
        {
            // If the PaperdollCharacter is already set, then we've already initialized the paper doll.
            if (m_paperDollCharacter)
            {
                return;
            }
            
            // If the PartyMember doesn't have an appearance, then no paper doll is needed
            if (gameObject.GetComponent<NPCAppearance>() == null)
            {
                return;
            }
           
            m_paperDollCharacter = Paperdoll.CreatePaperdollCharacter(gameObject);
            m_paperDollCharacter.RegenerateAppearance(PaperdollCharacter.RegenerateFlags.Reload | PaperdollCharacter.RegenerateFlags.Appearance, useCoroutine);
        }


        private void UpdateAutoAttack()
        {
            // If not in a combat state, or performing actions outside of gameplay, character should not transition into combat state.
            if (!GameState.InCombat || Cutscene.CutsceneActive || ConversationManager.Instance.IsConversationOrSIRunning())
            {
                IsNearCombat = false;
                return;
            }

            if (m_aiController.IsFighting)
            {
                IsNearCombat = true;
                return;
            }

            float nearCombatDistance = Game.GameData.GlobalGameSettingsGameData.Instance.PartyMemberIsNearCombatDistance;

            float autoAttackDistance = (this.AutoAttackSettings.AutoAttackType == Game.GameData.AutoAttackType.Aggressive)
                ? Game.GameData.GlobalGameSettingsGameData.Instance.AggressiveAutoAttackSearchDistance
                : 0.0f;

            // Directed behaviors are not auto attacked
            if (!m_aiController.IsExecutingDefaultBehavior || (m_stealth && m_stealth.IsInStealthMode() || m_stats.IsInvisible()))
            {
                autoAttackDistance = 0.0f;
            }

            var nearCombatSqr = nearCombatDistance * nearCombatDistance;
            var aggressiveSqr = autoAttackDistance * autoAttackDistance;

            IsNearCombat = false;

            // Query factions in distance range from AIController.
            float dist = (nearCombatDistance > autoAttackDistance) ? nearCombatDistance : autoAttackDistance;
            var range = RangeManager.Instance.GetFactionRange(transform.position.x, dist);

            for (int i = range.m_start; i < range.m_end; i++)
            {
                var faction = RangeManager.Instance.GetFaction(i);

                if (faction == null)
                {
                    continue;
                }

                var compareSqr = Math.Distance2DSquared(transform.position, faction.transform.position);
                if (compareSqr < nearCombatSqr || compareSqr < aggressiveSqr)
                {
                    // These require an AI... so cheap checks first.
                    if (faction.AIController == null 
                        || (PartyMemberData.MemberStatus != GameData.PartyMemberStatus.ActiveNotControllable && !faction.AIController.IsInCombatAgainstParty()))
                    {
                        continue;
                    }


                    // Check LOS.
                    if (GameUtilities.LineofSight(transform.position, faction.gameObject))
                    {

                        if (compareSqr < nearCombatSqr)
                        {
                            IsNearCombat = true;
                        }

                        // Check auto-attack range
                        if (compareSqr < aggressiveSqr && FogOfWar.Instance != null && FogOfWar.IsFullyVisible(faction.transform.position))
                        {
                            IsNearCombat = true;

                            // Party manager uses LOS and "attackable" to determine whether to be in a combat state. All beasties should respond 
                            // similarly, even if attacking a harsh beast or sensor, or a non-permissive LOS object.
                            AIBehavior aiBehavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(faction, false);
                            m_aiController.BehaviorStack.PushBehavior(aiBehavior);

                            return;
                        }
                    }
                }
            }
        }

        protected void ShowPreviewDestination(Vector3 position)
        {
            if (m_previewDestinationCircle != null && InGameHUD.Instance.GetHudFlagVisible(HUDVisibleFlags.Navigation))
            {
                m_previewDestinationCircle.SetActive(true);
                m_previewDestinationCircle.transform.position = position + new Vector3(0.0f, 0.05f, 0.0f);
                m_previewDestinationCircle.transform.rotation = GameState.PlayerCharacter.FormationRotation;
            }
        }

        private void CheckStatComponent()
        {
            if (!m_statTracker)
            {
                m_statTracker = ResourceManager.GetOrAddComponent<PartyMemberStats>(gameObject);
            }

            if (m_statTracker)
            {
                m_statTracker.enabled = enabled;
            }
        }

        private void UpdateEnemySpotted()
        {
            // This is useful in high encounter zones and missions that heavily depend on combat/exploration. 
            // However, in scripted scenes, it will be useless at best and annoying at worst.
            if (GameState.InCombat || GameState.IsLoading)
            {
                // Avoid dipping into the query system if in combat.
                return;
            }

            if (!this.IsControllable)
            {
                return;
            }

            if (m_spottingTimer > 0.0f)
            {
                m_spottingTimer -= Time.deltaTime;
            }

            bool suggestAutoPause = false;

            if (m_spottingTimer <= 0.0f)
            {
                GameUtilities.GetEnemiesInRange(gameObject, GetComponent<AIController>(), Game.GameData.GlobalGameSettingsGameData.Instance.PartyDefogRadius, m_enemyObjectsDetected);
                if (m_enemyObjectsDetected != null)
                {
                    for (int i = 0, size = m_enemyObjectsDetected.Count; i < size; ++i)
                    {
                        GameObject detectedEnemyGameObject = m_enemyObjectsDetected[i];
                        if (PartyManager.s_enemiesSpotted.Contains(detectedEnemyGameObject) == false
                          && FogOfWar.IsFullyVisible(detectedEnemyGameObject.transform.position) && GameUtilities.LineofSight(transform.position, detectedEnemyGameObject))
                        {
                            if (suggestAutoPause == false)
                            {
                                if (m_stealth && m_stealth.IsInStealthMode())
                                {
                                    ChatterManager.Instance.StartSoundSetChatter(GameData.ChatterEventType.EnemySpottedInStealth, gameObject);
                                }
                                else
                                {
                                    ChatterManager.Instance.StartSoundSetChatter(GameData.ChatterEventType.EnemySpotted, gameObject);
                                }

                                if (GameState.Option.AutoPause.IsEventSet(AutoPauseOptions.PauseEvent.EnemySpotted))
                                {
                                    PartyManager.Instance.UpdateEnemySpottedAutoPause(detectedEnemyGameObject);
                                }

                                suggestAutoPause = true;
                            }

                            // Ideally this step would be done in PartyManager.UpdateEnemySpottedAutoPause,
                            // but we don't want to scan a list of all enemies (total) every frame.
                            // Also, there isn't an established event for an enemy going undetected.
                            PartyManager.s_enemiesSpotted.Add(detectedEnemyGameObject);
                        }
                    }
                    m_enemyObjectsDetected.Clear();
                }

                m_spottingTimer = 1.0f + UnityEngine.Random.Range(0.0f, 0.5f);
            }
        }
    }
}
