using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Game;
using Game.GameData;
using Onyx;
using Game.UI;

namespace Game
{
    [Serializable]
	// Manager which holds all of the status effects that are applied to a combatant.
	// Also runs all the associated methods for applying/removing/calculating strength of individual
	// effects.
    public class StatusEffectManager : OnyxBehavior, IPersistentData, IPersistentDataJson, IEnumerable<StatusEffectInstance>, IStatusEffectContextInstanceSource
    {
		/// <summary>
		/// Unique ID for this class. Generated randomly when the code is written.  
		/// (This is a special method that is not inherited because it is static, which is why 
		/// the method definition must be repeated in any inherited class)
		/// </summary>
		public static readonly Guid TypeID = new Guid("72b34912-8170-4267-aaa8-d081690666d7");

		/// <summary>
		/// Get the unique ID for this class type.
		/// </summary>
		/// <returns>The unique type ID.</returns>
        public virtual Guid GetTypeID() { return TypeID; }

        public const int SaveVersion = 2; // Current version of this class (static version)


        /// <summary>
        /// Get the version of this object to save.
        /// </summary>
        /// <returns>The version to save.</returns>
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public List<StatusEffectInstance> m_statusEffects = new List<StatusEffectInstance>();
            [NonSerialized]
            public List<StatusEffectInstance> m_serializedStackedEffects = new List<StatusEffectInstance>();
        }

        [NonSerialized]
        private int m_loadVersion;

        [HideInInspector]
        private PersistentData m_persistentStatusEffectManager = new PersistentData();

        private List<StatusEffectInstance> m_statusEffects
        {
            get { return m_persistentStatusEffectManager.m_statusEffects; }
            set { m_persistentStatusEffectManager.m_statusEffects = value; }
        }

        private List<StatusEffectInstance> m_serializedStackedEffects
        {
            get { return m_persistentStatusEffectManager.m_serializedStackedEffects; }
            set { m_persistentStatusEffectManager.m_serializedStackedEffects = value; }
        }

        private StatusEffectContext m_context;
        private IStatusEffectTarget m_target;

        private List<StatusEffectBundle> m_statusEffectBundles = new List<StatusEffectBundle>();

        private ReadOnlyCollection<StatusEffectInstance> m_readonlyStatusEffects;
        private ReadOnlyCollection<StatusEffectBundle> m_readonlyStatusEffectBundles;

        /// <summary>
        /// A cached reference to the associated <see cref="AIController"/> component, or <c>null</c> if
        /// there is no such component.  This field is set by <see cref="CacheComponents"/> and should
        /// not be modified by any other methods.
        /// </summary>
        private AIController m_aiController;

        #region Save/Load Methods

        /// <summary>
        /// Whether this object should be saved.
        /// </summary>
        public virtual bool ShouldSave() { return true; }

