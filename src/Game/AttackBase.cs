/*
 * Implements a single attack that an owner game object carries out, and moves it through a small
 * state machine. Enter sets the target and fires start effects. HitFrame launches the attack and
 * triggers repeat attacks, then calls Impact, which either runs ImpactHelper at once or waits on
 * an impact timer. ImpactHelper spawns the extra attack and calls ImpactImpl, which applies
 * effects to the target; BounceOrDie then either schedules a bounce or completes the attack, and
 * CleanUp returns the attack to Idle. ApplyEffects works out a DamageInfo through CalculateDamage
 * and RollToHit, then handles interrupts, pushes, status effects, damage, audio, visuals and
 * combat-log text. Both timers advance through Update and, in tactical combat, through the owner's
 * turn start. Static buffers and the s_PostUseDelta flag are shared by every instance, and Save
 * and Load persist only the attack data ID and the owner.
 */
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Subclasses hook into the lifecycle through the virtual EnterImpl, HitFrameImpl, ImpactImpl,
    /// CompleteImpl, InterruptImpl, UpdateImpl and AdjustDamageImpl methods. Instances come from
    /// AttackManager.AllocateAttack and are reused: CleanUp resets the per-use state to Idle
    /// instead of making a new object for each swing.
    /// </summary>
    [Serializable]
    public abstract class AttackBase : OnyxObject, IGameDataInstance, IInspectable, IStatusEffectOrigin, IDisplayName, IIcon, IKeywordSource, Onyx.IUniqueID, IStatusEffectOriginLite
    {
        /// <summary>
        /// Idle is the state after CleanUp. Enter moves the attack to Entered, and HitFrame moves
        /// it from Entered to Independent. Exit moves it from Entered to Interrupted, and
        /// CompleteAttack moves it to Completed. Exit does nothing in Independent, so once the hit
        /// frame has run the attack can no longer be interrupted.
        /// </summary>
        public enum State
        {
            Idle, Entered, Independent, Interrupted, Completed
        }

        public GameDataObject GetGameData() { return AttackData; }

        /// <summary>
        /// Returns a fixed placeholder name; subclasses may override it to give a specific
        /// analytics label.
        /// </summary>
        public virtual string GetAnalyticName()
        {
            return "attack_Unknown";
        }

        /// <summary>
        /// Scratch list that HitFrame fills with the owner's RepeatAttacks effects, clearing it
        /// before and after use. Every instance shares it, so its contents are only meaningful
        /// inside the call that filled it.
        /// </summary>
        private static List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>(20);
        /// <summary>
        /// Shared scratch list that PostAttackMessages fills with the applied effects that show in
        /// the combat log. It also uses the list to reset UseLastCalculatedValue afterwards.
        /// </summary>
        private static List<StatusEffectInstance> s_statusEffectBuffer = new List<StatusEffectInstance>();
        /// <summary>
        /// Shared scratch list of bundles, built from s_statusEffectBuffer, that PostAttackMessages
        /// uses for the duration summary.
        /// </summary>
        private static List<StatusEffectBundle> s_statusEffectBundleBuffer = new List<StatusEffectBundle>();
        /// <summary>
        /// ApplyEffects sets this flag to true only while it posts its combat-log messages, then
        /// sets it back to false. While it is true, PostAttackMessages inserts at
        /// Console.MessageDelta instead of appending. ImpactHelper resets that delta at the start
        /// of each impact, so the messages of one impact are grouped.
        /// </summary>
        public static bool s_PostUseDelta = false;
        /// <summary>
        /// Lower bound used by TotalIdealAttackDistance, so that zero or tiny ideal distances never
        /// reach movement code.
        /// </summary>
        public const float MinIdealAttackDistance = .15f;

        /// <summary>
        /// Enter triggers OnEntered as its last step, and Exit triggers OnInterrupted only when it
        /// interrupts an Entered attack.
        /// </summary>
        public LazyOnyxEvent<AttackBase, CombatEventArgs> OnEntered;
        public LazyOnyxEvent<AttackBase, CombatEventArgs> OnInterrupted;
        /// <summary>
        /// ImpactHelper triggers OnPreImpact before any impact work and OnPostImpact after
        /// ImpactImpl, including after the extra attack has resolved.
        /// </summary>
        public LazyOnyxEvent<AttackBase, CombatEventArgs> OnPreImpact;
        public LazyOnyxEvent<AttackBase, CombatEventArgs> OnPostImpact;
        /// <summary>
        /// CompleteAttack triggers OnComplete before CleanUp, so handlers still see the target and
        /// the bounce state. ApplyEffects triggers OnKill only for a killing blow on a target that
        /// was not already dead or unconscious.
        /// </summary>
        public LazyOnyxEvent<AttackBase, CombatEventArgs> OnComplete;
        public LazyOnyxEvent<AttackBase, CombatEventArgs> OnKill;

        /// <summary>
        /// Triggered from RollToHit, with the owner as sender, only when the attack is rolled
        /// against a defense.
        /// </summary>
        public LazyOnyxEvent<GameObject, CombatEventArgs> OnAttackRollCalculated;

        public AttackBase.State CurrentState { get; protected set; }
        /// <summary>
        /// Used only while CurrentTargetStyle is Location. Writing TargetLocation sets it and
        /// switches the style.
        /// </summary>
        private Vector3 m_targetLocation = Vector3.zero;
        private GameData.TargetStyle m_targetStyle;
        private GameObject m_targetObject;
        /// <summary>
        /// Last known position of the target object. When the object goes away, TargetLocation
        /// falls back to this value.
        /// </summary>
        private Vector3 m_cachedTargetObjectPosition;
        public bool IsStealthAttack { get; set; }
        public bool IsDisengagementAttack { get; private set; }
        /// <summary>
        /// Flat accuracy that GetAccuracyBonus adds before any ability or data modifiers.
        /// </summary>
        public int AccuracyBonus;
        /// <summary>
        /// Multiplier that CalculateDamage applies to the rolled base damage, before trap, bounce
        /// and ability adjustments.
        /// </summary>
        public float DamageMultiplier = 1.0f;
        public bool CannotForceRangeMiss { get; set; }
        public bool OverrideTargetCheck { get; set; }
        public Transform OverrideLaunchTransform { get; set; }
        /// <summary>
        /// A reflected attack only accepts hostile targets in IsValidTarget and launches from
        /// ReflectedOwner's hit transform. In HitFrame it also skips the ability's resource cost
        /// and is treated like a child attack.
        /// </summary>
        public bool ReflectedAttack;
        public GameObject ReflectedOwner;

        /// <summary>
        /// Reading gives the owner of the originating ability, when there is one, priority over the
        /// stored owner. Writing caches the new owner's attacker, stats, health and AI components.
        /// </summary>
        public GameObject Owner
        {
            get
            {
                if (AbilityOrigin != null && AbilityOrigin.Owner != null)
                {
                    return AbilityOrigin.Owner;
                }
                return m_owner;
            }
            set
            {
                // Unsubscribes the previous AI before m_ownerAi is replaced. Reversing the order
                // would leave the old owner's turn-start subscription driving this attack.
                TacticalModeManager.UnsubscribeTurnStart(m_ownerAi, OnOwnerTurnStart);
                m_owner = value;
                m_ownerAttacker = ComponentUtils.GetComponent<IAttacker>(m_owner);
                m_ownerStats = ComponentUtils.GetComponent<CharacterStats>(m_owner);
                m_ownerHealth = ComponentUtils.GetComponent<Health>(m_owner);
                m_ownerAi = ComponentUtils.GetComponent<AIController>(m_owner);
                TacticalModeManager.SubscribeTurnStart(m_ownerAi, OnOwnerTurnStart);

                // Reading ExtraAttack or AttackOnImpact here may allocate them lazily. Either way,
                // any child attack ends up with the same owner.
                if (ExtraAttack != null)
                {
                    ExtraAttack.Owner = value;
                }
                if (AttackOnImpact != null)
                {
                    AttackOnImpact.Owner = value;
                }
            }
        }

        public GameObject CurrentTarget { get; protected set; }

        /// <summary>
        /// A forced target always makes the attack object-targeted, whatever style was stored last.
        /// </summary>
        public GameData.TargetStyle CurrentTargetStyle
        {
            get
            {
                if (HasForcedTarget)
                {
                    return GameData.TargetStyle.Object;
                }
                return m_targetStyle;
            }
            private set { m_targetStyle = value; }
        }

        public GameObject TargetObject
        {
            // Priority order: the forced target first, then the stored object, but only in Object
            // style. In Location style it returns null even if an object was stored earlier.
            get
            {
                if (HasForcedTarget)
                {
                    return ForcedTarget;
                }
                if (CurrentTargetStyle == GameData.TargetStyle.Object)
                {
                    return m_targetObject;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Unity's implicit bool treats a null or destroyed object as false. Assigning one
                // therefore switches to Location style, and TargetLocation then returns the
                // previously stored location rather than an object position.
                CurrentTargetStyle = value ? GameData.TargetStyle.Object : GameData.TargetStyle.Location;
                m_targetObject = value;
                if (TargetObject)
                {
                    m_cachedTargetObjectPosition = TargetObject.transform.position;
                }
                else
                {
                    m_cachedTargetObjectPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// In Location style this returns the stored point. In Object style it refreshes the cache
        /// from the target's hit transform, and with no object it returns the last cached position.
        /// Writing it always switches the style to Location.
        /// </summary>
        public Vector3 TargetLocation
        {
            get
            {
                if (CurrentTargetStyle == GameData.TargetStyle.Location)
                {
                    return m_targetLocation;
                }
                else if (TargetObject)
                {
                    //Need to to this because if the GO dies turrets behaviors turn off and GetBone throws an exception.
                    m_cachedTargetObjectPosition = GetHitTransform(TargetObject).transform.position;
                    return m_cachedTargetObjectPosition;
                }
                else //no target object?? odd.  cache value to avoid throwing exception for targetting bodies
                {
                    return m_cachedTargetObjectPosition;
                }
            }
            set { CurrentTargetStyle = GameData.TargetStyle.Location; m_targetLocation = value; }
        }

		/// <summary>
		/// The chain of origins this attack came from. AbilityOrigin, EquippableOrigin and
		/// PhraseOrigin each search this chain for the first origin of their type.
		/// </summary>
		public IStatusEffectOrigin Origin { get; set; }
		public GenericAbility AbilityOrigin
		{
			get { return IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(Origin); }
		}
		public Equippable EquippableOrigin
		{
			get { return IStatusEffectOriginUtility.GetOriginOfType<Equippable>(Origin); }
		}

        /// <summary>
        /// Null when the equippable origin is not a Weapon. IsNormalAttack, the audio and the noise
        /// reactions treat this as "not weapon-based".
        /// </summary>
        public Weapon WeaponOrigin
        {
            get
            {
                return EquippableOrigin as Weapon;
            }
        }

        public Phrase PhraseOrigin
        {
            get
            {
                return IStatusEffectOriginUtility.GetOriginOfType<Phrase>(Origin);
            }
        }

        /// <summary>
        /// Uses the lower of the two thresholds. ApplyEffects interrupts when the hit type is at or
        /// above this value, so a triggering weapon ability can only make interrupts easier, never
        /// harder.
        /// </summary>
        public HitType InterruptsOn
        {
            get
            {
                HitType result = AttackData.InterruptsOn;

                var taa = TriggeringWeaponAttackAbility;
                if (taa != null && taa.WeaponAttackAbilityData.InterruptsOn < result)
                {
                    result = taa.WeaponAttackAbilityData.InterruptsOn;
                }

                return result;
            }
        }

        /// <summary>
        /// Uses the higher of the two reaction types, so a triggering weapon ability can only
        /// strengthen the hit reaction.
        /// </summary>
        public HitReactType InterruptType
        {
            get
			{
				HitReactType result = AttackData.InterruptType;

				var taa = TriggeringWeaponAttackAbility;
				if (taa != null && taa.WeaponAttackAbilityData.InterruptType > result)
				{
					result = taa.WeaponAttackAbilityData.InterruptType;
				}

				return result;
			}
        }

        /// <summary>
        /// DefenseType.Count on the weapon ability data means "no override", and the attack data's
        /// defense is then used. Any other value, None included, replaces it.
        /// </summary>
        public DefenseType DefendedBy
        {
            get
            {
                var taa = TriggeringWeaponAttackAbility;
                if (taa != null && taa.WeaponAttackAbilityData.DefendedBy != DefenseType.Count)
                {
                    return taa.WeaponAttackAbilityData.DefendedBy;
                }
                else
                {
                    return AttackData.DefendedBy;
                }
            }
        }

        /// <summary>
        /// Same Count-as-no-override rule as DefendedBy, but for the separate roll that
        /// ApplyStatusEffect makes for afflictions.
        /// </summary>
        public DefenseType AfflictionsDefendedBy
        {
            get
            {
                var taa = TriggeringWeaponAttackAbility;
                if (taa != null && taa.WeaponAttackAbilityData.AfflictionsDefendedBy != DefenseType.Count)
                {
                    return taa.WeaponAttackAbilityData.AfflictionsDefendedBy;
                }
                else
                {
                    return AttackData.AfflictionsDefendedBy;
                }
            }
        }

        /// <summary>
        /// A weapon ability's variation wins only when it is set. An unset or empty one falls back
        /// to the attack data.
        /// </summary>
        public AttackVariationGameData AttackVariation
        {
            get
            {
                var taa = TriggeringWeaponAttackAbility;
                if (taa != null && !Onyx.DataObject.IsNullOrEmpty(taa.WeaponAttackAbilityData.AttackVariation))
                {
                    return taa.WeaponAttackAbilityData.AttackVariation;
                }
                else
                {
                    return AttackData.AttackVariation;
                }
            }
        }

        /// <summary>
        /// Same override rule as AttackVariation. EnterRecovery reaches the recovery duration
        /// through AttackData.GetRecoveryDuration.
        /// </summary>
        public RecoveryTimeGameData RecoveryTime
        {
            get
            {
                var taa = TriggeringWeaponAttackAbility;
                if (taa != null && !Onyx.DataObject.IsNullOrEmpty(taa.WeaponAttackAbilityData.RecoveryTime))
                {
                    return taa.WeaponAttackAbilityData.RecoveryTime;
                }
                else
                {
                    return AttackData.RecoveryTime;
                }
            }
        }

        /// <summary>
        /// Additive rather than an override: for example, a base of 1.0 with a weapon ability bonus
        /// of 0.5 pushes 1.5. PushEnemy then scales the result for grazes and crits.
        /// </summary>
        public float PushDistance
        {
            get
            {
                float res = AttackData.PushDistance;

                var taa = TriggeringWeaponAttackAbility;
                if (taa != null)
                {
                    res += taa.WeaponAttackAbilityData.BonusPushDistance;
                }

                return res;
            }
        }
        /// <summary>
        /// The point the push direction is measured from. Subclasses can override it to push away
        /// from somewhere other than the owner.
        /// </summary>
        public virtual Vector3 PushOrigin
        {
            get
            {
                return Owner.transform.position;
            }
        }
        public virtual bool DropsTarget { get { return false; } }

        public string DebugName { get { return AttackData.DebugName; } }

        public bool SuppressRepeat { get; set; }

        public bool Empowered { get; set; }

        /// <summary>
        /// A non-null parent makes TriggeringWeaponAttackAbility return null and stops CleanUp from
        /// cleaning up the weapon ability's attacks. It also marks HitFrame calls on the ability as
        /// coming from a child.
        /// </summary>
        public AttackBase ParentAttack
        {
            get { return m_parentAttack; }
            set { m_parentAttack = value; }
        }

        /// <summary>
        /// True from the first bounce on. HitFrame checks it so that repeat-attack effects do not
        /// fire again for bounces.
        /// </summary>
        public bool IsBouncing { get { return m_bounceCount > 0; } }
        public int BounceCount { get { return m_bounceCount; } }

        /// <summary>
        /// Allocated once, on first access, from AttackData.ExtraAttack, with this attack as its
        /// origin and parent. ImpactHelper never resolves this instance itself: it clones it on
        /// each impact, so the stored instance acts as a template.
        /// </summary>
        public virtual AttackBase ExtraAttack
        {
            get
            {
                if (m_extraAttack == null && !Onyx.DataObject.IsNullOrEmpty(AttackData.ExtraAttack))
                {
                    m_extraAttack = AttackManager.AllocateAttack(AttackData.ExtraAttack, Owner);
                    if (m_extraAttack != null)
                    {
                        m_extraAttack.Origin = this;
                        m_extraAttack.ParentAttack = this;
                    }
                }
                return m_extraAttack;
            }
        }

        /// <summary>
        /// Allocated lazily in the same way as ExtraAttack. ApplyEffects clones and resolves it at
        /// each target that is hit.
        /// </summary>
        public virtual AttackBase AttackOnImpact
        {
            get
            {
                if (m_attackOnImpact == null && !Onyx.DataObject.IsNullOrEmpty(AttackData.AttackOnImpact))
                {
                    m_attackOnImpact = AttackManager.AllocateAttack(AttackData.AttackOnImpact, Owner);
                    if (m_attackOnImpact != null)
                    {
                        m_attackOnImpact.Origin = this;
                        m_attackOnImpact.ParentAttack = this;
                    }
                }
                return m_attackOnImpact;
            }
        }

        /// <summary>
        /// Restarted by BounceOrDie after each impact that may still bounce. When it expires,
        /// OnTimeElapsed calls TryBounce.
        /// </summary>
        protected Onyx.TimerValue m_bounceTimer = Onyx.TimerValue.Empty;
        /// <summary>
        /// Set by Impact when the data has an ImpactDelay. When it expires, OnTimeElapsed runs the
        /// delayed ImpactHelper. CleanUp clears both timers, which cancels any pending bounce or
        /// impact.
        /// </summary>
        private Onyx.TimerValue m_impactTimer = Onyx.TimerValue.Empty;
        /// <summary>
        /// Recovery duration worked out by the last EnterRecovery call.
        /// </summary>
        private float m_recoveryTimeOnEnter = 1f;
        /// <summary>
        /// Equipment slots and moved-to-hand objects recorded by the animation event handlers.
        /// ClearAnimEventLists replays the matching show or move-from-hand events so that nothing
        /// stays hidden when the attack ends.
        /// </summary>
        private List<GameData.EquipmentSlot> m_eventsHideSlot = new List<GameData.EquipmentSlot>();
        private List<object> m_eventsMoveToHand = new List<object>();
        /// <summary>
        /// Looping effect handles keyed by animation event ID. TriggerAnimEventVFX fills it, and
        /// ClearAnimEventVFX ends and removes them.
        /// </summary>
        private Dictionary<int, List<GameObject>> m_eventsVFX = new Dictionary<int, List<GameObject>>();

        /// <summary>
        /// The data multiplier, scaled by the owning trap's multiplier when the owner is a trap.
        /// For example, 1.5 from the data on a trap with 2 gives 3.
        /// </summary>
        public float EffectValueMultiplier
        {
            get
            {
                float res = AttackData.EffectValueMultiplier;

                Trap trap = ComponentUtils.GetComponentUnlikely<Trap>(Owner);

                if (trap != null)
                {
                    res *= trap.EffectValueMultiplier;
                }

                return res;
            }
        }

        /// <summary>
        /// Only a killing blow shakes the camera. Duration comes from the catastrophic preset and
        /// strength from the medium preset.
        /// </summary>
        private void CriticalKillScreenShake(DamageInfo damageInfo)
        {
            if (damageInfo.IsKillingBlow)
            {
                float duration = SingletonBehavior<CameraControl>.Instance.GetShakeDuration(ScreenShakeType.Catastrophic);
                float strength = SingletonBehavior<CameraControl>.Instance.GetShakeStrength(ScreenShakeType.Medium);
                SingletonBehavior<CameraControl>.Instance.ScreenShake(duration, strength);
            }
        }

        /// <summary>
        /// Gibs only when the target has Health, the blow kills and the target allows gibbing.
        /// ApplyEffects decides whether the kill counts as gory.
        /// </summary>
        private void CriticalKillGib(DamageInfo damageInfo)
        {
            Health hp = ComponentUtils.GetComponent<Health>(damageInfo.Target);
            if (hp != null && damageInfo.IsKillingBlow && hp.CanGib)
            {
                hp.SpawnGibs(this);
            }
        }

        public virtual bool TargetDirectionOnly { get { return false; } }

        /// <summary>
        /// Weapon-originated attacks count as normal attacks whatever the data says. For other
        /// attacks the data flag decides.
        /// </summary>
        public virtual bool IsNormalAttack { get { return WeaponOrigin != null || AttackData.IsNormalAttack; } }

        public bool CanGraze { get { return true; } }
        public bool CanCrit { get { return AttackData.CanCrit; } }

        /// <summary>
        /// False for attacks with no ability origin, since level scaling comes from the ability.
        /// </summary>
        public virtual bool HasLevelScaling
        {
            get
            {
                return AbilityOrigin != null && AbilityOrigin.HasLevelScaling;
            }
        }

        public virtual bool CanShapeAdjust
        {
            get
            {
                return AbilityOrigin != null && AttackData.CanShapeAdjust(AbilityOrigin.GenericAbilityData);
            }
        }

        /// <summary>
        /// Passed to status effects, ability accuracy and one-hit-use effects. InitChild and
        /// InitializeClone copy it, and CleanUp resets it to 1.
        /// </summary>
        public float ShapeAdjust = 1.0f;

        public void SetAbilityParamOverrides(float duration)
        {
            m_durationOverride = duration;
        }

        public override string ToString()
        {
            return DebugName;
        }

        public virtual void Initialize() { }


        /// <summary>
        /// Allocates a fresh instance of the same data for the same owner. The clone does not get
        /// this attack's target, state, SuppressRepeat, AccuracyBonus or DamageMultiplier, so
        /// callers copy the target separately.
        /// </summary>
        public AttackBase Clone()
        {
            var result = AttackManager.AllocateAttack(AttackData, Owner);
            InitializeClone(result);
            return result;
        }
		/// <summary>
		/// Copies the context that identifies where the attack came from and how strong it is.
		/// Subclasses override it to copy their own fields, and should call the base.
		/// </summary>
		protected virtual void InitializeClone(AttackBase clone)
		{
			clone.Owner = Owner;
			clone.Origin = Origin;
			clone.ParentAttack = ParentAttack;
			clone.Empowered = Empowered;
			clone.ShapeAdjust = ShapeAdjust;
			clone.IsFullAttack = IsFullAttack;
			clone.TriggeringAbility = TriggeringAbility;
			clone.OverrideLaunchTransform = OverrideLaunchTransform;
            clone.ReflectedAttack = ReflectedAttack;
            clone.ReflectedOwner = ReflectedOwner;
		}
        public AttackBase CreateChild(AttackBaseGameData attackData)
        {
            var result = AttackManager.AllocateAttack(attackData, Owner);
            InitChild(result);
            return result;
        }
        /// <summary>
        /// Makes this attack both the origin and the parent of the child, and passes on Empowered,
        /// ShapeAdjust and the triggering ability. A null child is ignored because allocation can
        /// return null.
        /// </summary>
        public void InitChild(AttackBase childAttack)
        {
            if (childAttack == null)
            {
                return;
            }
            childAttack.Origin = this;
            childAttack.ParentAttack = this;
            childAttack.Empowered = Empowered;
            childAttack.ShapeAdjust = ShapeAdjust;
            childAttack.TriggeringAbility = TriggeringAbility;
        }

        public void CopyTargetFrom(AttackBase other)
        {
            //Don't need to check forced target -- we know this is okay because we copy directly from another attack.
            if (other.CurrentTargetStyle == GameData.TargetStyle.Location)
            {
                TargetLocation = other.TargetLocation;
            }
            else
            {
                TargetObject = other.TargetObject;
            }
        }

        /// <summary>
        /// In tactical mode, each turn start of the owner advances effect-time timers by one
        /// round's worth of time. This is how bounce and impact delays progress during turns.
        /// </summary>
        protected virtual void OnOwnerTurnStart(AIController sender)
        {
            OnTimeElapsed(TimeType.EffectTime, TacticalModeManager.EffectTimePerRound);
        }

        /// <summary>
        /// The bounce timer is checked before the impact timer. A failed bounce completes the
        /// attack, and the later impact check then finds a timer that CleanUp has already cleared.
        /// </summary>
        public virtual void OnTimeElapsed(TimeType type, float deltaTime)
        {
            if (m_bounceTimer.NotifyTimeElapsed(type, deltaTime))
            {
                TryBounce();
            }

            if (m_impactTimer.NotifyTimeElapsed(type, deltaTime))
            {
                ImpactHelper();
            }
        }

        /// <summary>
        /// Effect time runs in real time only outside tactical combat and while no conversation
        /// window is open. Game time always advances, and the subclass update runs last.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (!TacticalModeManager.IsInTacticalCombat(m_ownerAi) && !UISingletonHudWindow<UIConversationManager>.SingletonWindowActive())
            {
                OnTimeElapsed(TimeType.EffectTime, deltaTime);
            }
            OnTimeElapsed(TimeType.GameTime, deltaTime);
            UpdateImpl();
        }

        protected virtual void UpdateImpl() { }

        /// <summary>
        /// Marks an interruption as user-requested so that Exit skips the interrupted-cast chatter.
        /// Enter and Exit both clear the flag.
        /// </summary>
        public void SetUserCancelled()
        {
            m_isUserCancelled = true;
        }

        /// <summary>
        /// Increments the bounce count only after a target is found. The count therefore indexes
        /// the next entry of a fixed bounce list, and scales damage through
        /// CurrentBounceMultiplier. With no target the attack completes.
        /// </summary>
        private bool TryBounce()
        {
            var newTarget = FindBounceTarget(TargetObject);
            if (newTarget != null)
            {
                m_bounceCount++;
                Bounce(newTarget);
                return true;
            }
            else
            {
                CompleteAttack();
                return false;
            }
        }
        /// <summary>
        /// Retargets and impacts straight away. Impact runs only in Independent state with no
        /// impact delay pending.
        /// </summary>
        protected virtual void Bounce(GameObject newTarget)
        {
            TargetObject = newTarget;
            Impact();
        }

        /// <summary>
        /// Hook that Enter calls before any trigger or effect fires, so an override that changes
        /// the target is seen by everything that follows.
        /// </summary>
        protected virtual void CheckOnEnterRedirect()
        {
        }
        protected int m_bounceCount;
        protected List<GameObject> m_bounceObjects;
        protected CharacterStats m_ownerStats;
        protected IAttacker m_ownerAttacker;
        protected Health m_ownerHealth;
        protected AIController m_ownerAi;
        /// <summary>
        /// Set by SetUserCancelled and cleared on Enter and Exit. While it is set, Exit does not
        /// play interrupt chatter.
        /// </summary>
        protected bool m_isUserCancelled;
        protected float m_durationOverride;
        protected Vector3 m_bounceNormal;
        /// <summary>
        /// Guards ApplyOneHitUseEffects so that a bouncing or multi-target attack applies
        /// one-hit-use effects only once per use. CleanUp resets it.
        /// </summary>
        private bool m_oneHitUseEffectsApplied;

        /// <summary>
        /// Enters and hits the clone directly, skipping the validity checks of ResolveImmediately.
        /// The disengagement flag makes IsReady true, skips the melee out-of-range forced miss, and
        /// adds disengage visuals and combat-log text.
        /// </summary>
        public void CloneAndResolveDisengagement(GameObject target)
        {
            AttackBase clone = Clone();
            clone.IsDisengagementAttack = true;
            clone.Enter(target);
            clone.HitFrame();
        }

        /// <summary>
        /// The clone copies this attack's target before it is scheduled, so later changes to this
        /// attack's target do not affect it.
        /// </summary>
        public void CloneAndResolveAfterDelay(float delay)
        {
            var clone = Clone();
            clone.CopyTargetFrom(this);
            clone.ResolveAfterDelay(delay);
        }

        /// <summary>
        /// Picks the location or object overload from this attack's current style, so the clone is
        /// aimed the way this attack is.
        /// </summary>
        public void CloneAndResolveImmediately()
        {
            if (CurrentTargetStyle == GameData.TargetStyle.Location)
            {
                CloneAndResolveImmediately(TargetLocation);
            }
            else
            {
                CloneAndResolveImmediately(TargetObject);
            }
        }

        public void CloneAndResolveImmediately(GameObject target)
        {
            var clone = Clone();
            clone.ResolveImmediately(target);
        }

        public void CloneAndResolveImmediately(Vector3 target)
        {
            var clone = Clone();
            clone.ResolveImmediately(target);
        }

        public void ResolveImmediately()
        {
            if (CurrentTargetStyle == GameData.TargetStyle.Location)
            {
                ResolveImmediately(TargetLocation);
            }
            else
            {
                ResolveImmediately(TargetObject);
            }
        }

        /// <summary>
        /// A null target does nothing. An attack that needs no hit object resolves at the target's
        /// position. Otherwise target and attack must both be valid, and Enter and HitFrame then
        /// run synchronously, so the attack skips any wind-up.
        /// </summary>
        public void ResolveImmediately(GameObject target)
        {
            if (target == null)
            {
                return;
            }
            else if (!AttackData.RequiresHitObject)
            {
                ResolveImmediately(target.transform.position);
            }
            else if (IsValidTarget(target) && IsValidAttack(target))
            {
                Enter(target);
                HitFrame();
            }
        }

        /// <summary>
        /// Only the owner-level attack check applies, since there is no target object to validate.
        /// </summary>
        public void ResolveImmediately(Vector3 target)
        {
            if (!IsValidAttack(null))
            {
                return;
            }
            Enter(target);
            HitFrame();
        }

        /// <summary>
        /// A delay of zero or less resolves at once against the current target. A positive delay is
        /// handed to AttackManager. HitFrame passes the repeat-attack effect's extra value here as
        /// the delay.
        /// </summary>
        public void ResolveAfterDelay(float delay)
        {
            if (delay <= 0)
            {
                ResolveImmediately();
            }
            else
            {
                SingletonBehavior<AttackManager>.Instance.ResolveAttackOnDelay(this, delay);
            }
        }

        /// <summary>
        /// Setting the target first also sets the target style that Enter and its effects read.
        /// </summary>
        public void Enter(GameObject target)
        {
            TargetObject = target;
            Enter();
        }

        public void Enter(Vector3 target)
        {
            TargetLocation = target;
            Enter();
        }

        /// <summary>
        /// Re-entering an attack that is not Idle runs CleanUp first. That also resets Empowered,
        /// ShapeAdjust, IsFullAttack and TriggeringAbility, so callers must set them after this
        /// point. Effects fire before the state changes to Entered, and EnterImpl runs before
        /// OnEntered.
        /// </summary>
        protected void Enter()
        {
            m_isUserCancelled = false;
            if (CurrentState != State.Idle)
            {
                CleanUp();
            }

            CheckOnEnterRedirect();

            if (m_ownerStats)
            {
                m_ownerStats.TriggerWhenEntersAttack(TargetObject, this, TargetLocation);
            }

            if (WeaponOrigin != null && Owner != null)
            {
                WeaponAudioManager.Instance.PlayActivate(WeaponOrigin, Owner);
                if (m_ownerStats)
                {
                    // Each applied status effect on the owner can add its own activation sound to
                    // a weapon swing.
                    foreach (StatusEffectInstance instance in m_ownerStats.StatusEffectManager.StatusEffects)
                    {
                        if (instance.IsApplied)
                        {
                            WeaponAudioManager.Instance.PlayStatusEffectActivate(instance, Owner);
                        }
                    }
                }
            }

            FireCasterVisualEffect(AttackVisualEffectEvent.OnStart);
            FireTargetVisualEffect(AttackVisualEffectEvent.OnStart, TargetObject);
            CurrentState = State.Entered;
            EnterImpl();
            OnEntered.Trigger(this, CombatEventArgs.Empty);
        }

        protected virtual void EnterImpl() { }

        /// <summary>
        /// The launch object is OverrideLaunchTransform when set, and the owner otherwise. When the
        /// equippable has a renderer, the effect attaches to the item and the launch object becomes
        /// the secondary attach object. A triggering weapon ability first fires its own caster
        /// effect for the mapped event, then its attack effects, and then the attack data's
        /// effects.
        /// </summary>
        public void FireCasterVisualEffect(AttackVisualEffectEvent effectEvent)
        {
            GameObject primaryMapObj = OverrideLaunchTransform ? OverrideLaunchTransform.gameObject : Owner;

            Equippable equippable = EquippableOrigin;

            if (TriggeringWeaponAttackAbility != null)
            {
                TriggeringWeaponAttackAbility.FireCasterVisualEffect(GetMatchingAbilityEffectEvent(effectEvent));

                for (int ii = 0; ii < TriggeringWeaponAttackAbility.WeaponAttackAbilityData.AttackVisualEffects.Length; ii++)
                {
                    var fxData = TriggeringWeaponAttackAbility.WeaponAttackAbilityData.AttackVisualEffects[ii];

                    if (fxData.AttachObject == EffectAttachObject.Caster && fxData.Event == effectEvent)
                    {
                        GameObject actualPrimary = primaryMapObj;
                        GameObject offHandObj = null;
                        if (equippable != null && equippable.ItemRenderer != null)
                        {
                            offHandObj = actualPrimary;
                            actualPrimary = equippable.ItemRenderer.gameObject;
                        }

                        FireVisualEffect(fxData, actualPrimary, offHandObj);    
                    }
                }
            }

            for (int ii = 0; ii < AttackData.VisualEffects.Length; ii++)
            {
                var fxData = AttackData.VisualEffects[ii];

                if (fxData.AttachObject == EffectAttachObject.Caster && fxData.Event == effectEvent)
                {
                    GameObject actualPrimary = primaryMapObj;
                    GameObject offHandObj = null;
                    if (equippable != null && equippable.ItemRenderer != null)
                    {
                        offHandObj = actualPrimary;
                        actualPrimary = equippable.ItemRenderer.gameObject;
                    }

                    FireVisualEffect(fxData, actualPrimary, offHandObj);
                }
            }
        }

        /// <summary>
        /// Same order as the caster version, restricted to target-attached effects. For location
        /// attacks the target may be null.
        /// </summary>
        public void FireTargetVisualEffect(AttackVisualEffectEvent effectEvent, GameObject target)
        {
            if (TriggeringWeaponAttackAbility != null)
            {
                TriggeringWeaponAttackAbility.FireTargetVisualEffect(GetMatchingAbilityEffectEvent(effectEvent), target);

                for (int ii = 0; ii < TriggeringWeaponAttackAbility.WeaponAttackAbilityData.AttackVisualEffects.Length; ii++)
                {
                    var fxData = TriggeringWeaponAttackAbility.WeaponAttackAbilityData.AttackVisualEffects[ii];

                    if (fxData.AttachObject == EffectAttachObject.Target && fxData.Event == effectEvent)
                    {
                        FireVisualEffect(fxData, target, null);
                    }
                }
            }

            for (int ii = 0; ii < AttackData.VisualEffects.Length; ii++)
            {
                var fxData = AttackData.VisualEffects[ii];

                if (fxData.AttachObject == EffectAttachObject.Target && fxData.Event == effectEvent)
                {
                    FireVisualEffect(fxData, target, null);
                }
            }
        }

        /// <summary>
        /// Only start, launch and hit have ability equivalents. Every other attack event, miss or
        /// impact for example, maps to AbilityVisualEffectEvent.None.
        /// </summary>
        private AbilityVisualEffectEvent GetMatchingAbilityEffectEvent(AttackVisualEffectEvent attackEvent)
        {
            switch (attackEvent)
            {
                case AttackVisualEffectEvent.OnStart:
                    return AbilityVisualEffectEvent.OnStart;
                case AttackVisualEffectEvent.OnLaunch:
                    return AbilityVisualEffectEvent.OnLaunch;
                case AttackVisualEffectEvent.OnHit:
                    return AbilityVisualEffectEvent.OnHit;
                default:
                    break;
            }

            return AbilityVisualEffectEvent.None;
        }

        /// <summary>
        /// Effects are scaled by GetDesiredEffectScale only when the data asks for scaling, and are
        /// otherwise fired at scale 1. The target location and the derived rotation are passed
        /// through in both cases.
        /// </summary>
        private void FireVisualEffect(AttackBaseVisualEffect effectData, GameObject primaryMapObj, GameObject secondaryMapObj)
        {
            var effectRotation = GetDesiredEffectRotation();
            var scale = (effectData.Scale) ? GetDesiredEffectScale() : 1f;
            GameUtilities.FireVisualEffect(effectData.VisualEffect, effectData.AttachPoint, effectData.AttachMode, AbilityOrigin, TargetLocation, scale, effectRotation, primaryMapObj, secondaryMapObj, effectData.MeshType);
        }

        /// <summary>
        /// Same as FireVisualEffect, but returns the looping effect's handle so that
        /// TriggerAnimEventVFX can end it later.
        /// </summary>
        private GameObject FireLoopingVisualEffect(AttackBaseVisualEffect effectData, GameObject primaryMapObj, GameObject secondaryMapObj)
        {
            var effectRotation = GetDesiredEffectRotation();
            var scale = (effectData.Scale) ? GetDesiredEffectScale() : 1f;
            return GameUtilities.FireLoopingEffect(effectData.VisualEffect, effectData.AttachPoint, effectData.AttachMode, AbilityOrigin, TargetLocation, scale, effectRotation, primaryMapObj, secondaryMapObj, effectData.MeshType);
        }

        /// <summary>
        /// Flattens the target-to-launch direction onto the ground plane and rotates forward onto
        /// it. For example, with the launch point at (0,0,5) and the target at the origin, the
        /// direction is (0,0,1) and the rotation is the identity.
        /// </summary>
        protected Quaternion GetDesiredEffectRotation()
        {
            Vector3 dir = GetLaunchTransform().position - TargetLocation;
            dir.y = 0.0f;
            dir.Normalize();

            return Quaternion.FromToRotation(Vector3.forward, dir);
        }

        protected virtual float GetDesiredEffectScale()
        {
            return 1.0f;
        }

        /// <summary>
        /// Divides the data duration by the owner's animation time scale when the scale is
        /// positive. For example, 0.8 seconds at a time scale of 2 gives 0.4.
        /// </summary>
        public float GetAnimationHitTime()
        {
            AnimationController animController = ComponentUtils.GetComponent<AnimationController>(Owner);
            var time = (float)AttackData.GetAnimationHitDuration(this, Owner);
            if (animController != null && animController.TimeScale > float.Epsilon)
            {
                time /= animController.TimeScale;
            }
            return time;
        }

        public float GetAnimationLoopTime()
        {
            AnimationController animController = ComponentUtils.GetComponent<AnimationController>(Owner);
            var time = (float)AttackData.GetAnimationLoopTime(this, Owner);
            if (animController != null && animController.TimeScale > float.Epsilon)
            {
                time /= animController.TimeScale;
            }
            return time;
        }

        /// <summary>
        /// Ratio of the unscaled hit duration to the scaled one. For example, a base of 0.8 against
        /// a scaled hit time of 0.4 gives a multiplier of 2.
        /// </summary>
        public float GetAttackSpeedMultiplier()
        {
            AdjustedValue animTimeBase = AttackData.GetBaseAnimationHitDuration(this, Owner);
            AdjustedValue animTimeScale = animTimeBase / GetAnimationHitTime();

            return (float)animTimeScale;
        }

        public bool IsCastSpeedInstant()
        {
            return AttackData.IsCastSpeedInstant(Owner);
        }

        public TacticalActionType GetTacticalActionType()
        {
            return AttackData.GetActionType(this, Owner);
        }

        public bool IsFreeAction { get { return AttackData.GetActionType(this, Owner) == TacticalActionType.Free; } }

        public bool IsLongCast { get { return AttackData.GetActionType(this, Owner) == TacticalActionType.Cast; } }

        /// <summary>
        /// Acts on the equipped item's own animation controller, not the owner's, and does nothing
        /// without an item renderer.
        /// </summary>
        public void ClearAnimationTypes()
        {
            if (EquippableOrigin != null && EquippableOrigin.ItemRenderer)
            {
                AnimationController animController = EquippableOrigin.ItemRenderer.GetComponent<AnimationController>();
                if (animController != null)
                {
                    animController.ClearAnimationTypes();
                }
            }
        }

        public void ClearCurrentAnimation()
        {
            if (EquippableOrigin != null && EquippableOrigin.ItemRenderer)
            {
                AnimationController animController = EquippableOrigin.ItemRenderer.GetComponent<AnimationController>();
                if (animController != null)
                {
                    animController.ClearCurrentAnimation();
                }
            }
        }

        public float TotalAttackDistance { get { return (float)AttackData.GetTotalAttackDistance(Owner, this); } }

        /// <summary>
        /// For example, an ideal distance of 0.05 is raised to 0.15 by MinIdealAttackDistance.
        /// </summary>
        public virtual float TotalIdealAttackDistance { get { return Mathf.Max(MinIdealAttackDistance, IdealAttackDistance); } }

        public bool IsRangeUsed { get { return AttackData.IsRangeUsed; } }

        public virtual bool HasForcedTarget
        {
            get
            {
                return AttackData.HasForcedTarget;
            }
        }

        public virtual GameObject ForcedTarget
        {
            get
            {
                return AttackData.GetForcedTarget(Owner);
            }
        }

        public bool IsInRange(Vector3 targetLocation)
        {
            return AttackData.IsInRange(Owner, targetLocation, this);
        }

        public bool IsInRange(GameObject target)
        {
            return AttackData.IsInRange(Owner, target, this);
        }

        public bool IsValidAttack(GameObject target)
        {
            return AttackData.IsValidAttack(Owner, target);
        }

        public bool IsWaitingToBounce()
        {
            return !m_bounceTimer.IsExpired;
        }

        /// <summary>
        /// True when either timer is running on EffectTime or a later TimeType member. It relies on
        /// the enum's declaration order.
        /// </summary>
        public bool IsWaitingOnEffectTimer()
        {
            return (!m_impactTimer.IsExpired && m_impactTimer.Type >= TimeType.EffectTime) || (!m_bounceTimer.IsExpired && (m_bounceTimer.Type >= TimeType.EffectTime));
        }

        /// <summary>
        /// In range-order or no-repeat mode the candidate list is built once, around the first
        /// bounce's last target. It is sorted by distance from the owner or shuffled, and then read
        /// by bounce count, so each creature is used at most once. In random mode the list is
        /// rebuilt around each last target and only that target is excluded, so earlier targets can
        /// come up again.
        /// </summary>
        protected GameObject FindBounceTarget(GameObject lastTarget)
        {
            List<GameObject> list;

            if (AttackData.BounceData.InRangeOrder || AttackData.BounceData.NoRepeatTargets)
            {
                if (m_bounceObjects == null)
                {
                    list = MakeBounceList(lastTarget);
                    if (AttackData.BounceData.InRangeOrder)
                    {
                        // The static position has to be set right before Sort, because
                        // CompareByDistance is a static comparison and cannot capture it.
                        s_bouncePosition = Owner.transform.position;
                        list.Sort(CompareByDistance);
                    }
                    else
                    {
                        list.Shuffle();
                    }

                    m_bounceObjects = list;
                }
                // For example, with three candidates the bounces use indices 0, 1 and 2. A fourth
                // call finds a count of 3 and returns null, which makes TryBounce complete the
                // attack.
                if (m_bounceObjects == null || m_bounceCount >= m_bounceObjects.Count)
                {
                    return null;
                }
                else
                {
                    return m_bounceObjects[m_bounceCount];
                }
            }
            else
            {
                list = MakeBounceList(lastTarget);
                if (list.Count == 0)
                {
                    return null;
                }
                else
                {
                    return OEIRandom.Element<GameObject>(list);
                }
            }
        }

        /// <summary>
        /// Rejects null and the creature just hit. In straight-bounce mode the candidate must lie
        /// within about 45 degrees, since the cosine of 45 degrees is about 0.7071, of the line
        /// from owner to last target, and it must be hostile. For example, a candidate straight
        /// behind the last target gives a dot product of 1 and passes, while one at a right angle
        /// gives 0 and fails.
        /// </summary>
        private bool IsValidBounceTarget(Faction target, GameObject lastTarget, bool extraStraightBounces)
        {
            if (target == null || target.gameObject == lastTarget)
            {
                return false;
            }
            if (extraStraightBounces)
            {
                if (lastTarget == null
                    || Vector3.Dot((lastTarget.transform.position - Owner.transform.position).normalized, (target.transform.position - lastTarget.transform.position).normalized) < 0.7071f)
                {
                    return false;
                }
            }
            if (AttackData.BounceData.AlwaysBounceAtEnemies || extraStraightBounces)
            {
                return IsValidTarget(target.gameObject, TargetType.Hostile);
            }
            else
            {
                return IsValidTarget(target.gameObject);
            }
        }

        /// <summary>
        /// Returns an empty list when the attack cannot bounce or has no bounces left to use. The
        /// search centres on the last target, or on TargetLocation when there is none.
        /// </summary>
        protected List<GameObject> MakeBounceList(GameObject lastTarget)
        {
            var result = new List<GameObject>();

            if (AttackData.BounceData == null || !AttackData.CanBounce)
            {
                return result;
            }

            float range = AttackData.BounceData.Range;
            Faction targetFaction = ComponentUtils.GetComponent<Faction>(lastTarget);
            if (targetFaction != null)
            {
                // Range is measured from the last target's centre, so its radius is added. For
                // example, a bounce range of 3 from a target with radius 0.5 searches 3.5.
                range += targetFaction.CachedRadius;
            }

            bool extraStraightBounces = false;
            int maxBounces = AttackData.GetMaxBounces(this, Empowered);
            // When the data allows no bounces, an object-targeted attack can still bounce using
            // the owner's ExtraStraightBounces value. Those bounces are restricted to straight
            // lines and hostiles. BounceOrDie repeats this calculation so that both agree on the
            // limit.
            if (m_ownerStats != null && maxBounces == 0 && AttackData.RequiresHitObject)
            {
                maxBounces += (int)m_ownerStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.ExtraStraightBounces, this);
                extraStraightBounces = true;
            }

            if (maxBounces == 0)
            {
                return result;
            }

            GameUtilities.GetCreaturesInRange(result, new CreaturesInRangeParams(lastTarget != null ? lastTarget.transform.position
                                                                                                                   : TargetLocation, range)
            {
                Predicate = (Faction target) => { return IsValidBounceTarget(target, lastTarget, extraStraightBounces); }
            });
            
            return result;
        }

        private static Vector3 s_bouncePosition;
        /// <summary>
        /// Compares squared distances, which gives the same order as true distances without a
        /// square root.
        /// </summary>
        private static int CompareByDistance(GameObject i1, GameObject i2)
        {
            float distance1 = (i1.transform.position - s_bouncePosition).sqrMagnitude;
            float distance2 = (i2.transform.position - s_bouncePosition).sqrMagnitude;

            if (distance1 < distance2)
            {
                return -1;
            }
            else if (distance1 > distance2)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Applies the full effect pipeline, each with its own hit roll, to every valid creature
        /// along the segment apart from the two endpoints. The target type comes from the data,
        /// replaced by BeamTargets when this is an AttackBeam.
        /// </summary>
        public void HandleBeam(GameObject a, GameObject b)
        {
            var validType = AttackData.GetAffectedTargetType(Owner);
            {
                var beam = this as AttackBeam;
                if (beam != null)
                {
                    validType = beam.AttackBeamData.BeamTargets;
                }
            }
            foreach (var creature in GameUtilities.CreaturesAlongBeam(a.transform.position, b.transform.position))
            {
                if (creature == null
                    || creature == a
                    || creature == b)
                {
                    continue;
                }
                if (IsValidTarget(creature, validType))
                {
                    ApplyEffects(creature);
                }
            }
        }
        /// <summary>
        /// Same as the object-to-object beam, but the far end is a point, so only the start object
        /// is excluded.
        /// </summary>
        public void HandleBeam(GameObject a, Vector3 b)
        {
            var validType = AttackData.GetAffectedTargetType(Owner);
            {
                var beam = this as AttackBeam;
                if (beam != null)
                {
                    validType = beam.AttackBeamData.BeamTargets;
                }
            }
            foreach (var creature in GameUtilities.CreaturesAlongBeam(a.transform.position, b))
            {
                if (creature == null
                    || creature == a)
                {
                    continue;
                }
                if (IsValidTarget(creature, validType))
                {
                    ApplyEffects(creature);
                }
            }
        }

        /// <summary>
        /// A call with exactly three arguments binds here rather than to the next overload, because
        /// C# prefers the candidate that needs no default arguments. This version skips only the
        /// owner when ignoring the caster, not the forced target.
        /// </summary>
        public void HandleBeam(Vector3 a, GameObject b, bool ignoreCaster)
        {
            var validType = AttackData.GetAffectedTargetType(Owner);
            {
                var beam = this as AttackBeam;
                if (beam != null)
                {
                    validType = beam.AttackBeamData.BeamTargets;
                }
            }
            foreach (GameObject creature in GameUtilities.CreaturesAlongBeam(a, b.transform.position))
            {
                if (creature == null
                    || creature == b)
                {
                    continue;
                }
                if (ignoreCaster && creature == Owner)
                {
                    continue;
                }
                if (IsValidTarget(creature, validType))
                {
                    ApplyEffects(creature);
                }
            }
        }

        /// <summary>
        /// When no type is passed, it uses the data's target type, replaced by BeamTargets for
        /// AttackBeam. Ignoring the caster here also skips the forced target.
        /// </summary>
        public void HandleBeam(Vector3 a, GameObject b, bool ignoreCaster, TargetType validType = TargetType.None)
        {
            if (validType == TargetType.None)
            {
                validType = AttackData.GetAffectedTargetType(Owner);
                {
                    var beam = this as AttackBeam;
                    if (beam != null)
                    {
                        validType = beam.AttackBeamData.BeamTargets;
                    }
                }
            }
            foreach (GameObject creature in GameUtilities.CreaturesAlongBeam(a, b.transform.position))
            {
                if (creature == null
                  || creature == b)
                {
                    continue;
                }
                if (ignoreCaster)
                {
                    if (creature == Owner || creature == ForcedTarget)
                    {
                        continue;
                    }
                }
                if (IsValidTarget(creature, validType))
                {
                    ApplyEffects(creature);
                }
            }
        }

        /// <summary>
        /// Point-to-point beam with no endpoint objects to exclude. Only null creatures, and
        /// optionally the caster and forced target, are skipped.
        /// </summary>
        public void HandleBeam(Vector3 a, Vector3 b, bool ignoreCaster, TargetType validType = TargetType.None)
        {
            if (validType == TargetType.None)
            {
                validType = AttackData.GetAffectedTargetType(Owner);
                {
                    var beam = this as AttackBeam;
                    if (beam != null)
                    {
                        validType = beam.AttackBeamData.BeamTargets;
                    }
                }
            }
            foreach (GameObject creature in GameUtilities.CreaturesAlongBeam(a, b))
            {
                if (creature == null)
                {
                    continue;
                }
                if (ignoreCaster)
                {
                    if (creature == Owner || creature == ForcedTarget)
                    {
                        continue;
                    }
                }
                if (IsValidTarget(creature, validType))
                {
                    ApplyEffects(creature);
                }
            }
        }

        /// <summary>
        /// A substitute effect in the data wins. Slash, pierce and crush use the target's
        /// creature-type blood, falling back to the global kith blood. Any other damage type leaves
        /// the name empty, and an empty name falls back to the global default for this attack data.
        /// </summary>
        private string GetHitEffect(DamageType type, GameObject enemy)
        {
            string visualEffectName = string.Empty;
            if (!string.IsNullOrEmpty(AttackData.SubstituteHitVisualEffect))
            {
                visualEffectName = AttackData.SubstituteHitVisualEffect;
            }
            else
            {
                switch (type)
                {
                    case DamageType.Slash:
                    case DamageType.Pierce:
                    case DamageType.Crush:
                        {
                            BloodGameData blood = null;
                            CharacterStats statsCalc = enemy.GetComponent<CharacterStats>();
                            if (statsCalc != null && !Onyx.DataObject.IsNullOrEmpty(statsCalc.CharacterStatsData.CreatureTypeGD))
                            {
                                blood = statsCalc.CharacterStatsData.CreatureTypeGD.BloodData;
                            }
                            else
                                blood = GlobalReferencesGameData.Instance.KithBlood;

                            switch (type)
                            {
                                case DamageType.Slash:
                                    visualEffectName = blood.SlashEffect;
                                    break;
                                case DamageType.Pierce:
                                    visualEffectName = blood.PierceEffect;
                                    break;
                                case DamageType.Crush:
                                    visualEffectName = blood.CrushEffect;
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    default: //Need to return empty for None here.
                        break;
                }
            }

            if (String.IsNullOrEmpty(visualEffectName))
            {
                visualEffectName = GlobalReferencesGameData.GetDefaultEffect(AttackData);
            }

            return visualEffectName;
        }

        /// <summary>
        /// Plays a dodge on a living target when its recovery time is above the global threshold or
        /// when it has no action queued.
        /// </summary>
        public virtual void NotifyIncomingAttack(GameObject target)
        {
            Health hp = ComponentUtils.GetComponent<Health>(target);
            CharacterStats cs = ComponentUtils.GetComponent<CharacterStats>(target);
            if (cs && hp && !hp.IsDeadOrUnconscious)
            {
                AnimationController animController = ComponentUtils.GetComponent<AnimationController>(TargetObject);
                if (animController != null)
                {
                    if (cs.RecoveryTimer > GlobalGameSettingsGameData.Instance.RemainingRecoveryDodgeTimer || !animController.IsActionQueued)
                    {
                        animController.PlayDodge();
                    }
                }
            }
        }

        /// <summary>
        /// Applies one-hit-use effects from the ability origin, the triggering ability and the
        /// equippable once per use. CleanUp removes them from the owner again through the origin
        /// that GetAttackOrigin returns.
        /// </summary>
        public void ApplyOneHitUseEffects()
        {
            if (!m_oneHitUseEffectsApplied)
            {
                if (AbilityOrigin != null)
                {
                    AbilityOrigin.ApplyOneHitUseStatusEffects(Owner, Empowered, ShapeAdjust);
                }
                if (TriggeringAbility != null)
                {
                    TriggeringAbility.ApplyOneHitUseStatusEffects(Owner, Empowered, ShapeAdjust);
                }
                if (EquippableOrigin != null)
                {
                    EquippableOrigin.ApplyOneHitLaunchEffects(Owner);
                }
                m_oneHitUseEffectsApplied = true;
            }
        }

        /// <summary>
        /// Runs the whole per-target resolution in a fixed order: roll, hit and miss triggers,
        /// interrupt, push and status effects, damage, stealth, audio, gore, combat log, on-impact
        /// child attack, camera shake, then auto-pause. Bounces and beams call it again for each
        /// target.
        /// </summary>
        public virtual void ApplyEffects(GameObject target)
        {
            CurrentTarget = target;

            DebugAttacks.LogApplyEffectsStatic(target, this);
            CharacterStats statsCalc = ComponentUtils.GetComponent<CharacterStats>(target);

            List<StatusEffectAddResult> appliedEffects = new List<StatusEffectAddResult>();
            List<StatusEffectAddResult> appliedSecondaryEffects = new List<StatusEffectAddResult>();

            // CalculateDamage also performs the hit roll, so hit type, immunity and the kill flags
            // all come from this single DamageInfo.
            DamageInfo hitInfo = CalculateDamage(target, StatBreakdownUtility.AllocateDamageRollBreakdown());
            DamageInfo secondAttackInfo = null;

            if (statsCalc != null)
            {
                statsCalc.NotifyPostIncomingAttackRollCalculated(new CombatEventArgs(hitInfo, Owner, target));

                // On a hit, effects with opposing keywords that the target already has can cancel
                // each other. If any are cleared, this attack's own effects and push are negated.
                if (!hitInfo.IsMiss && (statsCalc.StatusEffectManager.ClearOpposingKeywords(IsHostile(target), GetKeywords(), hitInfo.NegatedEffects)))
                {
                    hitInfo.NegateEffects = true;
                }
            }

            Weapon weaponOrigin = WeaponOrigin;
            AttackMelee melee = this as AttackMelee;
            // Unarmed melee counts as weapon-based for the miss and hit sounds below, even with no
            // weapon origin.
            bool usedUnarmed = melee != null && melee.AttackMeleeData.IsUnarmed;

            if (m_ownerStats != null)
            {
                if (hitInfo.IsMiss)
                {
                    m_ownerStats.TriggerWhenMiss(target, hitInfo);
                }
                else
                {
                    m_ownerStats.TriggerWhenHits(target, hitInfo);
                }
            }

            // At most one interrupt is applied, chosen in this order: the hit-type threshold, then
            // the owner's AttacksInterrupt on any hit, then AttacksInterruptOnCrit on a critical
            // hit.
            if (statsCalc != null && hitInfo.HitType >= InterruptsOn)
            {
                statsCalc.Interrupt(hitInfo, InterruptType, StatusEffectType.None);
            }
            else if (statsCalc != null && m_ownerStats && m_ownerStats.StatusEffectManager.HasStatusEffectForAttack(StatusEffectType.AttacksInterrupt, this) && !hitInfo.IsMiss)
            {
                statsCalc.Interrupt(hitInfo, InterruptType, StatusEffectType.AttacksInterrupt);
            }
			else if (statsCalc != null && m_ownerStats && m_ownerStats.StatusEffectManager.HasStatusEffectForAttack(StatusEffectType.AttacksInterruptOnCrit, this) && hitInfo.IsCriticalHit)
            {
                statsCalc.Interrupt(hitInfo, InterruptType, StatusEffectType.AttacksInterruptOnCrit);
            }

            if (hitInfo.IsMiss == true)
            {
                FireCasterVisualEffect(AttackVisualEffectEvent.OnMiss);
                FireTargetVisualEffect(AttackVisualEffectEvent.OnMiss, target);
            }
            else
            {
                // Push happens before status effects, and both are skipped on a miss.
                PushEnemy(target, PushDistance, PushOrigin, hitInfo, appliedEffects);
                if (statsCalc != null)
                {
                    secondAttackInfo = ApplyStatusEffects(target, hitInfo, appliedEffects, appliedSecondaryEffects);

                    if (EquippableOrigin != null)
                    {
                        EquippableOrigin.ApplyItemModAttackEffects(Owner, statsCalc, hitInfo, appliedEffects);
                    }
                }

                FireCasterVisualEffect(AttackVisualEffectEvent.OnHit);
                FireTargetVisualEffect(AttackVisualEffectEvent.OnHit, target);
                if (IsDisengagementAttack)
                {
                    FireCasterVisualEffect(AttackVisualEffectEvent.OnDisengage);
                    FireTargetVisualEffect(AttackVisualEffectEvent.OnDisengage, target);

                    // Disengagement attacks also play a shared effect at the owner, rotated to
                    // face away from the target.
                    if (SingletonBehavior<AttackData>.Instance.DefaultDisengagementFx != null)
                    {
                        Vector3 relVector = Owner.transform.position - target.transform.position;
                        Quaternion rotator = Quaternion.LookRotation(relVector.normalized);
                        Vector3 loc = Owner.transform.position;
                        loc.y = loc.y;
                        GameUtilities.LaunchEffect(SingletonBehavior<AttackData>.Instance.DefaultDisengagementFx, 1.0f, loc, rotator, AbilityOrigin);
                    }
                }
            }

            Health hp = ComponentUtils.GetComponent<Health>(target);
            if (hp)
            {
                // When the data applies no damage, didDamage stays true, so the hit effect below
                // still plays.
                bool didDamage = true;
                if (!AttackData.DoesNotApplyDamage)
                {
                    didDamage = (float)hp.DoDamage(hitInfo) > 0f;
                }
                // OnKill fires only for a target that was alive before this hit, so hitting a
                // corpse does not count as a kill.
                if (!hitInfo.TargetPreviouslyDead)
                {
                    if (hitInfo.IsKillingBlow)
                    {
                        OnKill.Trigger(this, new CombatEventArgs(hitInfo, Owner, TargetObject));
                    }
                }

                string visualEffectName = GetHitEffect(hitInfo.Damage.DamageType, target);
                if (!string.IsNullOrEmpty(visualEffectName))
                {
                    if (didDamage)
                    {
                        //Divert away from root & ground, the effects don't fare well there
                        EffectAttachType attachType = AttackData.HitBone;
                        // Hit effects are moved to the chest when the data's hit bone is root or
                        // ground.
                        if (attachType == EffectAttachType.Root || attachType == EffectAttachType.Ground)
                        {
                            attachType = EffectAttachType.Chest;
                        }
                        Quaternion effectRotation = GetDesiredEffectRotation();
                        GameUtilities.FireVisualEffect(visualEffectName, attachType, EffectAttachMode.PositionFaceSource, AbilityOrigin, TargetLocation, 1.0f, effectRotation, target, null);
                    }
                }
            }

            // A hostile attack takes the owner out of stealth, unless the target is a destructible
            // with no hostiles of the owner within 10 units. A trap that was not placed from an
            // item reveals its owner instead of the trap itself.
            if (IsHostile(target))
            {
                if(ComponentUtils.GetComponent<Destructible>(target) == null || GameUtilities.CountCreaturesInRange(
                                    CreaturesInRangeParams.HostilesAround(target, Owner, 10f)) > 0)
                {
                    Trap trap = ComponentUtils.GetComponent<Trap>(Owner);
                    if(trap != null && !trap.FromItem)
                        Stealth.SetInStealthMode(trap.Owner, false, true);
                    else
                        Stealth.SetInStealthMode(Owner, false, true);
                }
            }

            if (hitInfo.IsMiss)
            {
                // A miss is critical when the raw roll plus accuracy minus defense is below zero.
                // For example, a roll of 5 with accuracy 30 against defense 50 gives 5 - 20 = -15,
                // which plays the critical-miss chatter.
                int remainingHitRoll = hitInfo.AccuracyRating - hitInfo.DefenseRating;

                if (hitInfo.RawHitRoll + remainingHitRoll < 0)
                {
                    PlayCriticalMiss();
                }

                if (weaponOrigin != null || usedUnarmed)
                {
                    WeaponAudioManager.Instance.PlayMiss(weaponOrigin, target);
                }
            }
            else if (TriggeringAbility != null)
                AbilityAudioManager.Instance.PlayHit(TriggeringAbility, target);
            else
            {
                AbilityAudioManager.Instance.PlayHit(AbilityOrigin, target);   
            }
      
            if (hp && !hitInfo.IsMiss)
            {
                // Hit sounds also play on the blow that kills, not only on targets that are still
                // alive. The armor sound variant comes from whatever item is in the target's armor
                // slot.
                if (!hp.IsUnconscious && !hp.IsDead || hitInfo.IsKillingBlow)
                {
                    if (weaponOrigin != null || usedUnarmed)
                    {
                        ArmorComponent armor = null;
                        Equipment equipment = target.GetComponent<Equipment>();
                        if (equipment != null)
                        {
							Equippable item = equipment.CurrentItems.GetItemInSlot(GameData.EquipmentSlot.Armor);
                            if(item != null)
								armor = item.GetArmorComponent();
                        }
                        if (hitInfo.IsIneffective)
                        {
                            WeaponAudioManager.Instance.PlayIneffectiveHit(weaponOrigin, target, statsCalc, armor);
                        }
                        else if (hitInfo.IsCriticalHit)
                        {
                            WeaponAudioManager.Instance.PlayCriticalHit(weaponOrigin, target, statsCalc, armor);
                        }
                        else
                        {
                            WeaponAudioManager.Instance.PlayHit(weaponOrigin, target, statsCalc, armor);
                        }
                        if (m_ownerStats)
                        {
                            foreach (StatusEffectInstance instance in m_ownerStats.StatusEffectManager.StatusEffects)
                            {
                                if (instance.IsApplied)
                                {
                                    WeaponAudioManager.Instance.PlayStatusEffectHit(instance, target, statsCalc, armor);
                                }
                            }
                        }
                    }
                }
            }

            if (hitInfo.IsKillingBlow)
            {
                // A killing blow gets the gore treatment when it is a critical hit, when the
                // global gore option is on, or when the target always gibs.
                if (hitInfo.IsCriticalHit || Health.BloodyMess || (hp != null && hp.AlwaysGib))
                {
                    CriticalKillScreenShake(hitInfo);
                    CriticalKillGib(hitInfo);
                }
            }

			// Combat-log lines are posted only when the owner or the target is fully visible in
			// the fog of war. s_PostUseDelta groups this hit's primary and secondary lines
			// together.
			if (FogOfWar.IsFullyVisible(Owner.transform.position) || FogOfWar.IsFullyVisible(target.transform.position))
			{
                s_PostUseDelta = true;
                PostAttackMessages(hitInfo, appliedEffects, true);
                if (secondAttackInfo != null)
                {
                    PostAttackMessagesSecondaryEffect(secondAttackInfo, appliedSecondaryEffects);
                }
                s_PostUseDelta = false;
			}

			if (!hitInfo.IsMiss && AttackOnImpact != null)
			{
                // A ranged attack that launches its on-impact attack on collision is skipped here,
                // because it does that itself.
                if (!(this is AttackRanged && (this as AttackRanged).AttackRangedData.LaunchAttackOnCollision)) //AttackRanged should handle this on its own
                {
                    // Refreshes the template child from this attack before cloning it. The clone
                    // resolves on the object for object-targeted attacks, and on the target's
                    // position otherwise.
                    InitChild(AttackOnImpact);
                    if (CurrentTargetStyle == GameData.TargetStyle.Object)
                    {
                        AttackOnImpact.CloneAndResolveImmediately(target);
                    }
                    else
                    {
                        AttackOnImpact.CloneAndResolveImmediately(target.transform.position);
                    }
                }
			}

			if (!hitInfo.IsMiss)
            {
                float duration = SingletonBehavior<CameraControl>.Instance.GetShakeDuration(AttackData.OnHitShakeDuration);
                float strength = SingletonBehavior<CameraControl>.Instance.GetShakeStrength(AttackData.OnHitShakeStrength);
                SingletonBehavior<CameraControl>.Instance.ScreenShake(duration, strength);
            }

            // Auto Pause if a player character is attacked.
            if (IsHostile(target))
            {
                GameState.AutoPause(AutoPauseOptions.PauseEvent.CharacterAttacked, target, Owner);
            }

            //Auto Pause a destructible object is destroyed
            if (!hitInfo.TargetPreviouslyDead && hp)
            {
                if (hp.IsDead || hp.IsUnconscious)
                {
                    if (GameState.GetActiveCombatant() != null)
                    {
                        GameState.AutoPause(AutoPauseOptions.PauseEvent.TargetDestroyed, Owner, target);
                    }
                }
            }

            // Auto Pause if a player was attacked.
            if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(target))
            {
                GameState.AutoPause(AutoPauseOptions.PauseEvent.PartyMemberAttacked, target, Owner);
            }
        }

        /// <summary>
        /// Runs only from Entered, and moves to Independent before anything else. Repeat calls
        /// therefore return at once, and Exit can no longer interrupt.
        /// </summary>
        public void HitFrame()
        {
            if (CurrentState != State.Entered)
            {
                return;
            }
            CurrentState = State.Independent;
            GenericAbility ability = Origin as GenericAbility;
            if (ability != null)
            {
                // Suppressed repeats and reflected attacks make the ability skip its resource cost
                // for this one hit frame. The flag is reset right after.
                if (SuppressRepeat || ReflectedAttack)
                {
                    ability.IgnoreNextResourceCost = true;
                }
                if (TargetObject)
                {
                    ability.HitFrame(TargetObject, true, ParentAttack != null || ReflectedAttack);
                }
                else
                {
                    ability.HitFrame(TargetLocation, true, ParentAttack != null || ReflectedAttack);
                }
                ability.IgnoreNextResourceCost = false;
            }

            if (m_ownerStats != null)
            {
                if (CurrentTargetStyle == GameData.TargetStyle.Object)
                {
                    m_ownerStats.TriggerOnHitFrame(TargetObject, new DamageInfo(TargetObject, 0.0f, this));
                }
                else
                {
                    m_ownerStats.TriggerOnHitFrame(TargetObject, new DamageInfo(TargetObject, 0.0f, this));
                }
            }
            FireCasterVisualEffect(AttackVisualEffectEvent.OnLaunch);
            FireTargetVisualEffect(AttackVisualEffectEvent.OnLaunch, TargetObject);

            // Each RepeatAttacks effect on the owner that matches this attack rolls its chance
            // separately, so several effects can each add a copy. The copies are marked
            // SuppressRepeat so they never repeat again, and bounces skip this block.
            if (m_ownerStats && !IsBouncing && !SuppressRepeat)
            {
                s_statusEffectInstances.Clear();

                m_ownerStats.StatusEffectManager.FindStatusEffectsByType(StatusEffectType.RepeatAttacks, s_statusEffectInstances);
                for (int ii = 0, count = s_statusEffectInstances.Count; ii < count; ii++)
                {
                    var instance = s_statusEffectInstances[ii];
                    if (StatusEffectUtility.DoesStatusEffectAttackFilterMatch(instance, this))
                    {
                        if (OEIRandom.Chance(instance.CalculateValue()))
                        {
                            AttackBase child = Clone();
                            child.CopyTargetFrom(this);
                            child.SuppressRepeat = true;
                            // The effect's extra value is the delay. Zero or less resolves the
                            // copy at once, inside this call.
                            child.ResolveAfterDelay(instance.CalculateExtraValue(null));
                        }
                    }
                }
                s_statusEffectInstances.Clear();
            }

            // Equippable launch effects apply on every hit frame. Weapons also make a noise at the
            // owner's position.
            if(EquippableOrigin != null)
            {
                EquippableOrigin.ApplyLaunchEffects(Owner);
                if(WeaponOrigin != null)
                    AIController.TriggerNoiseReaction(Owner, Owner.transform.position, WeaponOrigin.WeaponGameData.NoiseLevel, true);
            }

            // The default implementation impacts at once, and subclasses may delay the impact by
            // overriding it. Abilities flagged to auto-deactivate are switched off after the
            // launch.
            HitFrameImpl();
            if (TriggeringAbility != null && TriggeringAbility.ShouldAutoDeactivate)
            {
                TriggeringAbility.Deactivate(false);
            }
            if (ability != null && ability.ShouldAutoDeactivate)
            {
                ability.Deactivate(false);
            }
        }

        protected virtual void HitFrameImpl()
        {
            Impact();
        }

        /// <summary>
        /// Does nothing outside Independent or while a delayed impact is pending, so a second call
        /// during the delay is ignored. For example, an ImpactDelay of 0.5 starts a 0.5 timer, and
        /// OnTimeElapsed later runs ImpactHelper.
        /// </summary>
        public void Impact()
        {
            if (CurrentState != State.Independent)
            {
                return;
            }
            if (!m_impactTimer.IsExpired)
            {
                return;
            }

            FireCasterVisualEffect(AttackVisualEffectEvent.OnImpactPreDelay);
            FireTargetVisualEffect(AttackVisualEffectEvent.OnImpactPreDelay, TargetObject);

            if (AttackData.ImpactDelay > 0)
            {
                m_impactTimer = new Onyx.TimerValue(AttackData.ImpactDelay);
            }
            else
            {
                ImpactHelper();
            }
        }

        /// <summary>
        /// Checks the state again because it can run from the impact timer. By then Exit or
        /// CompleteAttack may have moved the attack on.
        /// </summary>
        protected void ImpactHelper()
        {
            if (CurrentState != State.Independent)
            {
                return;
            }
            DebugAttacks.LogImpactStatic(this);
            OnPreImpact.Trigger(this, CombatEventArgs.Empty);
            Console.ResetMessageDelta();

            // The noise comes from the target location. The last argument limits who reacts unless
            // the data says that everyone reacts.
            AIController.TriggerNoiseReaction(Owner, TargetLocation, AttackData.NoiseLevel, !AttackData.AllReactNoise);

            FireCasterVisualEffect(AttackVisualEffectEvent.OnImpact);
            FireTargetVisualEffect(AttackVisualEffectEvent.OnImpact, TargetObject);

            if (TriggeringAbility != null)
                AbilityAudioManager.Instance.PlayImpact(TriggeringAbility, TargetLocation);
            else
                AbilityAudioManager.Instance.PlayImpact(AbilityOrigin, TargetLocation);

            // Sets the target's hit angle before the extra attack and ImpactImpl, so that hit
            // reactions face the owner.
            SetHitAngle();
            // The extra attack template is refreshed through InitChild, then cloned and resolved
            // at once at this attack's target, before this attack applies its own effects.
            if (ExtraAttack != null)
            {
                InitChild(ExtraAttack);
                if (CurrentTargetStyle == GameData.TargetStyle.Location)
                {
                    ExtraAttack.CloneAndResolveImmediately(TargetLocation);
                }
                else
                {
                    ExtraAttack.CloneAndResolveImmediately(TargetObject);
                }
            }
            ImpactImpl();

            OnPostImpact.Trigger(this, CombatEventArgs.Empty);
        }

        /// <summary>
        /// Effects are applied only when the attack needs a hit object and the target is valid, or
        /// the target check is overridden. Location attacks apply nothing here unless a subclass
        /// does, and every path ends in BounceOrDie.
        /// </summary>
        protected virtual void ImpactImpl()
        {
            ApplyOneHitUseEffects();
            if (TargetObject != null && AttackData.RequiresHitObject)
            {
                if (OverrideTargetCheck || IsValidTarget(TargetObject))
                {
                    ApplyEffects(TargetObject);
                }
            }

            BounceOrDie();
        }

        /// <summary>
        /// Uses the same bounce limit as MakeBounceList. For example, with a limit of 2 the impacts
        /// at counts 0 and 1 start the bounce timer, and the impact at count 2 completes the
        /// attack. The delay is at least 0.01 seconds, so a zero delay still gives a running timer.
        /// </summary>
        protected void BounceOrDie()
        {
            int maxBounces = AttackData.GetMaxBounces(this, Empowered);
            if (m_ownerStats != null && maxBounces == 0 && AttackData.RequiresHitObject)
            {
                maxBounces += (int)m_ownerStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.ExtraStraightBounces, this);
            }
            if (m_bounceCount >= maxBounces || !AttackData.CanBounce)
            {
                CompleteAttack();
            }
            else
            {
                m_bounceTimer = new Onyx.TimerValue(Mathf.Max(0.01f, AttackData.BounceData.Delay));
            }
        }

        /// <summary>
        /// Sets the hit angle and gives the target a chance to dodge, for object-targeted attacks
        /// only.
        /// </summary>
        public void IncomingAttackFrame()
        {
            if (AttackData.RequiresHitObject && TargetObject != null)
            {
                SetHitAngle();
                NotifyIncomingAttack(TargetObject);
            }
        }

        /// <summary>
        /// Gives the attacker's bearing from the target as 0 to 360 degrees around the target's up
        /// axis. The unsigned angle is mirrored when the cross product points down. For example,
        /// with the target facing +Z, an attacker at +X gives 90, one at -X gives 270 and one
        /// behind gives 180.
        /// </summary>
        protected void SetHitAngle()
        {
            AnimationController animController = ComponentUtils.GetComponent<AnimationController>(TargetObject);
            if (animController != null)
            {
                Vector3 attacker = Owner.transform.position - TargetObject.transform.position;
                float angle = Vector3.Angle(TargetObject.transform.forward, attacker);
                float dot = Vector3.Dot(Vector3.Cross(TargetObject.transform.forward, attacker), TargetObject.transform.up);
                if (dot < 0.0f)
                {
                    angle = 360.0f - angle;
                }
                animController.HitAngle = angle;
            }
        }

        /// <summary>
        /// Interrupts only an Entered attack: the subclass runs first, then spells play chatter
        /// unless the user cancelled, then the event fires, then CleanUp, and finally the
        /// anim-event effects are cleared. In any other state only the cancel flag is reset.
        /// </summary>
        public void Exit()
        {
            if (CurrentState == State.Entered)
            {
                CurrentState = State.Interrupted;
                InterruptImpl();

				if (m_isUserCancelled == false && AbilityOrigin != null && AbilityOrigin.IsSpell)
				{
					SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(ChatterEventType.AbilityCastInterrupted, Owner);
				}

				OnInterrupted.Trigger(this, CombatEventArgs.Empty);
                CleanUp();
                ClearAllAnimEventVFX();
            }
            else if (CurrentState == State.Independent)
            {
                //Don't need to clean up; already went off.
            }

            m_isUserCancelled = false;
        }

        protected virtual void InterruptImpl() { }
        /// <summary>
        /// Idempotent: completing a second time, or after an interrupt, does nothing. OnComplete
        /// fires before CleanUp clears the state.
        /// </summary>
        protected void CompleteAttack()
        {
            if (CurrentState == State.Completed || CurrentState == State.Interrupted)
            {
                return;
            }
            CurrentState = State.Completed;
            CompleteImpl();
            OnComplete.Trigger(this, CombatEventArgs.Empty);
            CleanUp();
        }
        protected virtual void CompleteImpl() { }

        /// <summary>
        /// Attacks that come from a phrase play no critical-miss chatter.
        /// </summary>
        protected virtual void PlayCriticalMiss()
        {
            if (PhraseOrigin != null)
            {
                return;
            }

            SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(ChatterEventType.CriticalMiss, Owner);
        }

        /// <summary>
        /// Resets all per-use state and returns the attack to Idle. The weapon ability's attacks
        /// are cleaned up only by a top-level attack, so a child's cleanup does not reach its
        /// parent's siblings.
        /// </summary>
        protected virtual void CleanUp()
        {
            m_bounceCount = 0;
            m_bounceObjects = null;
            m_bounceTimer = Onyx.TimerValue.Empty;
            m_impactTimer = Onyx.TimerValue.Empty;
            m_hasCachedLocation = false;
            m_cachedLocation = Vector3.zero;
            Empowered = false;
            ShapeAdjust = 1.0f;
            ClearAnimEventLists(false);
            if (m_ownerStats != null && m_ownerStats.StatusEffectManager != null)
            {
                m_ownerStats.StatusEffectManager.ClearOneHitUseStatusEffects(Owner, GetAttackOrigin());
            }
            m_oneHitUseEffectsApplied = false;
            if (TriggeringWeaponAttackAbility != null && ParentAttack == null)
            {
                TriggeringWeaponAttackAbility.CleanupAttacks();
            }

            IsFullAttack = false;
            TriggeringAbility = null;
            CurrentState = State.Idle;
        }

        /// <summary>
        /// Also ends looping anim-event effects and drops the turn-start subscription that the
        /// Owner setter added.
        /// </summary>
        public void Destroy()
        {
            CleanUp();
            ClearAllAnimEventVFX();
            AIController ai = ComponentUtils.GetComponent<AIController>(Owner);
            TacticalModeManager.UnsubscribeTurnStart(ai, OnOwnerTurnStart);
        }

        [NonSerialized]
        private AttackBase m_parentAttack;

        [NonSerialized]
        protected AttackBase m_extraAttack;

        [NonSerialized]
        protected AttackBase m_attackOnImpact;

        [NonSerialized]
        private GenericAbility m_triggeringAbility;

        /// <summary>
        /// Set by GetTargetNavPosition and cleared by CleanUp, so each use samples the nav mesh at
        /// most once.
        /// </summary>
        private bool m_hasCachedLocation;
        private Vector3 m_cachedLocation;

        /// <summary>
        /// Does nothing when the hit's effects were negated or the distance is zero. Grazes and
        /// crits scale the distance by the global multipliers before PushEnemyHelper applies it.
        /// </summary>
        public void PushEnemy(GameObject enemy, float distance, Vector3 source, DamageInfo damage, List<StatusEffectAddResult> appliedEffects)
        {
			if (damage != null && damage.NegateEffects)
            {
                return;
            }

            if (distance == 0)
            {
                return;
            }
            
            if (damage != null)
            {
                if(damage.IsGraze)
                {
                    distance *= CharacterStats.GrazeMultiplier;
                }
                else if(damage.IsCriticalHit)
                {
                    distance *= CharacterStats.CritMultiplier;
                }
            }

            PushEnemyHelper(enemy, source, distance, PushSpeed);
        }

        /// <summary>
        /// Push-immune targets are skipped. A positive distance pushes away from the source, and a
        /// negative one pulls toward it. A value between zero and float.Epsilon does nothing.
        /// </summary>
        public static void PushEnemyHelper(GameObject enemy, Vector3 source, float distance, float speed)
        {
            StatusEffectManager effectManager = enemy.GetComponent<StatusEffectManager>();
            if (effectManager != null)
            {
                if (effectManager.HasStatusEffect(StatusEffectType.PushImmune))
                {
                    return;
                }
            }
            Mover mover = ComponentUtils.GetComponent<Mover>(enemy);
            if (mover != null)
            {
                if (distance > float.Epsilon)
                {
                    mover.Push(enemy, (enemy.transform.position - source).normalized, distance, speed);
                }
                else
                {
                    if (distance < 0f)
                    {
                        //Clamp the distance so that it won't throw a creature on the other side of the source
                        distance = Mathf.Min(Mathf.Abs(distance), Onyx.Math.Distance2D(source, enemy.transform.position));
                        mover.Push(enemy, (source - enemy.transform.position).normalized, distance, speed, true, false); //for pulling
                    }
                }
            }
        }

        /// <summary>
        /// Applies the data's effects first, then the weapon ability's effects, which go to the
        /// primary target only when the ability says so, then the ability's mod effects. One
        /// affliction roll is threaded through every call, so all afflictions from this hit share a
        /// single secondary roll.
        /// </summary>
        public DamageInfo ApplyStatusEffects(GameObject enemy, DamageInfo hitInfo, List<StatusEffectAddResult> appliedEffects, List<StatusEffectAddResult> appliedSecondaryEffects)
        {
            if (hitInfo.NegateEffects)
            {
                return null;
            }

            DamageInfo afflictionHitInfo = null;

            afflictionHitInfo = ApplyStatusEffects(AttackData.StatusEffects, enemy, hitInfo, afflictionHitInfo, appliedEffects, appliedSecondaryEffects);

            var taa = TriggeringWeaponAttackAbility;
            if (taa != null)
            {
                if (!taa.WeaponAttackAbilityData.ApplyEffectsToPrimaryOnly || TargetObject == enemy)
                {
                    afflictionHitInfo = ApplyStatusEffects(taa.WeaponAttackAbilityData.AttackStatusEffects, enemy, hitInfo, afflictionHitInfo, appliedEffects, appliedSecondaryEffects);
                }
            }

            if (AbilityOrigin != null)
            {
                AbilityOrigin.ApplyAbilityModAttackStatusEffects(enemy, hitInfo, appliedEffects);
            }

            return afflictionHitInfo;
        }

        /// <summary>
        /// When randomizing, exactly one effect from the list is applied. Nothing is applied when
        /// the target has no StatusEffectManager.
        /// </summary>
        protected DamageInfo ApplyStatusEffects(List<StatusEffectGameData> statusEffects, GameObject enemy, DamageInfo hitInfo, DamageInfo afflictionHitInfo, List<StatusEffectAddResult> appliedEffects, List<StatusEffectAddResult> appliedSecondaryEffects)
        {
            if (statusEffects.Count > 0)
            {
                StatusEffectManager base_comp = enemy.GetComponent<StatusEffectManager>();
                if (base_comp)
                {
                    if (AttackData.RandomizeStatusEffect)
                    {
                        int idx = OEIRandom.Range(0, statusEffects.Count);
                        var effectGameData = statusEffects[idx];
                        afflictionHitInfo = ApplyStatusEffect(effectGameData, enemy, hitInfo, afflictionHitInfo, appliedEffects, appliedSecondaryEffects);
                    }
                    else
                    {
                        for (int ii = 0; ii < statusEffects.Count; ii++)
                        {
                            var effectGameData = statusEffects[ii];
                            afflictionHitInfo = ApplyStatusEffect(effectGameData, enemy, hitInfo, afflictionHitInfo, appliedEffects, appliedSecondaryEffects);
                        }
                    }
                }
            }
            return afflictionHitInfo;
        }

        /// <summary>
        /// Afflictions need their own defense roll, unless AfflictionsDefendedBy is None, in which
        /// case the primary hit is reused. The first affliction makes that roll, and the returned
        /// DamageInfo lets later afflictions reuse it. Results from the separate roll go to the
        /// secondary list, which is logged on its own line.
        /// </summary>
        protected DamageInfo ApplyStatusEffect(StatusEffectGameData effectData, GameObject enemy, DamageInfo hitInfo, DamageInfo oldAfflictionHitInfo, List<StatusEffectAddResult> appliedEffects, List<StatusEffectAddResult> appliedSecondaryEffects)
        {
            StatusEffectManager statusEffectManager = enemy.GetComponent<StatusEffectManager>();
            if (statusEffectManager != null && effectData != null && effectData.GetComponent<AfflictionComponent>() != null)
            {
                bool performedNewRolls = false;
                DamageInfo afflictionHitInfo = oldAfflictionHitInfo;
                if (afflictionHitInfo == null)
                {
                    if (AfflictionsDefendedBy == DefenseType.None)
                    {
                        afflictionHitInfo = hitInfo;
                    }
                    else //compute new roll
                    {
                        afflictionHitInfo = CombatMath.ComputeSecondaryAttack(m_ownerAttacker, this, enemy, AfflictionsDefendedBy);
                        performedNewRolls = true;
                    }
                }

                if (!afflictionHitInfo.IsMiss)
                {
                    var result = statusEffectManager.AddNewEffect(effectData, afflictionHitInfo, Empowered, ShapeAdjust, false);
                    var appliedEffect = result.StatusEffect;
                    if (performedNewRolls)
                    {
                        appliedSecondaryEffects.Add(result);
                    }
                    else
                    {
                        appliedEffects.Add(result);
                    }

                    if (appliedEffect != null)
                    {
                        if (PhraseOrigin != null)
                        {
                            appliedEffect.OverrideTotalDuration = PhraseOrigin.Duration;
                        }

                        //Hit type effect on affliction strength
                        if (afflictionHitInfo.IsGraze && (AttackData.AfflictionApplicationModifier == AfflictionModifier.DowngradeOnGraze
                                                       || AttackData.AfflictionApplicationModifier == AfflictionModifier.UpgradeOnCritAndDowngradeOnGraze))
                        {
                            appliedEffect.AdjustAfflictionStrength(-1);
                        }
                        else if (afflictionHitInfo.IsCriticalHit && (AttackData.AfflictionApplicationModifier == AfflictionModifier.UpgradeOnCrit
                                                                  || AttackData.AfflictionApplicationModifier == AfflictionModifier.UpgradeOnCritAndDowngradeOnGraze))
                        {
                            appliedEffect.AdjustAfflictionStrength(1);
                        }

                        //Hit type effect on duration
                        if (afflictionHitInfo != null)
                        {
                            // Graze and crit also scale the applied effect's total duration by the
                            // global multipliers.
                            if (afflictionHitInfo.IsGraze)
                            {
                                appliedEffect.MultiplyTotalDuration(GlobalGameSettingsGameData.Instance.GrazeEffectDurationMult);
                            }
                            else if (afflictionHitInfo.IsCriticalHit)
                            {
                                appliedEffect.MultiplyTotalDuration(GlobalGameSettingsGameData.Instance.CritEffectDurationMult);
                            }
                        }
                        else if (hitInfo.IsGraze)
                        {
                            appliedEffect.MultiplyTotalDuration(GlobalGameSettingsGameData.Instance.GrazeEffectDurationMult);
                        }
                        else if (hitInfo.IsCriticalHit)
                        {
                            appliedEffect.MultiplyTotalDuration(GlobalGameSettingsGameData.Instance.CritEffectDurationMult);
                        }
                    }
                }

                if (performedNewRolls)
                {
                    return afflictionHitInfo;
                }
            }
            else
            {
                // Non-affliction effects always use the primary hit. They never start a secondary
                // roll, and the affliction roll passed in is returned unchanged.
                var result = statusEffectManager.AddNewEffect(effectData, hitInfo, Empowered, ShapeAdjust, false);
                var appliedEffect = result.StatusEffect;
                if(appliedEffects != null)
                    appliedEffects.Add(result);

                if (appliedEffect != null)
                {
                    if (PhraseOrigin != null)
                    {
                        appliedEffect.OverrideTotalDuration = PhraseOrigin.Duration;
                    }

                    //Hit type effect on duration
                    if (hitInfo.IsGraze)
                    {
                        appliedEffect.MultiplyTotalDuration(GlobalGameSettingsGameData.Instance.GrazeEffectDurationMult);
                    }
                    else if (hitInfo.IsCriticalHit)
                    {
                        appliedEffect.MultiplyTotalDuration(GlobalGameSettingsGameData.Instance.CritEffectDurationMult);
                    }
                }
            }
            return oldAfflictionHitInfo;
        }

        /// <summary>
        /// The most specific origin wins: the triggering ability, then the ability origin, then the
        /// equippable, then the attack itself. CleanUp uses it to find the one-hit-use effects to
        /// remove.
        /// </summary>
        protected IStatusEffectOrigin GetAttackOrigin()
        {
            if (TriggeringAbility != null)
            {
                return TriggeringAbility;
            }
            if (AbilityOrigin != null)
            {
                return AbilityOrigin;
            }
            if (EquippableOrigin != null)
            {
                return EquippableOrigin;
            }
            return this;
        }

        private static string GetStatusEffectName(StatusEffectInstance instance)
        {
            return IDisplayNameUtilities.GetName(instance);
        }
        /// <summary>
        /// The delegate is cached in a static field so that building the negated-effects list does
        /// not allocate a new delegate on each call.
        /// </summary>
        private static Func<StatusEffectInstance, string> s_namePredicate = GetStatusEffectName;
        /// <summary>
        /// Chooses the miss-line template by the first matching case: immune, forced miss,
        /// resisted, reflected, otherwise the default. The hit-line template is chosen by negated
        /// effects, no penetration, otherwise the default. Disengagement attacks get an extra
        /// effect tag.
        /// </summary>
        public static void PostAttackMessages(DamageInfo info, IList<StatusEffectAddResult> appliedEffects, bool primaryAttack)
        {
            Gender gender = CharacterStatsUtility.GetGender(info.Target);

            string defenseMessage;
            string suffix;
            if (info.Immune)
            {
                suffix = UICharacterStatIconGetter.GetDamageTypeSpriteTag(info.DamageType);
                defenseMessage = GuiStringTable.GetTextWithLinks(3096, gender) + " " + suffix;
            }
            else if (info.IsForcedMiss)
            {
                defenseMessage = GuiStringTable.GetTextWithLinks(3060, gender);
            }
            else if (info.IsResisted)
            {
                defenseMessage = GuiStringTable.GetTextWithLinks(3195, gender);
            }
            else if (info.IsReflected)
            {
                defenseMessage = GuiStringTable.GetTextWithLinks(4630, gender);
            }
            else
            {
                defenseMessage = GuiStringTable.GetTextWithLinks(822, gender);
            }

            string damageMessage;
            if (info.NegateEffects)
            {
                string negatedEffectConcat = TextUtils.FuncJoin(s_namePredicate, info.NegatedEffects, GuiStringTable.Comma(), false, true);
                damageMessage = GuiStringTable.GetTextWithLinks(3070, Gender.Neuter).Replace("{3}", negatedEffectConcat);
            }
            else if (info.IsNoPen)
            {
                damageMessage = GuiStringTable.GetTextWithLinks(52, gender)
                    + TextTagging.ColorizeText(GuiStringTable.Format(1731, GuiStringTable.GetText(2946)), Color.red);
            }
            else
            {
                damageMessage = GuiStringTable.GetTextWithLinks(52, gender);
            }

            if (info.Attack != null && info.Attack.IsDisengagementAttack)
            {
                info.AddAttackEffect(GuiStringTable.GetText(3044));
            }

            PostAttackMessages(info, appliedEffects, primaryAttack, damageMessage, defenseMessage);
        }

        /// <summary>
        /// Secondary-roll lines use their own fixed templates and are never treated as the primary
        /// attack.
        /// </summary>
        public static void PostAttackMessagesSecondaryEffect(DamageInfo info, IList<StatusEffectAddResult> appliedEffects)
        {
            PostAttackMessages(info, appliedEffects, false, GuiStringTable.GetTextWithLinks(1323, Gender.Neuter), GuiStringTable.GetTextWithLinks(1322, Gender.Neuter));
        }

        /// <summary>
        /// Does nothing for targets that were already dead and for data hidden from the combat log.
        /// Any exception is caught, shown in the console and logged, so log formatting cannot break
        /// combat.
        /// </summary>
        public static void PostAttackMessages(DamageInfo info, IList<StatusEffectAddResult> appliedEffects, bool primaryAttack, string simpleFormatString, string missFormatString)
        {
            try
            {
                if (info.TargetPreviouslyDead)
                {
                    return;
                }

                AttackBaseGameData attackData = info.AttackData;
                if (attackData != null && attackData.HideFromCombatLog)
                {
                    return;
                }

                GameObject target = info.Target;
                GameObject attacker = info.Attacker;
                Faction targetFaction = target.GetComponent<Faction>();
                Faction attackerFaction = attacker.GetComponent<Faction>();
                string attackerName = CharacterStatsUtility.NameColored(attacker);
                string plainAttackerName = attackerName;
                string targetName = CharacterStatsUtility.NameColored(target);

                // The source shown after the attacker's name is the phrase if there is one,
                // otherwise the triggering ability, the ability origin or the info's ability, in
                // that order.
                GenericAbility ability = info.Ability;
                Phrase phrase = null;
                AttackBase attack = info.Attack;
                if (attack != null)
                {
                    Phrase attackPhrase = attack.PhraseOrigin;
                    if (attackPhrase != null)
                    {
                        phrase = attackPhrase;
                    }
                    GenericAbility triggeringAbility = attack.TriggeringAbility;
                    if (triggeringAbility != null)
                    {
                        ability = triggeringAbility;
                    }
                    else
                    {
                        GenericAbility abilityOrigin = attack.AbilityOrigin;
                        if (abilityOrigin != null)
                        {
                            ability = abilityOrigin;
                        }
                    }
                }

                string sourceName = string.Empty;
                if (phrase != null)
                {
                    sourceName = (info.IsEmpowered ? TextTagging.CreateSpriteTag("Empowered") : string.Empty) + IDisplayNameUtilities.GetName(phrase);
                    attackerName += GuiStringTable.Format(1731, sourceName);
                }
                else if (ability != null)
                {
                    sourceName = (info.IsEmpowered ? TextTagging.CreateSpriteTag("Empowered") : string.Empty) + IDisplayNameUtilities.GetName(info);
                    attackerName += GuiStringTable.Format(1731, sourceName);
                }

                Color messageColor = GetMessageColor(attackerFaction, targetFaction);

                // Immunity, then a miss, then a hit decide the line. Only miss and hit lines
                // honour s_PostUseDelta.
                if (info.Immune)
                {
                    StringBuilder immuneReport = new StringBuilder();
                    info.SimpleImmuneReport(missFormatString, attackerName, targetName, immuneReport);
                    Console.AddBatchedMessage(immuneReport.ToString(), attacker, Color.white, (Console.BatchedAttackData)info);
                }
                else if (info.IsMiss)
                {
                    StringBuilder missReport = new StringBuilder();
                    info.SimpleMissReport(missFormatString, attackerName, targetName, missReport);
                    StringBuilder toHitReport = new StringBuilder();
                    if (info.DefendedBy != DefenseType.None)
                    {
                        info.GetToHitReport(attacker, target, toHitReport);
                    }
                    if (s_PostUseDelta)
                    {
                        Console.InsertBatchedMessage(missReport.ToString(), toHitReport.ToString(), attacker, Color.white, Console.MessageDelta, (Console.BatchedAttackData)info);
                    }
                    else
                    {
                        Console.AddBatchedMessage(missReport.ToString(), toHitReport.ToString(), attacker, Color.white, (Console.BatchedAttackData)info);
                    }
                }
                else
                {
                    StringBuilder toHitReport = new StringBuilder();
                    StringBuilder effectDurations = new StringBuilder();
                    if (info.DefendedBy != DefenseType.None)
                    {
                        info.GetToHitReport(attacker, target, toHitReport);
                    }

                    StringBuilder details = new StringBuilder(toHitReport.ToString());
                    // The damage report is added only when damage is non-zero and effects were not
                    // negated.
                    if ((float)info.DamageAmount != 0f && !info.NegateEffects)
                    {
                        details.AppendLine();
                        info.GetDamageReport(details);
                    }

                    string damageSourceName = IDisplayNameUtilities.GetName(info);

                    if (appliedEffects != null && appliedEffects.Count > 0)
                    {
                        s_statusEffectBuffer.Clear();
                        for (int ii = 0; ii < appliedEffects.Count; ii++)
                        {
                            if (appliedEffects[ii].StatusEffect != null && appliedEffects[ii].StatusEffect.GetShowInUI(StatusEffectFormatMode.CombatLog, false))
                            {
                                s_statusEffectBuffer.Add(appliedEffects[ii].StatusEffect);
                                // While the text is built, the applied effects report the values
                                // they were applied with. The loop after this block switches that
                                // off again.
                                appliedEffects[ii].StatusEffect.UseLastCalculatedValue = true;
                            }
                        }

                        IStatusEffectOrigin effectOrigin = info.Attack;
                        if (effectOrigin == null)
                        {
                            effectOrigin = info.Ability;
                        }

                        string effectsText = StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(StatusEffectFormatMode.CombatLog, effectOrigin), s_statusEffectBuffer);

                        // Effects that were cancelled out or failed a requirement are listed after
                        // the applied ones, using their extra text.
                        for (int ii = 0; ii < appliedEffects.Count; ii++)
                        {
                            StatusEffectAddResult result = appliedEffects[ii];
                            if (!string.IsNullOrEmpty(result.OtherString))
                            {
                                switch (result.ResultType)
                                {
                                    case StatusEffectAddResultType.CancelledOut:
                                        {
                                            string cancelledText = result.OtherString + TextTagging.CreateSpriteTag("tooltip_countericon") + result.StatusEffectData.GetDisplayString(new StatusEffectFormatProvider(effectOrigin));
                                            effectsText = TextUtils.Join(GuiStringTable.Comma(), effectsText, cancelledText);
                                        }
                                        break;
                                    case StatusEffectAddResultType.FailedRequirement:
                                        effectsText = TextUtils.Join(GuiStringTable.Comma(), effectsText, result.OtherString);
                                        break;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(effectsText))
                        {
                            details.Append(' ');
                            details.Append(effectsText);
                        }

                        // Duration summary: one entry for each visible bundle. A bundle named like
                        // the source gets a generic name, and only finite positive durations show
                        // a time.
                        s_statusEffectBundleBuffer.Clear();
                        StatusEffectUtility.GetBundles(s_statusEffectBuffer, s_statusEffectBundleBuffer);
                        bool first = true;
                        for (int ii = 0; ii < s_statusEffectBundleBuffer.Count; ii++)
                        {
                            StatusEffectBundle bundle = s_statusEffectBundleBuffer[ii];
                            if (!bundle.GetShowInUI(StatusEffectFormatMode.CombatLog, false))
                            {
                                continue;
                            }

                            string bundleName = IDisplayNameUtilities.GetName(bundle);
                            if (bundleName == sourceName)
                            {
                                bundleName = GuiStringTable.GetText(1213);
                            }

                            if (!first)
                            {
                                effectDurations.Append(GuiStringTable.Comma());
                            }
                            else
                            {
                                first = false;
                            }

                            float durationLeft = bundle.GetMaxDurationLeft(StatusEffectFormatMode.CombatLog, true);
                            if (durationLeft > 0f && !float.IsInfinity(durationLeft))
                            {
                                StringBuilderExtender.AppendGuiFormat(effectDurations, 1665, bundleName, GuiStringTable.CombatTime(durationLeft, "#0.0"));
                            }
                            else
                            {
                                effectDurations.Append(bundleName);
                            }
                        }
                    }

                    for (int ii = 0; ii < s_statusEffectBuffer.Count; ii++)
                    {
                        s_statusEffectBuffer[ii].UseLastCalculatedValue = false;
                    }

                    StringBuilder message = new StringBuilder();
                    // Non-hostile effects with nothing to report post nothing. Hostile hits use
                    // the damage report when they have real minimum damage or are secondary.
                    // Anything else gets a no-damage line, or nothing if it has no details.
                    if (!info.AttackIsHostile)
                    {
                        if (string.IsNullOrEmpty(details.ToString().Trim()))
                        {
                            return;
                        }
                        StringBuilderExtender.AppendGuiFormat(message, 824, plainAttackerName, targetName, damageSourceName);
                    }
                    else if (((float)info.DamageAmount != 0f || !primaryAttack) && info.MinDamage > 0f)
                    {
                        info.SimpleAttackReport(simpleFormatString, attackerName, targetName, info.GetExtraAttackEffects(), message);
                    }
                    else
                    {
                        if (info.MinDamage == 0f && string.IsNullOrEmpty(details.ToString().Trim()))
                        {
                            return;
                        }
                        if (info.DefendedBy != DefenseType.None)
                        {
                            info.SimpleAttackReportNoDamage(GuiStringTable.GetTextWithLinks(1324, Gender.Neuter), attackerName, targetName, message);
                        }
                        else
                        {
                            StringBuilderExtender.AppendGuiFormat(message, 824, plainAttackerName, targetName, damageSourceName);
                        }
                    }

                    string durationsText = string.Empty;
                    if (effectDurations.Length > 0)
                    {
                        durationsText = GuiStringTable.Format(1731, effectDurations.ToString());
                    }

                    if (s_PostUseDelta)
                    {
                        Console.InsertBatchedMessage(message.ToString() + durationsText, details.ToString(), attacker, messageColor, Console.MessageDelta, (Console.BatchedAttackData)info);
                    }
                    else
                    {
                        Console.AddBatchedMessage(message.ToString() + durationsText, details.ToString(), attacker, messageColor, (Console.BatchedAttackData)info);
                    }
                }
            }
            catch (Exception e)
            {
                Console.AddMessage("PostAttackMessages Error: " + e.Message, Color.red);
                Debug.LogException(e);
            }
        }

        public static Color GetMessageColor(GameObject attacker, GameObject defender)
        {
            Faction attackerFaction = attacker ? attacker.GetComponent<Faction>() : null;
            Faction defenderFaction = defender ? defender.GetComponent<Faction>() : null;
            return GetMessageColor(attackerFaction, defenderFaction);
        }

        /// <summary>
        /// Uses the foe color only when the defender is in the player faction and the attacker is
        /// not, and the friendly color in every other case.
        /// </summary>
        public static Color GetMessageColor(Faction attacker, Faction defender)
        {
            if (defender != null && attacker != null && defender.IsInPlayerFaction)
            {
                return attacker.IsInPlayerFaction ? SingletonBehavior<InGameHUD>.Instance.FriendlyCombatLogColor : SingletonBehavior<InGameHUD>.Instance.FoeCombatLogColor;
            }
            return SingletonBehavior<InGameHUD>.Instance.FriendlyCombatLogColor;
        }

        /// <summary>
        /// Builds damage in a fixed order: base roll with skew, DamageMultiplier, the bonus from an
        /// item trap's owner, the bounce falloff, the subclass and ability adjustments, trap
        /// difficulty scaling, the hit roll, and finally the owner's own adjustments. The
        /// breakdown, when one is passed, records each step and the final total.
        /// </summary>
        public DamageInfo CalculateDamage(GameObject enemy, StatBreakdown breakdown = null)
        {
            DamageInfo damage = new DamageInfo(enemy, 0f, this);
            if (AttackData.DoesDamage)
            {
                damage.RememberDamage(breakdown);
            }

            // Non-hostile attacks are never defended, so RollToHit skips the defense roll for
            // them.
            damage.AttackIsHostile = damage.AttackIsHostile || IsHostile(enemy);
            if (!damage.AttackIsHostile)
            {
                damage.DefendedBy = DefenseType.None;
            }

            Health enemyHealth = ComponentUtils.GetComponent<Health>(enemy);
            damage.TargetPreviouslyDead = enemyHealth != null && (enemyHealth.IsDead || enemyHealth.IsUnconscious);

            AdjustedValue damageSkew = (AdjustedValue)0f;
            if (m_ownerStats)
            {
                damageSkew = m_ownerStats.StatusEffectManager.CalculateStatValueForAttack(damageSkew, StatusEffectType.SkewDamageRangeUp, this, null);
            }

            damage.DamageBase = StatBreakdown.SetBaseValue(breakdown, damage.Damage.RollDamage(m_ownerStats, this, (float)damageSkew));
            damage.DamageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, DamageMultiplier, this));

            Trap trap = ComponentUtils.GetComponent<Trap>(Owner);
            if (trap != null && trap.FromItem)
            {
                CharacterStats trapOwnerStats = ComponentUtils.GetComponent<CharacterStats>(trap.Owner);
                if (trapOwnerStats != null)
                {
                    damage.DamageAmount.Multiply(trapOwnerStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.TrapBonusDamageOrDurationPercentMult, breakdown));
                }
            }

            // For example, a bounce multiplier of 0.5 after two bounces scales damage by 0.25.
            damage.DamageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, CurrentBounceMultiplier(), StringTableType.Gui, 2571));

            AdjustDamageImpl(damage, breakdown);

            if (damage.Ability != null)
            {
                damage.Ability.AdjustDamage(damage, breakdown);
            }
            else if (TriggeringAbility != null)
            {
                TriggeringAbility.AdjustDamage(damage, breakdown);
            }

            // Trap damage against active party members is halved on Easy and Story Time and cut to
            // three quarters on Normal. Against others, when the ability has an owner, base damage
            // drops to a quarter unless the trap is player-owned.
            if (damage.Ability != null && damage.Ability.Source == AbilitySource.Trap)
            {
                if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(enemy))
                {
                    if (GameState.Instance != null)
                    {
                        switch (GameState.Instance.Difficulty)
                        {
                            case GameDifficulty.Easy:
                            case GameDifficulty.StoryTime:
                                damage.DamageAmount.Multiply(StatBreakdown.AddBaseValueMultiplicativeBonus(breakdown, 0.5f, GuiStringTable.GetDifficultyString(GameState.Instance.Difficulty)), StatBreakdown.MultiplyStage.MultiplyBaseValue);
                                break;
                            case GameDifficulty.Normal:
                                damage.DamageAmount.Multiply(StatBreakdown.AddBaseValueMultiplicativeBonus(breakdown, 0.75f, GuiStringTable.GetDifficultyString(GameState.Instance.Difficulty)), StatBreakdown.MultiplyStage.MultiplyBaseValue);
                                break;
                        }
                    }
                }
                else if (damage.Ability.Owner != null)
                {
                    if (trap == null || !trap.IsPlayerOwnedTrap)
                    {
                        damage.DamageBase *= 0.25f;
                    }
                }
            }

            RollToHit(enemy, damage);

            if (m_ownerStats)
            {
                m_ownerStats.AdjustDamageDealt(enemy, damage, breakdown);
            }
            else if (trap != null && trap.IsPlayerOwnedTrap)
            {
                CharacterStats enemyStats = ComponentUtils.GetComponent<CharacterStats>(enemy);
                if (enemyStats)
                {
                    enemyStats.RevealArmorRating(damage.DamageType);
                }
            }

            // Party crits play chatter. In tactical mode, misses and grazes show a short text
            // popup on the target.
            if (damage.IsCriticalHit)
            {
                if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(Owner))
                {
                    SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(ChatterEventType.CriticalHit, Owner);
                }
            }
            else if (damage.IsMiss)
            {
                if (TacticalModeManager.IsTacticalModeEnabled)
                {
                    UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(54), enemy, 1f);
                }
            }
            else if (damage.IsGraze && TacticalModeManager.IsTacticalModeEnabled)
            {
                UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(55), enemy, 1f);
            }

            if (breakdown != null)
            {
                breakdown.Total = (float)damage.DamageAmount;
            }

            return damage;
        }

        /// <summary>
        /// Rolls 1 to 100, which the target may override, and adds accuracy minus defense. For
        /// example, a roll of 60 with accuracy 20 against defense 30 totals 50 for ComputeHitType.
        /// Undefended attacks instead use the target's AttackResistance chance to become a resisted
        /// miss.
        /// </summary>
        protected virtual void RollToHit(GameObject enemy, DamageInfo damage)
        {
            CombatEventArgs args = new CombatEventArgs(damage, Owner, enemy);
            CharacterStats enemyStats = ComponentUtils.GetComponent<CharacterStats>(enemy);
            if (m_ownerStats != null)
            {
                m_ownerStats.NotifyPreAttackRollCalculated(args);
            }
            if (enemyStats != null)
            {
                enemyStats.NotifyPreIncomingAttackRollCalculated(args);
            }

            int hitRoll = OEIRandom.DieRoll(100);
            if (enemyStats != null)
            {
                hitRoll = enemyStats.GetAttackerToHitRollOverride(hitRoll);
            }

            int accuracy;
            StatBreakdown accuracyBreakdown = new StatBreakdown(StringTableType.Gui, 369, "CS_Accuracy");
            if (m_ownerAttacker != null)
            {
                accuracy = m_ownerAttacker.CalculateAccuracy(damage.Attack, enemy, accuracyBreakdown);
            }
            else
            {
                accuracy = GetAccuracyBonus(accuracyBreakdown);
            }

            int defense = 0;
            StatBreakdown defenseBreakdown = null;
            if (damage.DefendedBy != DefenseType.None)
            {
                defenseBreakdown = new StatBreakdown(GuiStringTable.GetDefenseTypeDatabaseString(damage.DefendedBy), UICharacterStatIconGetter.GetDefenseTypeSprite(damage.DefendedBy));
            }
            if (enemyStats != null)
            {
                defense = enemyStats.CalculateDefense(damage.DefendedBy, damage.Attack, Owner, false, true, defenseBreakdown);
                damage.Immune = enemyStats.CalculateIsImmune(damage.Attack);
            }

            if (damage.DefendedBy != DefenseType.None)
            {
                int totalRoll = hitRoll + accuracy - defense;
                CombatMath.ComputeHitType(totalRoll, m_ownerStats, enemyStats, damage);
                NotifyAttackRollCalculated(args);
            }
            else if (enemyStats != null)
            {
                float resistChance = enemyStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.AttackResistance, this);
                if (OEIRandom.Chance(resistChance))
                {
                    damage.DefenderStatModHitChange = StatusEffectType.AttackResistance;
                    damage.IsMiss = true;
                    damage.IsResisted = true;
                }
            }

            damage.RememberAccuracy(accuracy, accuracyBreakdown);
            damage.RememberDefense(defense, defenseBreakdown);
            damage.RawHitRoll = hitRoll;

            // A melee attack from an ability or weapon whose target is out of range becomes a
            // forced miss, except for disengagement attacks and attacks flagged
            // CannotForceRangeMiss.
            if (this is AttackMelee && !CannotForceRangeMiss && !IsDisengagementAttack && enemyStats)
            {
                if (Origin is GenericAbility || Origin is Weapon)
                {
                    if (!IsInRange(enemyStats.gameObject))
                    {
                        damage.IsForcedMiss = true;
                    }
                }
            }

            damage.ApplyHitTypeDamageMultiplier(damage.DamageBreakdown);

            Trap trap = ComponentUtils.GetComponent<Trap>(Owner);
            // Party and player-trap attacks reveal the target's defense. They auto-pause when the
            // defense exceeds accuracy by 50 or more, or when the target is immune: for example,
            // defense 80 against accuracy 25 pauses. A trap ability hitting a party member forces
            // trap-triggered combat instead.
            if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(Owner) || (trap != null && trap.IsPlayerOwnedTrap))
            {
                if (enemyStats)
                {
                    enemyStats.RevealDefense(damage.DefendedBy);
                }
                if (damage.DefenseRating >= damage.AccuracyRating + 50 || damage.Immune)
                {
                    GameState.AutoPause(AutoPauseOptions.PauseEvent.ExtraordinaryDefence, Owner, enemy);
                }
            }
            else if (damage.Ability != null && damage.Ability.Source == AbilitySource.Trap && SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(enemy) && GameState.Instance)
            {
                GameState.Instance.ForceIsInTrapTriggeredCombat();
            }
        }

        protected virtual void AdjustDamageImpl(DamageInfo damage, StatBreakdown breakdown = null) { }

        private void NotifyAttackRollCalculated(CombatEventArgs e)
        {
            OnAttackRollCalculated.Trigger(Owner, e);
            if (m_ownerStats)
            {
                m_ownerStats.NotifyAttackRollCalculated(e);
            }
        }

        public virtual bool IsHostile(GameObject enemy)
        {
            return AttackData.IsHostile(Origin, enemy);
        }

        /// <summary>
        /// The launch point is the override transform if set, then the reflecting owner's hit bone
        /// for reflected attacks, and otherwise whatever the data picks for owner and origin.
        /// </summary>
        public Transform GetLaunchTransform()
        {
            if (OverrideLaunchTransform)
            {
                return OverrideLaunchTransform;
            }
            if (ReflectedAttack && ReflectedOwner != null)
            {
                return GetHitTransform(ReflectedOwner);
            }
            return AttackData.GetLaunchTransform(Owner, Origin);
        }

        public virtual Transform GetHitTransform(GameObject target)
        {
            return GetTransform(target, AttackData.HitBone);
        }

        /// <summary>
        /// With an override launch transform, the nearest walkable nav point within 100 units is
        /// used. Otherwise, or when sampling fails, the owner's position is used.
        /// </summary>
        public virtual Vector3 GetLaunchNavPosition()
        {
            if (OverrideLaunchTransform)
            {
                UnityEngine.AI.NavMeshHit hit;
                if (NavMeshUtility.SamplePosition(OverrideLaunchTransform.position, out hit, 100f, NavMeshUtility.WalkableAreasMask))
                {
                    return hit.position;
                }
            }
            return Owner.transform.position;
        }

        /// <summary>
        /// Computed once per use and cached until CleanUp. With an override launch transform it
        /// snaps to the nav mesh, and if that fails it falls back to the raw TargetLocation.
        /// </summary>
        public virtual Vector3 GetTargetNavPosition()
        {
            if (OverrideLaunchTransform && !m_hasCachedLocation)
            {
                UnityEngine.AI.NavMeshHit hit;
                if (NavMeshUtility.SamplePosition(TargetLocation, out hit, 100f, NavMeshUtility.WalkableAreasMask))
                {
                    m_cachedLocation = hit.position;
                    m_hasCachedLocation = true;
                }
            }
            if (!m_hasCachedLocation)
            {
                m_cachedLocation = TargetLocation;
                m_hasCachedLocation = true;
            }
            return m_cachedLocation;
        }

        /// <summary>
        /// Root always means the object's own transform. Other attach types use the mapped bone and
        /// fall back to the root when there is no mapper or no such bone.
        /// </summary>
        public static Transform GetTransform(GameObject target, EffectAttachType attachType)
        {
            Transform result = null;
            if (attachType == EffectAttachType.Root)
            {
                return target.transform;
            }
            AnimationBoneMapper boneMapper = ComponentUtils.GetComponent<AnimationBoneMapper>(target);
            if (boneMapper != null)
            {
                result = boneMapper.GetBone(attachType);
            }
            if (result == null)
            {
                result = target.transform;
            }
            return result;
        }

        public virtual bool UserCanCancel()
        {
            return CurrentState == State.Entered;
        }

        /// <summary>
        /// Disengagement attacks are always ready. In tactical combat, a non-free attack needs the
        /// AI to have an action available, and outside it the owner must have finished recovery.
        /// </summary>
        public virtual bool IsReady()
        {
            if (IsDisengagementAttack)
            {
                return true;
            }
            if (TacticalModeManager.IsInTacticalCombat(m_ownerAi))
            {
                if (!IsFreeAction && m_ownerAi != null && !m_ownerAi.AvailableAction)
                {
                    return false;
                }
            }
            else if (m_ownerStats != null && m_ownerStats.RecoveryTimer > 0f)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The forced target is always valid. Reflected attacks accept only hostiles, and
        /// everything else uses the data's affected target type.
        /// </summary>
        public bool IsValidTarget(GameObject target)
        {
            if (target == ForcedTarget)
            {
                return true;
            }
            return AttackData.IsValidTarget(target, Owner, AbilityOrigin, ReflectedAttack ? TargetType.Hostile : AttackData.GetAffectedTargetType(Owner));
        }

        public bool IsValidTarget(GameObject target, TargetType validType)
        {
            if (target == ForcedTarget)
            {
                return true;
            }
            return AttackData.IsValidTarget(target, Owner, AbilityOrigin, validType);
        }

        /// <summary>
        /// Checks only the data's direct effects and the ability's mod effects, not effects from a
        /// triggering weapon ability.
        /// </summary>
        public bool HasStatusEffect(StatusEffectType effectStat)
        {
            foreach (StatusEffectGameData effect in AttackData.StatusEffects)
            {
                if (!Onyx.DataObject.IsNullOrEmpty(effect) && effect.StatusEffectType == effectStat)
                {
                    return true;
                }
            }
            if (AbilityOrigin != null && AbilityOrigin.HasAbilityModAttackStatusEffect(effectStat))
            {
                return true;
            }
            return false;
        }

        public bool HasStatusEffect(StatusEffectGameData effectStat)
        {
            foreach (StatusEffectGameData effect in AttackData.StatusEffects)
            {
                if (effect == effectStat)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches against the data keywords, then the weapon ability's effect keywords and attack
        /// keywords, in the same order as GetKeywords.
        /// </summary>
        public bool HasKeyword(KeywordGameData target)
        {
            foreach (KeywordGameData keyword in AttackData.GetKeywords())
            {
                if (keyword == target)
                {
                    return true;
                }
            }

            var taa = TriggeringWeaponAttackAbility;
            if (taa != null)
            {
                WeaponAttackAbilityGameData weaponAttackData = taa.WeaponAttackAbilityData;
                List<StatusEffectGameData> statusEffects = weaponAttackData.AttackStatusEffects;
                if (statusEffects != null)
                {
                    foreach (StatusEffectGameData statusEffect in statusEffects)
                    {
                        foreach (KeywordGameData keyword in statusEffect.Keywords)
                        {
                            if (keyword == target)
                            {
                                return true;
                            }
                        }
                    }
                }
                foreach (KeywordGameData keyword in weaponAttackData.AttackKeywords)
                {
                    if (keyword == target)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lazy iterator: the weapon ability is looked up only when enumeration reaches it, and
        /// duplicate keywords are yielded as often as they occur.
        /// </summary>
        public IEnumerable<KeywordGameData> GetKeywords()
        {
            foreach (KeywordGameData keyword in AttackData.GetKeywords())
            {
                yield return keyword;
            }

            var taa = TriggeringWeaponAttackAbility;
            if (taa != null)
            {
                WeaponAttackAbilityGameData weaponAttackData = taa.WeaponAttackAbilityData;
                List<StatusEffectGameData> statusEffects = weaponAttackData.AttackStatusEffects;
                if (statusEffects != null)
                {
                    foreach (StatusEffectGameData statusEffect in statusEffects)
                    {
                        foreach (KeywordGameData keyword in statusEffect.Keywords)
                        {
                            yield return keyword;
                        }
                    }
                }
                foreach (KeywordGameData keyword in weaponAttackData.AttackKeywords)
                {
                    yield return keyword;
                }
            }
        }

        public bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword)
        {
            if (AttackData.StatusEffectKeywords.Contains(keyword))
            {
                return true;
            }
            return TriggeringAbility != null && TriggeringAbility.HasAdditionalStatusEffectKeyword(keyword);
        }

        public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords()
        {
            return AttackData.StatusEffectKeywords;
        }

        /// <summary>
        /// Restores any hidden slots or moved items and logs a warning when animation events left
        /// them unbalanced. Recovery starts only for a positive duration and an owner with stats.
        /// </summary>
        public void EnterRecovery()
        {
            ClearAnimEventLists(true);
            if (m_ownerStats == null)
            {
                return;
            }
            m_recoveryTimeOnEnter = (float)AttackData.GetRecoveryDuration(this, null);
            if (m_recoveryTimeOnEnter > float.Epsilon)
            {
                m_ownerStats.StartRecovery(this, m_recoveryTimeOnEnter);
            }
        }

        public float GetRecoveryDuration()
        {
            return (float)AttackData.GetRecoveryDuration(this, null);
        }

        public bool IsFullAttack { get; set; }


        /// <summary>
        /// Identifier returned by GetTypeID.
        /// </summary>
        public static readonly Guid TypeID = new Guid("40725459-9ebe-4b6a-85b4-6d51ad622d1e");
        /// <summary>
        /// Holds the only state that Save and Load persist. Both fields are marked NonSerialized
        /// because they are written by hand as an ID and a saved owner reference.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public AttackBaseGameData AttackData = AttackBaseGameData.Empty;

            [NonSerialized]
            public SavedGameObject m_owner = default(SavedGameObject);
        }

        [HideInInspector]
        private PersistentData m_persistentAttackBase = new PersistentData();


        public AttackBaseGameData AttackData { get { return m_persistentAttackBase.AttackData; } set { m_persistentAttackBase.AttackData = value; } }
        private SavedGameObject m_owner { get { return m_persistentAttackBase.m_owner; } set { m_persistentAttackBase.m_owner = value; } }


        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Writes the base save version, the base data, the attack data ID (an empty ID when there
        /// is none), the owner's save version and the owner data. LoadVersion1 reads them back in
        /// exactly this order.
        /// </summary>
        public override void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
			if (m_persistentAttackBase.AttackData != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentAttackBase.AttackData.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, Guid.Empty);
			}

            PersistentUtils.WriteInt(writer, m_persistentAttackBase.m_owner.GetSaveVersion());
            m_persistentAttackBase.m_owner.PreSave();
            m_persistentAttackBase.m_owner.Save(writer);
        }

		public override void SaveJson(System.Text.StringBuilder writer)
		{
			base.SaveJson(writer);
			if (m_persistentAttackBase.AttackData != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "AttackData", m_persistentAttackBase.AttackData.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "AttackData", Guid.Empty);
			}
			PersistentUtils.WriteJsonComma(writer);
			m_persistentAttackBase.m_owner.PreSave();
			m_persistentAttackBase.m_owner.SaveJson(writer);
		}

		/// <summary>
		/// Only version 1 is understood, and any other version throws.
		/// </summary>
		public override void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
				case 1:
					LoadVersion1(reader);
					break;
			    default: throw new System.Exception("Invalid version number " + version + " passed into AttackBase.");
            }
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

        /// <summary>
        /// An ID that does not resolve to attack data loads as AttackBaseGameData.Empty, so
        /// AttackData is never null after loading.
        /// </summary>
        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);
            {
                m_persistentAttackBase.AttackData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as AttackBaseGameData;
                if (m_persistentAttackBase.AttackData == null)
                {
                    m_persistentAttackBase.AttackData = AttackBaseGameData.Empty;
                }
            }
            {
                int version1 = PersistentUtils.ReadInt(reader);
                m_persistentAttackBase.m_owner.Load(reader, version1);
            }

        }


		public GenericAbility TriggeringAbility
		{
			get { return m_triggeringAbility; }
			set { m_triggeringAbility = value; }
		}
		/// <summary>
		/// Child attacks never see the weapon ability, so its overrides of defense, interrupts,
		/// push, effects and visuals apply only to the top-level attack.
		/// </summary>
		public WeaponAttackAbility TriggeringWeaponAttackAbility
		{
			get
			{
				if (ParentAttack != null)
				{
					return null;
				}
				return TriggeringAbility as WeaponAttackAbility;
			}
		}
		/// <summary>
		/// The falloff grows geometrically with the bounce count. For example, 0.8 after three
		/// bounces gives 0.8^3 = 0.512. Without bounce data it is 1.
		/// </summary>
		public float CurrentBounceMultiplier()
		{
			if (AttackData.BounceData != null)
			{
				return Mathf.Pow(AttackData.BounceData.Multiplier, m_bounceCount);
			}
			return 1.0f;
		}

        public virtual AdjustedValue GetPenetrationRating(StatBreakdown breakdown = null, StatusEffectContext context = null)
        {
            return AttackData.CalculatePenetration(this, Owner, context, breakdown);
        }

        /// <summary>
        /// Forgets a hidden slot once the animation shows it again, so ClearAnimEventLists only
        /// restores slots left hidden.
        /// </summary>
        private void HandleAnimShowSlot(GameObject sender, GameData.EquipmentSlot slot)
        {
            if (m_eventsHideSlot == null)
                return;

            if (m_eventsHideSlot.Contains(slot))
            {
                m_eventsHideSlot.Remove(slot);
            }
        }

        /// <summary>
        /// Records each hidden slot once, no matter how many hide events arrive.
        /// </summary>
        private void HandleAnimHideSlot(GameObject sender, GameData.EquipmentSlot slot)
        {
            if (m_eventsHideSlot == null)
                return;

            if (m_eventsHideSlot.Contains(slot))
                return;

            m_eventsHideSlot.Add(slot);
        }

        private void HandleAnimMoveToHand(object obj, EventArgs args)
        {
            if (m_eventsMoveToHand == null)
                return;

            if (m_eventsMoveToHand.Contains(obj))
                return;

            m_eventsMoveToHand.Add(obj);
        }

        private void HandleAnimMoveFromHand(object obj, EventArgs args)
        {
            if (m_eventsMoveToHand == null)
                return;

            if (m_eventsMoveToHand.Contains(obj))
            {
                m_eventsMoveToHand.Remove(obj);
            }
        }

        /// <summary>
        /// An ID that already has running loops is ignored until it is cleared. One-shot effects
        /// are not recorded, so their event can fire them again. Caster effects attach to the item
        /// renderer when one exists, and target effects to TargetObject.
        /// </summary>
        public void TriggerAnimEventVFX(int ID)
        {
            if (m_eventsVFX.ContainsKey(ID))
                return;

            for (int ii = 0; ii < AttackData.VisualEffects.Length; ++ii)
            {
                GameData.AttackBaseVisualEffect fxData = AttackData.VisualEffects[ii];

                if (fxData.Event == AttackVisualEffectEvent.OnAnimEvent && fxData.AnimEventID == ID)
                {
                    GameObject primaryMapObj = Owner;
                    GameObject secondaryMapObj = null;
                    if (fxData.AttachObject == EffectAttachObject.Caster)
                    {
                        if (EquippableOrigin != null && EquippableOrigin.ItemRenderer != null)
                        {
                            secondaryMapObj = primaryMapObj;
                            primaryMapObj = EquippableOrigin.ItemRenderer.gameObject;
                        }
                    }
                    else if (fxData.AttachObject == EffectAttachObject.Target)
                    {
                        primaryMapObj = TargetObject;
                    }
                        
                    if (fxData.Loop)
                    {
                        GameObject fxHandle = FireLoopingVisualEffect(fxData, primaryMapObj, secondaryMapObj);
                        if (fxHandle != null)
                        {
                            List<GameObject> gameObjects;
                            if (m_eventsVFX.TryGetValue(ID, out gameObjects))
                            {
                                gameObjects.Add(fxHandle);
                            }
                            else
                            {
                                gameObjects = new List<GameObject>();
                                gameObjects.Add(fxHandle);
                                m_eventsVFX.Add(ID, gameObjects);
                            }
                        }
                    }
                    else
                    {
                        FireVisualEffect(fxData, primaryMapObj, secondaryMapObj);
                    }
                }
            }
        }

        /// <summary>
        /// Ends every loop started for the ID and removes the entry, so that the ID can trigger
        /// again.
        /// </summary>
        public void ClearAnimEventVFX(int ID)
        {
            List<GameObject> objs = null;
            if (m_eventsVFX.TryGetValue(ID, out objs))
            {
                for (int ii = 0; ii < objs.Count; ++ii)
                {
                    GameUtilities.EndVisualEffect(objs[ii]);
                }

                objs.Clear();
                m_eventsVFX.Remove(ID);
            }
        }

        /// <summary>
        /// Clears only the IDs that the data declares for anim events, which are the only IDs
        /// TriggerAnimEventVFX ever registers.
        /// </summary>
        public void ClearAllAnimEventVFX()
        {
            for (int ii = 0; ii < AttackData.VisualEffects.Length; ++ii)
            {
                GameData.AttackBaseVisualEffect fxData = AttackData.VisualEffects[ii];
                if (fxData.Event == AttackVisualEffectEvent.OnAnimEvent)
                {
                    ClearAnimEventVFX(fxData.AnimEventID);
                }
            }
        }

        /// <summary>
        /// Replays show-slot and move-from-hand events on the owner's equipment for anything still
        /// recorded, then empties both lists. The warning is logged only when asked.
        /// </summary>
        private void ClearAnimEventLists(bool warnIfNotEmpty)
        {
            Equipment eq = ComponentUtils.GetComponent<Equipment>(Owner);
            if (eq != null)
            {
                if (m_eventsHideSlot.Count > 0)
                {
                    if (warnIfNotEmpty)
                    {
                        Debug.Log("Anim Event Warning on attack variation " + AttackVariation + "! Missing Show Slot events!");
                    }
                    foreach (var slot in m_eventsHideSlot)
                    {
                        eq.HandleAnimShowSlot(null, slot);
                    }
                }
                if (m_eventsMoveToHand.Count > 0)
                {
                    if (warnIfNotEmpty)
                    {
                        Debug.Log("Anim Event Warning on attack variation " + AttackVariation + "! Missing Move From Hand events!");
                    }
                    foreach (var obj in m_eventsMoveToHand)
                    {
                        eq.HandleAnimMoveFromHand(obj, EventArgs.Empty);
                    }
                }
            }

            m_eventsHideSlot.Clear();
            m_eventsMoveToHand.Clear();
        }


		/// <summary>
		/// Sits 90% of the way from the minimum to the maximum distance. For example, a minimum of
		/// 1 and a maximum of 5 give 1 + 4 × 0.9 = 4.6.
		/// </summary>
		public float IdealAttackDistance
		{
			get
			{
				float remainingDistance = AttackData.AttackDistance - AttackData.MinAttackDistance;
				float idealDistance = AttackData.MinAttackDistance + remainingDistance * 0.9f;
				return idealDistance;
			}
		}

		public int GetAccuracyBonus(StatBreakdown breakdown = null)
		{
			return GetAccuracyBonus(null, breakdown);
		}

		/// <summary>
		/// Uses the given ability, then the ability origin, then the triggering ability. It adds
		/// the flat bonus, applies the ability mods and the ability's own accuracy adjustment, then
		/// adds the data bonus, and truncates the result to an integer.
		/// </summary>
		public int GetAccuracyBonus(GenericAbility ability, StatBreakdown breakdown = null)
		{
			ability = ability ?? AbilityOrigin ?? TriggeringAbility;
			AdjustedValue accuracy = 0;
			accuracy.Add(AccuracyBonus);

			StatBreakdown.AddAdditiveBonus(breakdown, accuracy, this);

			if (ability != null)
			{
				accuracy = ability.AdjustValueByAbilityMods(accuracy, AbilityModType.AttackAccuracyBonus, breakdown);
			}

			if (ability != null)
			{
				accuracy = ability.AdjustAccuracy(accuracy, Owner, Empowered, ShapeAdjust, breakdown);
			}

			accuracy.Add(AttackData.GetAccuracyBonus(breakdown));
			return (int)(float)accuracy;
		}

		/// <summary>
		/// Fixed speed used by PushEnemy for every push and pull.
		/// </summary>
		public float PushSpeed
		{
			get
			{
				return 15f;
			}
		}

		/// <summary>
		/// A trap owner uses its trap level, an owner without stats gives 0, and otherwise the
		/// stats decide.
		/// </summary>
		public int GetOwnerRelatedPowerLevel()
		{
			if (m_ownerAttacker is Trap)
			{
				return (m_ownerAttacker as Trap).Level;
			}
			if (m_ownerStats == null)
			{
				return 0;
			}
			return m_ownerStats.GetRelatedPowerLevel(this, Empowered);
		}

		public int GetStartingPowerLevel()
		{
			if (AbilityOrigin != null)
			{
				return AbilityOrigin.AbilityLevel;
			}
			return 0;
		}

		/// <summary>
		/// Ignored for object-targeted attacks, since moving their location would switch them to
		/// Location style.
		/// </summary>
		public void OverrideTargetLocation(Vector3 targetLocation)
		{
			if (!AttackData.RequiresHitObject)
			{
				TargetLocation = targetLocation;
			}
		}

		/// <summary>
		/// The data fills the defense flags first. When a weapon ability overrides the defense, its
		/// primary and affliction defenses are also marked, and the accuracy used against them is
		/// added once if it is not already in the list.
		/// </summary>
		public virtual void GetAllDefenses(CharacterStats attacker, GenericAbility ability, bool[] defenses, IList<int> accuracies)
		{
			ability = ability ?? TriggeringAbility;
			AttackData.GetAllDefenses(attacker, ability, this, defenses, accuracies);
			if (TriggeringWeaponAttackAbility != null && TriggeringWeaponAttackAbility.WeaponAttackAbilityData.DefendedBy != DefenseType.Count)
			{
				if (DefendedBy != DefenseType.None)
				{
					defenses[(int)DefendedBy] = true;

					int accuracy = attacker.CalculateAccuracyForUi(this, ability);
					if (!accuracies.Contains(accuracy))
					{
						accuracies.Add(accuracy);
					}
				}
				if (AfflictionsDefendedBy != DefenseType.None)
				{
					defenses[(int)AfflictionsDefendedBy] = true;
					
					int accuracy = attacker.CalculateAccuracyForUi(this, ability);
					if (!accuracies.Contains(accuracy))
					{
						accuracies.Add(accuracy);
					}
				}

			}

		}

        #region IStatusEffectOrigin

        public IStatusEffectOrigin GetOrigin()
        {
            return Origin;
        }

        /// <summary>
        /// Prefers the owner, and otherwise asks the origin chain.
        /// </summary>
        public GameObject GetStatusEffectOriginGameObjectOwner()
        {
            if (Owner != null)
            {
                return Owner;
            }
            else if (Origin != null)
            {
                return Origin.GetStatusEffectOriginGameObjectOwner();
            }
            return null;
        }

        /// <summary>
        /// Without an origin there is no override, which is 0.
        /// </summary>
        public float GetStatusEffectDurationOverride()
        {
            return (Origin == null) ? 0 : Origin.GetStatusEffectDurationOverride();
        }

        public void OnEffectClear(StatusEffectInstance statusEffect)
        {
            if (Origin != null)
            {
                Origin.OnEffectClear(statusEffect);
            }
        }
        #endregion

        #region IInspectable
        public FormattableTarget GetSelfTarget()
        {
            return StatBlockUtils.TARGET_SELF;
        }

        public string GetStatBlock(GameObject owner)
        {
            return NGUITools.StripColorSymbols(AttackData.GetString(this, Owner));
        }

        public string GetTypeBlock()
        {
            return string.Empty;
        }

        public string GetFlavorText()
        {
            return string.Empty;
        }

        /// <summary>
        /// The name and icon come from the triggering ability when there is one, otherwise from the
        /// origin. With neither, the result is empty.
        /// </summary>
        public string GetName(Gender gender)
        {
            if (TriggeringAbility != null)
            {
                return TriggeringAbility.GetName(gender);
            }
            else if (Origin != null)
            {
                return Origin.GetName(gender);
            }
            return string.Empty;
        }

        public SpriteKey GetSpriteIcon()
        {
            if (TriggeringAbility != null)
            {
                return TriggeringAbility.GetSpriteIcon();
            }
            else if (Origin != null)
            {
                return Origin.GetSpriteIcon();
            }
            return SpriteKey.Empty;
        }

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            AttackData.GetString(this, owner != null ? owner : Owner, stringEffects);
            return stringEffects;
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }
        #endregion

        #region IIconInfo

        /// <summary>
        /// Formats the attack data's description for this attack and the given owner and context.
        /// </summary>
        public string GetString(StringEffects stringEffects, GameObject owner, StatusEffectContext context, StatBlockUtils.StringKeyColors color)
        {
            return AttackData.GetString(this, owner, stringEffects, context, color);
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }
        #endregion
    }
}