        /// <summary>
        /// Save data to binary.
        /// </summary>
        /// <param name="writer">Writer to save to.</param>
        public virtual void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentStatusEffectManager.m_statusEffects.Count);
            for (int i = 0; i < m_persistentStatusEffectManager.m_statusEffects.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentStatusEffectManager.m_statusEffects[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentStatusEffectManager.m_statusEffects[i].GetTypeID());
                m_persistentStatusEffectManager.m_statusEffects[i].PreSave();
                m_persistentStatusEffectManager.m_statusEffects[i].Save(writer);
            }

            PersistentUtils.WriteInt(writer, m_persistentStatusEffectManager.m_serializedStackedEffects.Count);
            for (int i = 0; i < m_persistentStatusEffectManager.m_serializedStackedEffects.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentStatusEffectManager.m_serializedStackedEffects[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentStatusEffectManager.m_serializedStackedEffects[i].GetTypeID());
                m_persistentStatusEffectManager.m_serializedStackedEffects[i].PreSave();
                m_persistentStatusEffectManager.m_serializedStackedEffects[i].Save(writer);
            }
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "m_statusEffects");
            for (int i = 0; i < m_persistentStatusEffectManager.m_statusEffects.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentStatusEffectManager.m_statusEffects[i].PreSave();
                m_persistentStatusEffectManager.m_statusEffects[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);

            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedStackedEffects");
            for (int i = 0; i < m_persistentStatusEffectManager.m_serializedStackedEffects.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentStatusEffectManager.m_serializedStackedEffects[i].PreSave();
                m_persistentStatusEffectManager.m_serializedStackedEffects[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
        }

        /// <summary>
        /// Load data from binary.
        /// </summary>
        /// <param name="reader">Binary reader to load from.</param>
        /// <param name="version">The version number to load.</param>
        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 2:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version.ToString() + " passed into StatusEffectManager.");
            }
        }


        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        private void LoadVersion2(System.IO.BinaryReader reader)
        {
            m_statusEffects.Clear();

            int statusEffectCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < statusEffectCount; ++i)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type loadtype = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                StatusEffectInstance statusEffect = Activator.CreateInstance(loadtype) as StatusEffectInstance;
                statusEffect.Load(reader, version);
                m_persistentStatusEffectManager.m_statusEffects.Add(statusEffect);
            }

            m_serializedStackedEffects.Clear();
            int stackedEffectCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < stackedEffectCount; ++i)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type loadtype = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                StatusEffectInstance statusEffect = Activator.CreateInstance(loadtype) as StatusEffectInstance;
                statusEffect.Load(reader, version);
                m_persistentStatusEffectManager.m_serializedStackedEffects.Add(statusEffect);
            }
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            m_statusEffects.Clear();

            int statusEffectCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < statusEffectCount; ++i)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type loadtype = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                StatusEffectInstance statusEffect = Activator.CreateInstance(loadtype) as StatusEffectInstance;
                statusEffect.Load(reader, version);
                m_persistentStatusEffectManager.m_statusEffects.Add(statusEffect);
            }
        }

        #endregion

        public IStatusEffectTarget Target
        {
            get
            {
                if (m_target == null)
                {
                    m_target = GetComponent<IStatusEffectTarget>();
                }
                return m_target;
            }
        }

        public StatusEffectContext Context
        {
            get
            {
                if (m_context == null)
                {
                    m_context = new StatusEffectContext((IStatusEffectContextSource)this);
                }
                return m_context;
            }
        }

        public ReadOnlyCollection<StatusEffectInstance> StatusEffects
        {
            get
            {
                if (m_readonlyStatusEffects == null)
                {
                    m_readonlyStatusEffects = new ReadOnlyCollection<StatusEffectInstance>(m_statusEffects);
                }
                return m_readonlyStatusEffects;
            }
        }

        public ReadOnlyCollection<StatusEffectBundle> StatusEffectBundles
        {
            get
            {
                if (m_readonlyStatusEffectBundles == null)
                {
                    m_readonlyStatusEffectBundles = new ReadOnlyCollection<StatusEffectBundle>(m_statusEffectBundles);
                }
                return m_readonlyStatusEffectBundles;
            }
        }

        public OnyxEvent<StatusEffectManager, StatusEffectInstance> OnAddStatusEffect = new OnyxEvent<StatusEffectManager, StatusEffectInstance>();
        public OnyxEvent<StatusEffectManager, StatusEffectInstance> OnClearStatusEffect = new OnyxEvent<StatusEffectManager, StatusEffectInstance>();
        public OnyxEvent<StatusEffectManager> OnStatusEffectsChanged = new OnyxEvent<StatusEffectManager>();

        public override void CacheComponents()
        {
            base.CacheComponents();
            m_aiController = GetComponent<AIController>();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            TacticalModeManager.SubscribeTimeElapsed(m_aiController, OnTimeElapsed);
            TacticalModeManager.SubscribeTurnStart(m_aiController, OnTurnStart);
            TacticalModeManager.SubscribeTurnEnd(m_aiController, OnTurnEnd);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            GameState.OnCombatEnd.Subscribe(HandleOnCombatEnd);
            WorldTime worldTimeInstance = SingletonBehavior<WorldTime>.Instance;
            worldTimeInstance.OnTimeJump += HandleOnTimeJump;
            CharacterObjectManager charMgr = SingletonBehavior<CharacterObjectManager>.Instance;
            charMgr.OnCharacterDestroyed.Subscribe(HandleOnCharacterDestroyed);
            
            Health health = this.GetComponent<Health>();
            if (health)
            {
                health.OnDeath += HandleOnDeath;
                health.OnUnconscious += HandleOnUnconscious;
                health.OnDamaged += HandleOnDamaged;
                health.OnAttacked += HandleOnAttacked;
                health.OnHealed += HandleOnHealed;
            }

            Mover mover = GetComponent<Mover>();
            if (mover != null)
            {
                mover.OnMovementStarted.Subscribe(HandleOnMovementStarted);
                mover.OnMovementStopped.Subscribe(HandleOnMovementStopped);
            }

            CharacterStats characterStats = GetComponent<CharacterStats>();
            if (characterStats != null)
            {
                characterStats.OnAttackEnter += HandleOnAttackEnter;
                characterStats.OnAttackHitFrame += HandleOnAttackLaunch;

                characterStats.OnPreCalculateDamageDealt += HandleOnPreCalculateDamageDealt;
                characterStats.OnPostCalculateDamageDealt += HandleOnPostCalculateDamageDealt;
                characterStats.OnPreCalculateDamageTaken += HandleOnPreCalculateDamageTaken;
                characterStats.OnPostCalculateDamageTaken += HandleOnPostCalculateDamageTaken;

                characterStats.OnKill += HandleOnKill;
                characterStats.OnResting += HandleOnRest;
                characterStats.OnEngagement += HandleOnEngageOther;
                characterStats.OnEngagementBreak += HandleOnEngageOtherBroken;
                characterStats.OnEngagedByOther += HandleOnEngagedByOther;
                characterStats.OnEngagementByOtherBroken += HandleOnEngagementByOtherBroken;
                characterStats.OnWoundAdded += HandleOnWoundAdded;
                characterStats.OnPostIncomingAttackRollCalculated += HandlePostIncomingAttackRoll;
                characterStats.OnSuccessfulInterrupt += HandleOnSuccessfulInterrupt;
            }

            Equipment equipment = GetComponent<Equipment>();
            if(equipment != null)
            {
                equipment.OnEquipmentChanged += HandleOnEquipmentChanged;
            }

            if (m_aiController)
            {
                m_aiController.OnAttackingSameTargetAsAllyStateChange += HandleOnAttackingSameTargetAsAllyStateChange;
            }

            // For paperdolls appearance is always generated.
            if (!Paperdoll.IsObjectPaperdoll(this.gameObject))
                this.HandleAppearanceGenerated();
        }

		public virtual void PreSave()
		{
			m_serializedStackedEffects.Clear();
			for (int i = 0; i < m_statusEffects.Count; i++)
				m_serializedStackedEffects.AddRange(m_statusEffects[i].StackedEffects);
		}

		public void PostLoad()
		{
			m_statusEffectBundles.Clear();
			for (int i = 0; i < m_statusEffects.Count; i++)
				AddStatusEffectToBundle(m_statusEffects[i]);
		}

        //called when the unit is deactivated or destroyed
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            TacticalModeManager.UnsubscribeTimeElapsed(m_aiController, OnTimeElapsed);
            TacticalModeManager.UnsubscribeTurnStart(m_aiController, OnTurnStart);
            TacticalModeManager.UnsubscribeTurnEnd(m_aiController, OnTurnEnd);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            // This code has caused significant problems if not called, but we're getting errors
            // because the data cache is null and its destroyed on scene change. Therefore we're just
            // making this code a bit more bulletproof by checking to make sure the object exists
            // first before unsubscribing.
            OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatEnd, HandleOnCombatEnd);

            if(SingletonBehavior<CharacterObjectManager>.Instance)
            {
                SingletonBehavior<CharacterObjectManager>.Instance.OnCharacterDestroyed.Unsubscribe(HandleOnCharacterDestroyed);
            }

            if(SingletonBehavior<WorldTime>.Instance)
            {
                SingletonBehavior<WorldTime>.Instance.OnTimeJump -= HandleOnTimeJump;
            }

            Health health = this.GetComponent<Health>();
            if (health)
            {
                health.OnDeath -= HandleOnDeath;
                health.OnUnconscious -= HandleOnUnconscious;
                health.OnDamaged -= HandleOnDamaged;
                health.OnAttacked -= HandleOnAttacked;
                health.OnHealed -= HandleOnHealed;
            }

            Mover mover = GetComponent<Mover>();
            if (mover != null)
            {
                OnyxEventUtility.UnsubscribeSafe(mover.OnMovementStarted, HandleOnMovementStarted);
                OnyxEventUtility.UnsubscribeSafe(mover.OnMovementStopped, HandleOnMovementStopped);
            }

            var characterStats = GetComponent<CharacterStats>();
            if (characterStats != null)
            {
                characterStats.OnAttackEnter -= HandleOnAttackEnter;
                characterStats.OnAttackHitFrame -= HandleOnAttackLaunch;

                characterStats.OnPreCalculateDamageDealt -= HandleOnPreCalculateDamageDealt;
                characterStats.OnPostCalculateDamageDealt -= HandleOnPostCalculateDamageDealt;
                characterStats.OnPreCalculateDamageTaken -= HandleOnPreCalculateDamageTaken;
                characterStats.OnPostCalculateDamageTaken -= HandleOnPostCalculateDamageTaken;

                characterStats.OnKill -= HandleOnKill;
                characterStats.OnResting -= HandleOnRest;
                characterStats.OnEngagement -= HandleOnEngageOther;
                characterStats.OnEngagementBreak -= HandleOnEngageOtherBroken;
                characterStats.OnEngagedByOther -= HandleOnEngagedByOther;
                characterStats.OnEngagementByOtherBroken -= HandleOnEngagementByOtherBroken;
                characterStats.OnWoundAdded -= HandleOnWoundAdded;
                characterStats.OnPostIncomingAttackRollCalculated -= HandlePostIncomingAttackRoll;
                characterStats.OnSuccessfulInterrupt -= HandleOnSuccessfulInterrupt;
            }

            Equipment equipment = GetComponent<Equipment>();
            if(equipment != null)
            {
                equipment.OnEquipmentChanged -= HandleOnEquipmentChanged;
            }

            if (m_aiController != null)
            {
                m_aiController.OnAttackingSameTargetAsAllyStateChange -= HandleOnAttackingSameTargetAsAllyStateChange;
            }
        }

        #region Callbacks

        private static readonly List<StatusEffectInstance> s_cachedStatusEffects = new List<StatusEffectInstance>();

        private List<StatusEffectInstance> s_tempEffectBuffer = new List<StatusEffectInstance>(64);

        private void OnTurnStart(AIController actor)
        {
            s_tempEffectBuffer.Clear();

            // We copy it here in case the effect removes itself from the list.
            s_tempEffectBuffer.AddRange(m_statusEffects);
            for (int i = s_tempEffectBuffer.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = s_tempEffectBuffer[i];
                statusEffect.OnTurnStart();
            }
        }

        private void OnTurnEnd(AIController actor)
        {
            s_tempEffectBuffer.Clear();

            // We copy it here in case the effect removes itself from the list.
            s_tempEffectBuffer.AddRange(m_statusEffects);
            for (int i = s_tempEffectBuffer.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = s_tempEffectBuffer[i];
                statusEffect.OnTurnEnd();
            }
        }

        private void OnTimeElapsed(TimeType timeType, float deltaTime)
        {
            s_tempEffectBuffer.Clear();

            // We copy it here in case the effect removes itself from the list.
            s_tempEffectBuffer.AddRange(m_statusEffects);
            for (int i = s_tempEffectBuffer.Count - 1; i >= 0; i--)
            {
                var statusEffect = s_tempEffectBuffer[i];
                statusEffect.OnUpdate(timeType, deltaTime);
            }

            var statusEffects = m_statusEffects;
            int count = statusEffects.Count;
            for (int i = 0; i < count; ++i)
            {
                var statusEffect = statusEffects[i];
                if (statusEffect.ParentEffect == null)
                {
                    statusEffect.PropagateStateToChildren();
                }
            }
        }

        public void GetContextStatusEffects(List<StatusEffectInstance> buffer)
        {
            buffer.AddRange(m_statusEffects);
        }

        public IEnumerator<StatusEffectInstance> GetEnumerator()
        {
            return m_statusEffects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_statusEffects).GetEnumerator();
        }

        #endregion

        #region (Add) Status Effect

        private bool CanApplyStatusEffect(StatusEffectGameData gameData, IStatusEffectOrigin origin, bool empowered, float shapeAdjust, ref string failReason)
        {
            if (!gameData.CanApply(Target, origin, Target, empowered, shapeAdjust, ref failReason))
            {
                return false;
            }
            return true;
        }

        private StatusEffectAddResult TryMergeWithExisting(StatusEffectInstance instance, IStatusEffectOrigin origin)
        {
            StatusEffectGameData insGameData = instance.GameData;
            StatusEffectApplyBehavior applyBehavior = insGameData.ApplicationBehavior;
            switch (applyBehavior)
            {
                case StatusEffectApplyBehavior.RemoveExistingIfAlreadyApplied:
                    if (HasSimilarEffect(insGameData))
                    {
                        ClearSimilarEffects(insGameData);
                    }
                    break;

                case StatusEffectApplyBehavior.UseLongerDurationIfAlreadyApplied:
                    {
                        if (HasSimilarEffect(insGameData))
                        {
                            StatusEffectInstance existingEffect = GetLongestDurationForSimilarEffect(insGameData);
                            if (existingEffect != null)
                            {
                                float existingDuration = existingEffect.LocalDurationLeft;
                                float insDuration = instance.IsDurationOverridden ? instance.OverrideTotalDuration : (float)insGameData.CalculateDuration(origin, Target, 1, instance.Empowered, instance.ShapeAdjust);
                                float durationToAdd = Mathf.Max(insDuration, existingDuration) - existingEffect.DurationLeft;
                                existingEffect.AddBonusDuration(durationToAdd);
                                return new StatusEffectAddResult(StatusEffectAddResultType.Merged, instance, existingEffect);
                            }
                        }
                    }
                    break;

                case StatusEffectApplyBehavior.AddDurationIfAlreadyApplied:
                    {
                        if (HasSimilarEffect(insGameData))
                        {
                            StatusEffectInstance existingEffect = GetLongestDurationForSimilarEffect(insGameData);
                            if (existingEffect != null)
                            {
                                float durationToAdd = (float)insGameData.CalculateDuration(origin, Target, 1, instance.Empowered, instance.ShapeAdjust);
                                existingEffect.AddBonusDuration(durationToAdd);
                                return new StatusEffectAddResult(StatusEffectAddResultType.Merged, instance, existingEffect);
                            }
                        }
                    }
                    break;

                case StatusEffectApplyBehavior.StackIfAlreadyApplied:
                    {
                        StatusEffectInstance existingEffect = GetSimilarEffectFromOrigin(insGameData, origin);
                        if (existingEffect != null)
                        {
                            return TryMergeStack(instance, existingEffect, origin);
                        }
                    }
                    break;

                case StatusEffectApplyBehavior.StackWithAllSimilarDataEffects:
                    {
                        StatusEffectInstance existingEffect = GetSimilarEffect(insGameData);
                        if (existingEffect != null)
                        {
                            return TryMergeStack(instance, existingEffect, origin);
                        }
                    }
                    break;
            }

            return new StatusEffectAddResult(StatusEffectAddResultType.Success, instance);
        }

        private StatusEffectAddResult TryMergeStack(StatusEffectInstance instance, StatusEffectInstance existingEffect, IStatusEffectOrigin origin)
        {
            StatusEffectGameData gameData = instance.GameData;
            if (gameData.MaxStackQuantity == 0 || existingEffect.StackCount < gameData.MaxStackQuantity)
            {
                float existingDuration = existingEffect.LocalDurationLeft;
                float insDuration = instance.IsDurationOverridden ? instance.OverrideTotalDuration : (float)gameData.CalculateDuration(origin, Target, 1, instance.Empowered, instance.ShapeAdjust);

                if (existingDuration >= insDuration)
                {
                    existingEffect.StackEffect(instance);
                }
                else
                {
                    // If the new coming effect is not being applied then we should swap the existing stack with the new one that is being applied.
                    SwapEffectStacks(existingEffect, instance);
                }
                return new StatusEffectAddResult(StatusEffectAddResultType.Stacked, instance, existingEffect);
            }
            return new StatusEffectAddResult(StatusEffectAddResultType.StackTooHigh, instance);
        }

        //This should never be called anywhere other than within the two other AddStatusEffect methods
        public StatusEffectAddResult AddEffect(StatusEffectInstance newStatusEffect, IStatusEffectOrigin origin)
        {
            return AddEffect(newStatusEffect, origin, false);
        }

        public StatusEffectAddResult AddEffect(StatusEffectInstance newStatusEffect, IStatusEffectOrigin origin, bool skipResistance)
        {
            if (newStatusEffect == null)
            {
                return StatusEffectAddResult.Invalid;
            }

            CharacterStats characterStats = GetComponent<CharacterStats>();

            if(characterStats)
            {
                characterStats.ResetCachedStats();
            }

            StatusEffectAddResult mergeResult = TryMergeWithExisting(newStatusEffect, origin);
            if (mergeResult.WasEffectAdded == false)
            {
                if (mergeResult.ResultType == StatusEffectAddResultType.Stacked)
                {
                    // We call OnAdd then OnStart to make sure these are called in the correct order when stacking.
                    // Stacking is weird in that stacked effects never get a real call to OnStart on application.
                    // We should probably revisit this logic and find a better way to support it.
                    newStatusEffect.OnAdd(Target, origin, skipResistance);
                    newStatusEffect.OnStart();
                    OnAddStatusEffect.Trigger(this, newStatusEffect);
                }
                else if (mergeResult.OtherEffect != null)
                {
                    mergeResult.OtherEffect.OnMerge();
                }
                
                return mergeResult;
            }
            

            // Get the old recovery time so we can compare it against a new one after a status is added
            float oldRecoveryTime = 1.0f;
            if(characterStats)
            {
                oldRecoveryTime = (float)characterStats.AdjustRecoveryTime(1.0f);
            }

            //First add the status effect onto the target. If it is removed when applied by 
            //resistance we'll check it for removal and then return early.
            StatusEffectAddResult addResult = newStatusEffect.OnAdd(Target, origin, skipResistance);
            if (newStatusEffect.Destroyed)
            {
                return addResult;
            }

            m_statusEffects.Add(newStatusEffect);

            AddStatusEffectToBundle(newStatusEffect);

            newStatusEffect.OnStart();

            OnAddStatusEffect.Trigger(this, newStatusEffect);
            OnStatusEffectsChanged.Trigger(this);

            if (characterStats)
            {
                // Compare the old recovery time to the new one and adjust remaining recovery if it has changed.
                float newRecoveryTime = (float)characterStats.AdjustRecoveryTime(1.0f);
                if (newRecoveryTime != oldRecoveryTime)
                {
                    float difference = newRecoveryTime / oldRecoveryTime;
                    characterStats.AdjustRemainingRecovery(characterStats.RecoveryTimer * difference);
                }
            }

            // Update character state converter to handle new state we may have been given
            Health health = GetComponent<Health>();

            // Is this effect for something, and is that thing not dead or unconscious?
            if(newStatusEffect.IsTypedAffliction && (health != null && !health.IsDeadOrUnconscious))
            {
                // Show in-game UI for this affliction as well
                UIPopcornTextManager.ShowEffectBeginText(newStatusEffect.GetName(), Target.GetStatusEffectTargetGameObject());
                if(SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(this.gameObject))
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberHasAffliction);
                }
            }

            return addResult;
        }
        
        /// <summary>
        /// Add a new status effect.
        /// </summary>
        public StatusEffectAddResult AddNewEffect(StatusEffectGameData gameData, IStatusEffectOrigin origin = null, 
                                                  bool empowered = false, float shapeAdjust = 1f, bool skipResistance = false)
        {
            string failReason = string.Empty;
            if (CanApplyStatusEffect(gameData, origin, empowered, shapeAdjust, ref failReason))
            {
                StatusEffectInstance newStatusEffect = CreateNewStatusEffect(gameData);
                if (newStatusEffect != null)
                {
                    newStatusEffect.Empowered = empowered;
                    newStatusEffect.ShapeAdjust = shapeAdjust;
                    return AddEffect(newStatusEffect, origin, skipResistance);
                }
                return StatusEffectAddResult.Invalid;
            }

            return new StatusEffectAddResult(StatusEffectAddResultType.FailedRequirement, gameData, failReason);
        }

        /// <summary>
        /// Add a new status effect.
        /// </summary>
        public StatusEffectAddResult AddNewEffect(StatusEffectGameData gameData, IStatusEffectOrigin origin, float overrideDuration, 
                                                  bool empowered = false, float shapeAdjust = 1f, bool skipResistance = false)
        {
            string failReason = string.Empty;
            if (CanApplyStatusEffect(gameData, origin, empowered, shapeAdjust, ref failReason))
            {
                StatusEffectInstance newStatusEffect = CreateNewStatusEffect(gameData);
                if (newStatusEffect != null)
                {
                    newStatusEffect.OverrideTotalDuration = overrideDuration;
                    newStatusEffect.Empowered = empowered;
                    newStatusEffect.ShapeAdjust = shapeAdjust;
                    return AddEffect(newStatusEffect, origin, skipResistance);
                }
                return StatusEffectAddResult.Invalid;
            }

            return new StatusEffectAddResult(StatusEffectAddResultType.FailedRequirement, gameData, failReason);
        }

        public StatusEffectAddResult AddNewChildEffect(StatusEffectGameData gameData, StatusEffectInstance origin, 
                                                       bool empowered = false, float shapeAdjust = 1f, bool skipResistance = false)
        {
            string failReason = string.Empty;
            if (CanApplyStatusEffect(gameData, origin, empowered, shapeAdjust, ref failReason))
            {
                StatusEffectInstance newStatusEffect = CreateNewStatusEffect(gameData);
                if (newStatusEffect != null)
                {
                    newStatusEffect.Empowered = empowered;
                    newStatusEffect.ShapeAdjust = shapeAdjust;
                    newStatusEffect.ParentEffect = origin;
                    return AddEffect(newStatusEffect, origin, skipResistance);
                }
                return StatusEffectAddResult.Invalid;
            }

            return new StatusEffectAddResult(StatusEffectAddResultType.FailedRequirement, gameData, failReason);
        }

        /// <summary>
        /// Add a new status effect with a strength override.  This will supercede the normal formula power.
        /// If it has an inverse strength override then it will just be the negative of the strength override.
        /// </summary>
        public StatusEffectAddResult AddNewEffectWithValueOverride(StatusEffectGameData gameData, IStatusEffectOrigin origin, float overrideValue, 
                                                                   bool empowered = false, float shapeAdjust = 1f, bool skipResistance = false)
        {
            string failReason = string.Empty;
            if (CanApplyStatusEffect(gameData, origin, empowered, shapeAdjust, ref failReason))
            {
                StatusEffectInstance newStatusEffect = CreateNewStatusEffect(gameData);
                if (newStatusEffect != null)
                {
                    newStatusEffect.OverrideValue = overrideValue;
                    newStatusEffect.Empowered = empowered;
                    newStatusEffect.ShapeAdjust = shapeAdjust;
                    return AddEffect(newStatusEffect, origin, skipResistance);
                }
                return StatusEffectAddResult.Invalid;
            }

            return new StatusEffectAddResult(StatusEffectAddResultType.FailedRequirement, gameData, failReason);
        }

        /// <summary>
        /// Add a new status effect with a damage type override.
        /// </summary>
        public StatusEffectAddResult AddNewEffectWithDamageTypeOverride(StatusEffectGameData gameData, IStatusEffectOrigin origin, DamageType overrideType, 
                                                                        bool empowered = false, float shapeAdjust = 1f, bool skipResistance = false)
        {
            string failReason = string.Empty;
            if (CanApplyStatusEffect(gameData, origin, empowered, shapeAdjust, ref failReason))
            {
                StatusEffectInstance newStatusEffect = CreateNewStatusEffect(gameData);
                if (newStatusEffect != null)
                {
                    newStatusEffect.DamageTypeOverride = overrideType;
                    newStatusEffect.Empowered = empowered;
                    newStatusEffect.ShapeAdjust = shapeAdjust;
                    return AddEffect(newStatusEffect, origin, skipResistance);
                }
                return StatusEffectAddResult.Invalid;
            }

            return new StatusEffectAddResult(StatusEffectAddResultType.FailedRequirement, gameData, failReason);
        }

        //Swaps one given status effect with another at the same time, preventing the new effect from suffering
        //a "popup" on the target.
        public void SwapEffectStacks(StatusEffectInstance oldEffect, StatusEffectInstance newEffect)
        {
            newEffect.StackEffect(oldEffect);
            RemoveInstanceFromLists(oldEffect);

            m_statusEffects.Add(newEffect);

            AddStatusEffectToBundle(newEffect);
        }

        /// <summary>
        /// Create a new instance of a StatusEffect.
        /// Made public so some status effects can spawn new copies of themselves for things like dots.
        /// </summary>
        public StatusEffectInstance CreateNewStatusEffect(StatusEffectGameData gameData)
        {
            return Allocate(gameData);
        }

		private void AddStatusEffectToBundle(StatusEffectInstance effect)
		{
			bool added = false;
			for (int i = 0; !added && i < m_statusEffectBundles.Count; i++)
			{
				if (m_statusEffectBundles[i].AddEffect(effect))
					added = true;
			}
			if (!added)
			{
				StatusEffectBundle newBundle = new StatusEffectBundle();
				newBundle.AddEffect(effect);
				m_statusEffectBundles.Add(newBundle);
			}
		}

        /// <summary>
        /// Re-adds the given status effect onto the target. Primarily used for adding status effects that
        /// are already begin managed by the status effect manager onto other targets.
        /// </summary>
        /// <param name="instance"></param>
        public void ReAddStatusEffect(StatusEffectInstance instance)
        {
            OnAddStatusEffect.Trigger(this, instance);
            OnStatusEffectsChanged.Trigger(this);
        }
        
        #endregion

        #region Remove/Clear Status Effect(s)

        /// <summary>
        /// Clear a specified status effect.
        /// </summary>
        public bool ClearStatusEffect(StatusEffectInstance baseInstance)
        {
            return ClearStatusEffect(baseInstance, false, false);
        }

        public bool ClearStatusEffect(StatusEffectInstance baseInstance, bool isCounter, bool clearStacks)
        {
            if (baseInstance.Destroyed)
                return false;

            CharacterStats component = GetComponent<CharacterStats>();
            if (component != null)
            {
                component.ResetCachedStats();
                
                // keep Invisible keyword state active for configured amount
                if (baseInstance.HasKeyword(GlobalReferencesGameData.Instance.InvisibleKeyword))
                {
                    component.StartInvisibleLinger();
                }
            }

            bool returnValue = GameDataObject.IsNullOrEmpty(baseInstance.GameData) || baseInstance.OnClear(this);

            if (baseInstance.StackCount > 1 && !clearStacks)
            {
                StatusEffectInstance newEffect = baseInstance.StackedEffects[0];
                SwapEffectStacks(baseInstance, newEffect);
                newEffect.RemoveStackedEffect(baseInstance);
            }
            else
            {
                if (clearStacks)
                {
                    baseInstance.ClearStackedEffects();
                }

                RemoveInstanceFromLists(baseInstance);
                
                OnClearStatusEffect.Trigger(this, baseInstance);
                OnStatusEffectsChanged.Trigger(this);

                bool isInstantEffect = baseInstance.ApplicationTime == 0.0f;

				if (baseInstance.GameData.IsHostile
					&& baseInstance.ParentEffect == null
					&& baseInstance.DurationType != StatusEffectDurationType.Instant
					&& !isInstantEffect)
				{
					HandleHostileEffectExpired(baseInstance);
				}

                Health health = GetComponent<Health>();

                // Is this a subeffect and is there no top level effect, or is it just a top level effect?
                if(baseInstance.IsTypedAffliction && baseInstance.StackedParent == null && health != null && !health.IsDeadOrUnconscious)
                {
                    // Show in-game UI for this affliction as well
                    UIPopcornTextManager.ShowEffectEndText(baseInstance.GetName(), isCounter, Target.GetStatusEffectTargetGameObject());
                }
            }
            
            return returnValue;
        }

        public void RemoveInstanceFromLists(StatusEffectInstance baseInstance)
        {
            m_statusEffects.Remove(baseInstance);
            for (int i = m_statusEffectBundles.Count - 1; i >= 0; i--)
            {
                m_statusEffectBundles[i].RemoveEffect(baseInstance);
                if (m_statusEffectBundles[i].IsEmpty)
                    m_statusEffectBundles.RemoveAt(i);
            }
        }

        public bool ClearStatusEffects(Predicate<StatusEffectInstance> predicate)
        {
            bool returnValue = false;

            // We need to go from the end of the list to the beginning removing things as we go
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                if (predicate(m_statusEffects[i]) && ClearStatusEffect(m_statusEffects[i], false, true))
                    returnValue = true;
            }

            return returnValue;
        }

        public bool ClearStatusEffectsByOrigin(IStatusEffectOrigin origin)
        {
            bool returnValue = false;

            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance instance = m_statusEffects[i];

                if (instance.Origin != null && instance.Origin.GetUniqueID() == origin.GetUniqueID())
                {
                    if (ClearStatusEffect(instance, false, true))
                        returnValue = true;
                }
            }

            return returnValue;
        }

        public bool ClearStatusEffectsOnAbilityDeactivation(IStatusEffectOrigin origin)
        {
            bool returnValue = false;

            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance instance = m_statusEffects[i];

                if (instance.Origin != null)
                {
                    if (instance.Origin.HasOriginOfType<AttackBase>())
                        continue;

                    if (instance.Origin.GetUniqueID() == origin.GetUniqueID() && ClearStatusEffect(instance, false, true))
                        returnValue = true;
                }
            }

            return returnValue;
        }

        public void ClearAllStatusEffects()
        {
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                ClearStatusEffect(m_statusEffects[i], false, true);
            }
            m_statusEffects.Clear();
        }

        public void ClearOneHitUseStatusEffects(GameObject originOwner, IStatusEffectOrigin abilityOrigin)
        {
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance instance = m_statusEffects[i];
                if (instance.HasSameOrigin(abilityOrigin))
                {
                    if (instance.DurationType == StatusEffectDurationType.OneHitUse)
                    {
                        ClearStatusEffect(instance);
                    }
                }
                else
                {
                    if (instance.GameData.StatusEffectComponent.ClearWhenAttacks)
                    {
                        ClearStatusEffect(instance);
                    }
                }
            }
        }

        public bool ClearStatusEffectsByType(StatusEffectType effectType)
        {
            bool returnValue = true;

            // We need to go from the end of the list to the beginning removing things as we go
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];

                if (statusEffect.GameData.StatusEffectComponent.StatusEffectType == effectType)
                {
                    if (!ClearStatusEffect(statusEffect, false, true))
                        returnValue = false;
                }
            }

            return returnValue;
        }

        public bool ClearStatusEffectsByKeyword(IEnumerable<KeywordGameData> keywords, bool isCounter)
        {
            bool returnValue = true;
            foreach (var keyword in keywords)
            {
                if (!ClearStatusEffectsByKeyword(keyword, isCounter))
                    returnValue = false;
            }
            return returnValue;
        }

        public bool ClearStatusEffectsByKeyword(KeywordGameData keyword, bool isCounter)
        {
            bool returnValue = true;

            // We need to go from the end of the list to the beginning removing things as we go
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];

                if (statusEffect.HasKeyword(keyword))
                {
                    if (!ClearStatusEffect(statusEffect, isCounter, true))
                        returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Clears all status effects of the same game data.
        /// </summary>
        public bool ClearSimilarEffects(StatusEffectGameData effectData)
        {
            bool returnValue = true;

            // We need to go from the end of the list to the beginning removing things as we go
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                if (GameDataUtility.IsInstanceOf(m_statusEffects[i], effectData))
                {
                    if (!ClearStatusEffect(m_statusEffects[i], false, true))
                        returnValue = false;
                }
            }

            return returnValue;
        }

        public bool ClearStatusEffectsByGameData(StatusEffectGameData effectData, bool clearNoOriginOnly = false)
        {
            bool returnValue = true;

            // We need to go from the end of the list to the beginning removing things as we go
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];

                if (statusEffect.GameData == effectData)
                {
                    if (!clearNoOriginOnly || statusEffect.Origin == null)
                    {
                        returnValue = ClearStatusEffect(m_statusEffects[i], false, true) ? returnValue : false;
                    }
                }
            }

            return returnValue;
        }

		public bool ClearStatusEffectsByAfflictionType(AfflictionTypeGameData afflictionType, bool isCounter)
		{
			if (GameDataObject.IsNullOrEmpty(afflictionType))
				return false;

            bool anyAfflictionCleared = false;
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsTypedAffliction && 
                    statusEffect.AfflictionType.Equals(afflictionType) &&
                    ClearStatusEffect(statusEffect, isCounter, true))
                {
                    anyAfflictionCleared = true;
                }
            }
            return anyAfflictionCleared;
		}

        public bool ClearWeakerAfflictions(StatusEffectInstance statusEffect)
        {
            if (!statusEffect.IsTypedAffliction)
            {
                return false;
            }

            bool anyWeakerAffliction = false;
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance curStatusEffect = m_statusEffects[i];
                if (curStatusEffect != statusEffect &&
                    curStatusEffect.IsAfflictionOfType(statusEffect.AfflictionType) &&
                    statusEffect.GetAfflictionStrength() > curStatusEffect.GetAfflictionStrength())
                {
                    curStatusEffect.Remove();
                    anyWeakerAffliction = true;
                }
            }
            return anyWeakerAffliction;
        }

        /// <summary>
        /// Clears anything of the opposite type that shares at least 1 opposing keyword in its keyword list, if the game data
        /// for the attack that was attempting to clear well.
        /// </summary>
        public bool ClearOpposingKeywords(bool hostile, IEnumerable<KeywordGameData> keywords, List<StatusEffectInstance> effects = null)
        {
            bool anyCleared = false;
            IEnumerable<KeywordGameData> opposingKeywords = AbilitySettingsGameData.Instance.GetOpposingKeywords(keywords);

            foreach (KeywordGameData keyword in opposingKeywords)
            {
                for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
                {
                    StatusEffectInstance statusEffect = m_statusEffects[i];

                    if (statusEffect.GameData.StatusEffectComponent.IsHostile != hostile && statusEffect.HasKeyword(keyword))
                    {
                        if (ClearStatusEffect(statusEffect, true, true))
                        {
                            if (effects != null) effects.Add(statusEffect);
                            anyCleared = true;
                        }
                    }
                }
            }

            return anyCleared;
        }

        public string TryCancelExisting(StatusEffectInstance statusEffect)
        {
            if (!GameDataObject.IsNullOrEmpty(statusEffect.AfflictionType))
            {
                string originalAfflictionName = TextUtils.FuncJoin(
                    new Func<StatusEffectInstance, string>(IStatusEffectDisplayCommonExtender.GetDisplayStringLambda),
                    GetAfflictionsByType(statusEffect.AfflictionType.HardCountersType), GuiStringTable.Comma());
                // Cancel existing afflictions of this type
                if (ClearStatusEffectsByAfflictionType(statusEffect.AfflictionType.HardCountersType, true))
                {
                    // Perform post-process logic to replace message text
                    return originalAfflictionName;
                }
            }
            return null;
        }

        #endregion

        #region Finding/Calculating Stats

        public bool HasExpiredEffect
        {
            get
            {
                foreach (StatusEffectInstance effect in m_statusEffects)
                {
                    if (effect.IsExpired)
                        return true;
                }

                return false;
            }
        }

        public StatusEffectInstance GetSuppressingEffect(StatusEffectInstance statusEffect)
        {
            return null;
        }

        /// <summary>
        /// Returns true if the game data of the given instance is similar to one already on this manager.
        /// </summary>
        public bool HasSimilarEffect(StatusEffectGameData effectData)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                if (GameDataUtility.IsInstanceOf(m_statusEffects[i], effectData))
                {
                    return true;
                }
            }
            return false;
        }

        public StatusEffectInstance GetSimilarEffect(StatusEffectGameData effectData)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (GameDataUtility.IsInstanceOf(statusEffect, effectData))
                {
                    return statusEffect;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true if the game data of the given instance is similar to one already on this manager,
        /// and has the same source as the passed in game object.
        /// </summary>
        /// <param name="effectData"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool HasSimilarEffectFromSource(StatusEffectGameData effectData, GameObject source)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (GameDataUtility.IsInstanceOf(statusEffect, effectData))
                {
                    if (statusEffect.GetStatusEffectOriginGameObjectOwner() == source)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a similar effect to the passed in game data from the given origin (if there is one)
        /// </summary>
        /// <param name="effectData"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public StatusEffectInstance GetSimilarEffectFromOrigin(StatusEffectGameData effectData, IStatusEffectOrigin origin)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (GameDataUtility.IsInstanceOf(statusEffect, effectData) && statusEffect.Origin != null && origin != null)
                {
                    if (statusEffect.Origin.HasSameOrigin(origin))
                    {
                        return statusEffect;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the effect similar to the given game data that has the longest duration left, if any.
        /// </summary>
        /// <param name="effectData"></param>
        /// <returns></returns>
        public StatusEffectInstance GetLongestDurationForSimilarEffect(StatusEffectGameData effectData)
        {
            float longestDuration = float.MinValue;
            StatusEffectInstance effectWithLongestDuration = null;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (GameDataUtility.IsInstanceOf(statusEffect, effectData))
                {
                    float duration = statusEffect.DurationLeft;
                    if (duration > longestDuration)
                    {
                        effectWithLongestDuration = statusEffect;
                        longestDuration = duration;
                    }
                }
            }
            return effectWithLongestDuration;
        }

        /// <summary>
        /// Returns the current number of stacks of the the same status effect on this manager.
        /// </summary>
        public int GetStacksOfSimilarEffect(StatusEffectGameData effectData)
        {
            int similarCount = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                if (GameDataUtility.IsInstanceOf(m_statusEffects[i], effectData))
                {
                    similarCount++;
                }
            }
            return similarCount;
        }

        public IEnumerable<StatusEffectInstance> GetAfflictionsByType(AfflictionTypeGameData afflictionType)
        {
            if (GameDataObject.IsNullOrEmpty(afflictionType))
                yield break;

            foreach (StatusEffectInstance statusEffect in m_statusEffects)
            {
                if (statusEffect.IsTypedAffliction && statusEffect.AfflictionType.Equals(afflictionType))
                    yield return statusEffect;
            }
        }

        #region CalculateStatValueForAttack

        public float CalculateStatValueForAttack(StatusEffectType stat, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)
        {
            return Context.CalculateStatValueForAttack(stat, attack, breakdown);
        }

        public AdjustedValue CalculateStatValueForAttack(AdjustedValue value, StatusEffectType stat, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)
        {
            return Context.CalculateStatValueForAttack(value, stat, attack, breakdown);
        }

        public float CalculateStatValueForAttack(StatusEffectType stat, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null)
        {
            return Context.CalculateStatValueForAttack(stat, attack, queryParams, breakdown);
        }

        public AdjustedValue CalculateStatValueForAttack(AdjustedValue value, StatusEffectType stat, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null)
        {
            return Context.CalculateStatValueForAttack(value, stat, attack, queryParams, breakdown);
        }

        #endregion // CalculateStatValueForAttack

        #region CalculateValueForStat

        public float CalculateValueForStat(StatusEffectType stat, StatBreakdown breakdown = null)
        {
            return Context.CalculateValueForStat(stat, breakdown);
        }

        public AdjustedValue CalculateValueForStat(AdjustedValue value, StatusEffectType stat, StatBreakdown breakdown = null)
        {
            return Context.CalculateValueForStat(value, stat, breakdown);
        }

        public float CalculateValueForStat(StatusEffectType stat, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null)
        {
            return Context.CalculateValueForStat(stat, queryParams, breakdown);
        }

        public AdjustedValue CalculateValueForStat(AdjustedValue value, StatusEffectType stat, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null)
        {
            return Context.CalculateValueForStat(value, stat, queryParams, breakdown);
        }

        #endregion // CalculateValueForStat

        #region HasStatusEffect

        public bool HasStatusEffect(StatusEffectType stat)
        {
            return Context.HasStatusEffect(stat);
        }

        public bool HasStatusEffect(StatusEffectType stat, StatusEffectQueryParams queryParams)
        {
            return Context.HasStatusEffect(stat, queryParams);
        }

        #endregion // HasStatusEffect

        #region HasStatusEffectForAttack

        public bool HasStatusEffectForAttack(StatusEffectType stat, AttackBaseGameData attackData)
        {
            return Context.HasStatusEffectForAttack(stat, attackData);
        }

        public bool HasStatusEffectForAttack(StatusEffectType stat, AttackBase attack)
        {
            return Context.HasStatusEffectForAttack(stat, attack);
        }

        #endregion // HasStatusEffectForAttack

        public int CountStatusEffects(Predicate<StatusEffectInstance> searchFunction)
        {
            if (searchFunction == null)
            {
                throw new System.ArgumentNullException("searchFunction");
            }
            if (m_statusEffects == null || m_statusEffects.Count == 0)
            {
                return 0;
            }

            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && searchFunction(statusEffect))
                {
                    count += statusEffect.StackCount;
                }
            }
            return count;
        }

		public int CountStatusEffects(StatusEffectType statusEffectType)
		{
            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == statusEffectType)
                {
                    count += statusEffect.StackCount;
                }
            }
            return count;
		}

		public int CountStatusEffectsWithOrigin(IStatusEffectOrigin origin)
		{
            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
            	StatusEffectInstance statusEffect = m_statusEffects[i];
            	if (statusEffect.IsApplied && statusEffect.Origin == origin)
	            {
	            	count += statusEffect.StackCount;
	            }
            }
            return count;
		}

        public int CountStatusEffectsWithOriginOfType<T>() where T : IStatusEffectOrigin
        {
            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.Origin is T)
                {
                    count += statusEffect.StackCount;
                }
            }
            return count;
        }

        public int CountStatusEffects(StatusEffectGameData gameData)
		{
            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData == gameData)
                {
                	count += statusEffect.StackCount;
                }
            }
            return count;
		}

        public int CountStatusEffectsWithKeywords(List<KeywordGameData> keywords, bool ignoreChildren = false)
        {
            int count = 0;
            foreach (KeywordGameData keyword in keywords)
            {
                count += CountStatusEffectsWithKeyword(keyword, ignoreChildren);
            }
            return count;
        }

        public int CountStatusEffectsWithKeyword(KeywordGameData keyword, bool ignoreChildren = false)
        {
            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];

                if (statusEffect.IsApplied
                    && (statusEffect.ParentEffect == null || !ignoreChildren)
                    && statusEffect.HasKeyword(keyword))
                {
                    count += statusEffect.StackCount;
                }
            }
            return count;
        }

        public int CountStatusEffectsWithAfflictionType(AfflictionTypeGameData afflictionType)
        {
            int count = 0;
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.IsAfflictionOfType(afflictionType))
                {
                    count += statusEffect.StackCount;
                }
            }
            return count;
        }

        public bool HasStatusEffect(Predicate<StatusEffectInstance> searchFunction)
        {
            if (searchFunction == null)
            {
                throw new System.ArgumentNullException("searchFunction");
            }
            if (m_statusEffects == null || m_statusEffects.Count == 0)
            {
                return false;
            }

            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && searchFunction(statusEffect))
                {
                    return true;
                }
            }
            return false;
        }

		public bool HasStatusEffect(StatusEffectType type, Predicate<StatusEffectInstance> searchFunction)
		{
			if (searchFunction == null)
			{
				throw new System.ArgumentNullException("searchFunction");
			}
			if (m_statusEffects == null || m_statusEffects.Count == 0)
			{
				return false;
			}

            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == type && searchFunction(statusEffect))
                {
                    return true;
                }
            }
            return false;
        }

		public bool HasStatusEffectByOrigin(IStatusEffectOrigin origin)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
            	StatusEffectInstance statusEffect = m_statusEffects[i];
            	if (statusEffect.IsApplied && statusEffect.Origin == origin)
	            {
                    return true;
                }
            }
            return false;
		}

		public bool HasStatusEffectByType(StatusEffectType statusEffectType)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
            	StatusEffectInstance statusEffect = m_statusEffects[i];
            	if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == statusEffectType)
            	{
            		return true;
            	}
            }
            return false;
		}

        /// <summary>
        /// Returns true if a status effect with the passed in type and with the passed in source has been found.
        /// </summary>
        public bool HasStatusEffectByTypeFromSource(StatusEffectType statusEffectType, GameObject source)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == statusEffectType)
                {
                    if (statusEffect.GetStatusEffectOriginGameObjectOwner() == source)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool HasStatusEffect(StatusEffectGameData statusEffectData)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData == statusEffectData)
                {
                    return true;
                }
            }
            return false;
		}

		public bool HasStatusEffectWithKeyword(KeywordGameData keyword)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
            	StatusEffectInstance statusEffect = m_statusEffects[i];
            	if (statusEffect.IsApplied && statusEffect.HasKeyword(keyword))
            	{
            		return true;
            	}
            }
            return false;
		}

        public bool HasStatusEffectWithAfflictionType(AfflictionTypeGameData afflictionType)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.IsAfflictionOfType(afflictionType))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasStrongerAffliction(StatusEffectGameData afflictionData)
        {
            AfflictionComponent afflictionComponent = afflictionData.GetComponent<AfflictionComponent>();
            if (afflictionComponent == null)
            {
                return false;
            }

            AfflictionTypeGameData afflictionType = afflictionComponent.AfflictionType;
            
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.IsAfflictionOfType(afflictionType) && statusEffect.GetAfflictionStrength() > afflictionData.GetAfflictionStrength())
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool HasStatusAffectOfAfflictionInstance(AfflictionGameData afflictionData)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.IsAffliction && statusEffect.AfflictionComponent.DisplayName == afflictionData.DisplayName)
                {
                    return true;
                }
            }
            return false;
        }

        public void FindStatusEffects(Predicate<StatusEffectInstance> searchFunction, List<StatusEffectInstance> instanceList)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && searchFunction(statusEffect))
                {
                    instanceList.Add(statusEffect);
                }
            }
        }

        public void FindStatusEffects(StatusEffectType effectType, Predicate<StatusEffectInstance> searchFunction, List<StatusEffectInstance> instanceList)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
            	StatusEffectInstance statusEffect = m_statusEffects[i];
            	if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == effectType && searchFunction(statusEffect))
            	{
            		instanceList.Add(statusEffect);
            	}
            }
		}

		public void FindStatusEffectsByType(StatusEffectType statusEffectType, List<StatusEffectInstance> instanceList)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == statusEffectType)
                {
                    instanceList.Add(statusEffect);
                }
            }
		}

        public StatusEffectInstance FindFirstStatusEffect(Predicate<StatusEffectInstance> searchFunction)
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && searchFunction(statusEffect))
                {
                    return statusEffect;
                }
            }
            return null;
        }

		public StatusEffectInstance FindFirstStatusEffectByType(StatusEffectType statusEffectType)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == statusEffectType)
                {
                    return statusEffect;
                }
            }
            return null;
		}

        public StatusEffectInstance FindFirstStatusEffectWithOriginOfType<T>() where T : IStatusEffectOrigin
        {
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.Origin is T)
                {
                    return statusEffect;
                }
            }
            return null;
        }

		public StatusEffectInstance FindStatusEffect(Guid guid)
		{
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.GetUniqueID() == guid)
                {
                    return m_statusEffects[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Get a Random Effect which Modifies the Stat
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        public StatusEffectInstance GetRandomEffectWithStatMod(StatusEffectType stat, DamageInfo damageInfo)
        {
            float totalCalculatedValues = 0f;

            StatusEffectQueryParams queryParams = new StatusEffectQueryParams()
            {
                FilterAttack = new GameDataOrInstance<AttackBase, AttackBaseGameData>(
                    damageInfo == null ? null : damageInfo.Attack,
                    damageInfo == null ? null : damageInfo.AttackData
                    )
            };


            // First, compute the calculate status effect values for the effects, 
            // and add them up
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == stat)
                {
                    // We want to ignore status effects with conditions that are not passed in,
                    // so if we are not passing in a current damageInfo object to check for
                    // a damage type mod we don't take it into consideration in our calculations.
                    if (damageInfo == null || queryParams.Match(statusEffect) == StatusEffectDataType.None)
                    {
                        totalCalculatedValues += (float)statusEffect.CalculateValue();
                    }
                }
            }

            // Next, perform an "in order" weighted random search
            float randomValue = OEIRandom.Range(0f, totalCalculatedValues);
            totalCalculatedValues = 0f;

            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.IsApplied && statusEffect.GameData.StatusEffectComponent.StatusEffectType == stat)
                {
                    // Same logic here as above
                    if (damageInfo == null || queryParams.Match(statusEffect) == StatusEffectDataType.None)
                    {
                        totalCalculatedValues += (float)statusEffect.CalculateValue();

                        // The randomValue lies in the range from 0 to the total of all values.
                        // Accumulating the values in order, the first effect whose running total
                        // reaches the random value is the one picked.
                        if (randomValue <= totalCalculatedValues)
                        {
                            return statusEffect;
                        }
                    }
                }
            }
            return null;
        }

        public void AdjustStatusEffectDurationsFromKeyword(KeywordGameData keyword, float DurationAdj)
        {
        }

        public static implicit operator StatusEffectContext(StatusEffectManager manager)
        {
            return manager != null ? manager.Context : null;
        }

        #endregion

        #region Callbacks

        public void HandleOnCombatEnd()
		{
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                var statusEffect = m_statusEffects[i];
                if (statusEffect.GameData.ClearOnCombatEnd)
                {
                    ClearStatusEffect(statusEffect, false, true);
                }
                else
                {
                    var abilityBase = statusEffect.Origin.GetOriginOfType<GenericAbility>();
                    if (abilityBase != null && abilityBase.GenericAbilityData.IsCombatOnly)
                    {
                        ClearStatusEffect(statusEffect, false, true);
                    }
                    else if (statusEffect.GameData.IsDOT)
                    {
                        ClearStatusEffect(statusEffect, false, true);
                    }
                }
            }
        }

        private void HandleOnTimeJump(GameTimeInterval interval, WorldTimeJumpType jumpType)
        {
            // we need to make sure effect duration aligns to how long the time jump lasted, ie. if we jump 12 hours then effect with 4 second duration
            // should be removed - we should be stepping effect time the normal way and WorldTime already knows how much time passes with that jump (interval)
            for (int i = m_statusEffects.Count - 1; i >= 0; i = Mathf.Min(m_statusEffects.Count - 1, i - 1))
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.OnUpdate(TimeType.EffectTime, interval.TotalSeconds / WorldTimeSettings.TimeComponent.GameToRealTimeRatio);
            }
        }

        /// <summary>
        /// If this object has a Health object, then the Effect Manager will have its OnDeath method called
        /// when this object's OnDeath is triggered.
        /// </summary>
        /// <param name="myObject"></param>
        /// <param name="args"></param>
        private void HandleOnDeath(GameObject myObject, CombatEventArgs args)
        {
            List<StatusEffectInstance> statusEffects;
            if (s_cachedStatusEffects.Count > 0)
            {
                statusEffects = new List<StatusEffectInstance>();
                statusEffects.AddRange(m_statusEffects);
            }
            else
            {
                s_cachedStatusEffects.AddRange(m_statusEffects);
                statusEffects = s_cachedStatusEffects;
            }

            // reverse indexing used so that removal from the list while looping is ok
            for (int i = statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = statusEffects[i];
                if (m_statusEffects.Contains(statusEffect))
                {
                    statusEffect.NotifyOnDeathOrUnconscious(myObject, args);

                    if (statusEffect.GameData.IsDOT)
                        statusEffect.Remove();
                }
            }

            statusEffects.Clear();
        }

        private void HandleOnUnconscious(GameObject myObject, CombatEventArgs args)
        {
            List<StatusEffectInstance> statusEffects;
            if (s_cachedStatusEffects.Count > 0)
            {
                statusEffects = new List<StatusEffectInstance>();
                statusEffects.AddRange(m_statusEffects);
            }
            else
            {
                s_cachedStatusEffects.AddRange(m_statusEffects);
                statusEffects = s_cachedStatusEffects;
            }

            // reverse indexing used so that removal from the list while looping is ok
            for (int i = statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = statusEffects[i];
                if (m_statusEffects.Contains(statusEffect))
                {
                    statusEffect.NotifyOnDeathOrUnconscious(myObject, args);

                    if (statusEffect.GameData.IsDOT)
                        statusEffect.Remove();
                }
            }

            statusEffects.Clear();
        }

        private void HandleOnHealed(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnHealed(myObject, args);
            }
        }

        private void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnDamaged(myObject, args);
            }
        }

        private void HandleOnAttacked(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnAttacked(myObject, args);
            }
        }

        private void HandleOnAttackEnter(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnAttackEnter(myObject, args);
            }
        }

        private void HandleOnAttackLaunch(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnAttackLaunch(myObject, args);
            }
        }

        private void HandleOnPreCalculateDamageDealt(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnPreCalculateDamageDealt(myObject, args);
            }
        }

        private void HandleOnPostCalculateDamageTaken(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnPostCalculateDamageTaken(myObject, args);
            }
        }

        private void HandleOnPreCalculateDamageTaken(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnPreCalculateDamageTaken(myObject, args);
            }
        }

        private void HandleOnPostCalculateDamageDealt(GameObject myObject, CombatEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnPostCalculateDamageDealt(myObject, args);
            }
        }

        private void HandleOnMovementStarted(Mover sender)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnMovementStarted(sender);
            }
        }

        private void HandleOnMovementStopped(Mover sender)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnMovementStopped(sender);
            }
        }

        private void HandleOnKill(object sender, CombatEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnKill(sender, e);
            }

        }
        private void HandleOnRest(GameObject sender, RestEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnRest(sender, e);
            }
        }


        private void HandleOnEngagedByOther(object sender, CombatEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnEngagedByOther(sender, e);
            }
        }

        private void HandleOnEngagementByOtherBroken(object sender, CombatEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnEngagementByOtherBroken(sender, e);
            }
        }

        private void HandleOnEngageOther(object sender, CombatEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnEngageOther(sender, e);
            }
        }

        private void HandleOnEngageOtherBroken(object sender, CombatEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnEngageOtherBroken(sender, e);
            }
        }

        private void HandlePostIncomingAttackRoll(object sender, CombatEventArgs e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnPostIncomingAttackRoll(sender, e);
            }
        }

        private void HandleOnEquipmentChanged(GameObject sender, EquipmentChangedEventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnEquipmentChanged(sender, args);
            }
        }

        private void HandleOnAttackingSameTargetAsAllyStateChange(GameObject sender, bool state)
        {
            for (int i = m_statusEffects.Count - 1; i >= 0; --i)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnAttackingSameTargetAsAllyStateChange(sender, state);
            }
        }

        private void HandleOnWoundAdded(object sender, EventArgs args)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyOnWoundAdded(sender, args);
            }
        }

		private void HandleHostileEffectExpired(StatusEffectInstance expiredEffect)
		{
			// could pull from cached effects here but the list is typically only a few expected
			// and this could happen during combat, including massive number of attack target notifications
			for (int i = m_statusEffects.Count - 1; i >= 0; i--)
			{
				StatusEffectInstance statusEffect = m_statusEffects[i];
				statusEffect.NotifyHostileEffectExpired(gameObject, expiredEffect);
			}
		}

        private void HandleOnCharacterDestroyed(GameObject character)
        {
            if (character != this.gameObject)
                return;

            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifyCharacterDestroyed();
            }
        }
        
        private void HandleAppearanceGenerated()
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.RestartVisualEffects(true);
            }
        }

        private void HandleOnSuccessfulInterrupt(object sender, DamageInfo e)
        {
            // could pull from cached effects here but the list is typically only a few expected
            // and this could happen during combat, including massive number of attack target notifications
            for (int i = m_statusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                statusEffect.NotifySuccessfulInterruptScored(sender, e);
            }
        }

        #endregion

        #region Debug Methods

        //This should help see what a character's status effects look like in "object view"
        //Basically lists status effects on a character along with strength/duration and origin.
        public string DebugDisplay()
        {
            string statusEffectsLog = "";
            int statusEffectsCount = m_statusEffects.Count;
            for (int i = 0; i < statusEffectsCount; i++)
            {
                StatusEffectInstance statusEffect = m_statusEffects[i];
                if (statusEffect.ParentEffect != null && m_statusEffects.Contains(statusEffect.ParentEffect))
                {
                    continue;
                }

                statusEffectsLog += GetDebugDisplayEffect(statusEffect);
                statusEffectsLog += GetDebugDisplayEffectChildren(statusEffect, "     .");
            }
            return statusEffectsLog;
        }

        private string GetDebugDisplayEffectChildren(StatusEffectInstance se, string indent)
        {
            string statusEffectsLog = string.Empty;
            for (int i = 0; i < se.ChildEffects.Count; i++)
            {
                if (m_statusEffects.Contains(se.ChildEffects[i]))
                {
                    statusEffectsLog += GetDebugDisplayEffect(se.ChildEffects[i]) + indent;
                    statusEffectsLog += GetDebugDisplayEffectChildren(se.ChildEffects[i], indent + "     .");
                }
            }
            return statusEffectsLog;
        }

        private string GetDebugDisplayEffect(StatusEffectInstance se)
        {
            string ret = "\n" + TextTagging.CreateColorTag(se.IsApplied ? "00FFFF" : "005555")
                + se.GetDisplayString(new StatusEffectFormatProvider(se.Origin)) + " (" + se.GetName() + ") ";
            if ((CharacterStats.ActiveDebugFlags & CharacterStats.DebugFlags.Keywords) != 0)
            {
                ret += se.GetKeywordsDebugDisplay();
            }
            ret += "</color>";
            return ret;
        }
        #endregion

        #region Static methods

        private static StatusEffectInstance Allocate(StatusEffectGameData statusEffectGameData)
        {
            if (statusEffectGameData == null)
            {
                Debug.LogError("Attempted to allocate a status effect with a null game data object.");
                return null;
            }

            if (statusEffectGameData.IsEmpty())
            {
                return null;
            }

            StatusEffectInstance newGroupStatusEffect = new StatusEffectInstance();
            newGroupStatusEffect.GameData = statusEffectGameData;
            return newGroupStatusEffect;
        }

        public static void Free(StatusEffectInstance statusEffect)
        {
        }

        static Dictionary<StatusEffectType, StatusEffectTypeData> s_typeDataCache = null;

        private static void Init()
        {
            if (s_typeDataCache != null)
                return;

            s_typeDataCache = DictionaryHelper.CreateWithEnumKey<StatusEffectType, StatusEffectTypeData>();
            for (int i = 0; i < StatusEffectManagerGameData.Instance.StatusEffectTypeData.Length; ++i)
                s_typeDataCache[StatusEffectManagerGameData.Instance.StatusEffectTypeData[i].StatusEffectType] = StatusEffectManagerGameData.Instance.StatusEffectTypeData[i];
        }

        /// <summary>
        /// Retrieves a component of type IStatusEffectTarget from an object with the passed in Guid.
        /// </summary>
        public static IStatusEffectTarget GetEffectTargetByGuid(Guid id)
        {
            return ComponentUtils.GetComponent<IStatusEffectTarget>(InstanceID.GetObjectByID(id));
        }

        /// <summary>
        /// Retrieves a component of type IStatusEffectOrigin from an object with the passed in Guid.
        /// </summary>
        public static IStatusEffectOrigin GetEffectOriginByGuid(Guid id)
        {
            var result = OnyxObject.FindObjectByID(id) as IStatusEffectOrigin;
            if (result != null)
            {
                return result;
            }

            return ComponentUtils.GetComponent<IStatusEffectOrigin>(InstanceID.GetObjectByID(id));
        }

        public static bool DoesStatusEffectTypeUseParameter(StatusEffectInstance statusEffect, StatusEffectDataType dataType)
        {
            return DoesStatusEffectTypeUseParameter(statusEffect.GameData, dataType);
        }

        public static bool DoesStatusEffectTypeUseParameter(StatusEffectGameData effectData, StatusEffectDataType dataType)
		{
			return DoesStatusEffectTypeUseParameter(effectData.StatusEffectType, dataType);
		}

        /// <summary>
        /// Retrieves the type data corresponding to a specific status effect type.
        /// </summary>
		public static StatusEffectTypeData GetTypeData(StatusEffectType effectType)
		{
			Init();
			StatusEffectTypeData typeData = null;
            s_typeDataCache.TryGetValue(effectType, out typeData);
			return typeData;
		}

		/// <summary>
		/// Retrieves the displayable string corresponding to a specific status effect type.
		/// </summary>
		public static string GetStatusEffectDisplayString(StatusEffectType effectType)
        {
        	Init();
        	StatusEffectTypeData typeData = null;
            if (s_typeDataCache.TryGetValue(effectType, out typeData))
        	{
				if (GameState.Option.TacticalMode == Game.GameData.TacticalMode.RoundBased && typeData.TacticalString >= 0)
					return typeData.GetTacticalString();
                return typeData.GetDisplayString();
        	}
            return "*Unknown StatusEffectType '" + effectType + "'*";
        }

        public static bool TryGetStatusEffectWildcardDisplayString(StatusEffectType effectType, out string str)
        {
            Init();
            StatusEffectTypeData typeData;
            if (s_typeDataCache.TryGetValue(effectType, out typeData))
            {
                str = typeData.GetWildcardString();
                return typeData.WildcardString >= 0;
            }
            str = "*Unknown StatusEffectType '" + effectType + "'*";
            return false;
        }

        /// <summary>
        /// Determines whether a specific status effect type allows an additional parameter.
        /// </summary>
        public static bool DoesStatusEffectTypeUseParameter(StatusEffectType effectType, StatusEffectDataType dataType)
		{
        	Init();
			StatusEffectTypeData typeData = null;
			return (s_typeDataCache.TryGetValue(effectType, out typeData) &&
				(typeData.DataType & dataType) != 0);
		}

		/// <summary>
		/// Determines the parameter flags associated with the status effect type.
		/// </summary>
		public static StatusEffectDataType GetStatusEffectTypeParameterFlags(StatusEffectType effectType)
		{
			Init();
			StatusEffectTypeData typeData = null;
			if (s_typeDataCache.TryGetValue(effectType, out typeData))
			{
				return typeData.DataType;
			}
			return StatusEffectDataType.None;
		}

		#endregion

	}
}
