/*
 * Makes the AI behaviours and actions the game pushes onto characters. Each kind of behaviour is
 * the behaviour data of that AIBehaviorType (the first one loaded); allocating it makes a fresh
 * behaviour from the AI manager and fills in its parameters (the parameter object itself is made
 * by CreateAIParams, from the AIParamsType its data names). Actions are plain objects set up for
 * their owner and target.
 */
using System;
using System.Collections.Generic;
using Game.AI;
using Game.GameData;
using Onyx;
using UnityEngine;
using Action = Game.AI.Action;

namespace Game
{
    /// <summary>
    /// Builds the AI behaviours and actions that are handed to characters. A behaviour kind is
    /// looked up by AIBehaviorType among the AI manager's loaded behaviour data, and the first
    /// match is cached in s_dataByType. The manager allocates the behaviour from that data.
    /// CreateAIParams chooses the behaviour's parameter class from the data's AIParamsType. The
    /// typed Allocate overload then fills those parameters through a setup delegate, but only when
    /// they are of the class it expects. Preparing-to-act behaviours that are made without an owner
    /// get one when they are entered, through a handler the static constructor hooks to
    /// AIBehavior.OnBehaviorEnter. Actions are new objects initialised for an owner and target, and
    /// FreeAction resets them.
    /// </summary>
    public class AIBehaviorManager
    {
        /// <summary>Why a character is preparing to act: to help an ally, or against a target it prefers.</summary>
        public enum PreparingToActType { None, HelpRequest, PreferredTarget }

        /// <summary>What a character does when it has nothing else to do.</summary>
        public enum DefaultAIBehaviorType { Idle, Pet, Follow, Schedule, TownieSchedule }

        /// <summary>
        /// Cache from behaviour type to its data, filled lazily by GetData. Only successful
        /// look-ups are stored, so a type with no matching data is searched for again on every
        /// request.
        /// </summary>
        private static readonly Dictionary<AIBehaviorType, AIBehaviorData> s_dataByType = new Dictionary<AIBehaviorType, AIBehaviorData>();

        /// <summary>
        /// Runs once, before the class is first used, so the owner handler is attached before any
        /// behaviour from this class can be entered.
        /// </summary>
        static AIBehaviorManager()
        {
            // Subscribing here means every behaviour entered afterwards passes through
            // SetPreparingToActOwner, including behaviours not made by this class; the handler
            // ignores those without PreparingToActParams.
            AIBehavior.OnBehaviorEnter += SetPreparingToActOwner;
        }

        /// <summary>
        /// The preferred-target and help-request allocators are not told whom the behaviour is for: it is the character
        /// that starts it.
        /// </summary>
        private static void SetPreparingToActOwner(AIBehavior behavior)
        {
            // The as-cast yields null for every other parameter class, which makes the handler a
            // no-op for them.
            PreparingToActParams parameters = behavior.AIParams as PreparingToActParams;
            // An owner that is already set is kept. For example,
            // AllocatePreparingToActBehaviorWithForcedAction sets Owner itself and is left alone,
            // while the help-request and preferred-target allocators leave it null for this line
            // to fill.
            if (parameters != null && parameters.Owner == null && behavior.Owner != null)
            {
                // Takes the AIController on the entering behaviour's owner; if that object has
                // none, Owner stays null.
                parameters.Owner = behavior.Owner.GetComponent<AIController>();
            }
        }

        /// <summary>
        /// Returns the behaviour data for a type, or null when no loaded data has an
        /// AIBehaviorDataComponent of that type.
        /// </summary>
        private static AIBehaviorData GetData(AIBehaviorType type)
        {
            AIBehaviorData data;
            // A cached entry that has become null (for example, a destroyed engine object
            // comparing equal to null) is not trusted; the search below runs again and overwrites
            // it.
            if (s_dataByType.TryGetValue(type, out data) && data != null) return data;
            // Linear scan over all loaded behaviour data. When several entries share a type, the
            // first one in the manager's order wins and is cached.
            foreach (AIBehaviorData candidate in ResourceManager.AIManager.GetAllAIBehaviorData())
            {
                // Data whose component is missing or of another class is skipped rather than
                // treated as an error.
                AIBehaviorDataComponent component = candidate.Component as AIBehaviorDataComponent;
                if (component != null && component.BehaviorType == type)
                {
                    s_dataByType[type] = candidate;
                    return candidate;
                }
            }
            return null;
        }

        private static AIBehavior Allocate(AIBehaviorType type)
        {
            // GetData may return null here; whatever the manager does with null data decides the
            // result.
            return ResourceManager.AIManager.AllocateAIBehavior(GetData(type));
        }

        /// <summary>
        /// Shared path for allocators that need parameters. It allocates the behaviour and runs
        /// setup on its parameters when they are a T.
        /// </summary>
        private static AIBehavior Allocate<T>(AIBehaviorType type, Action<T> setup) where T : AIParams
        {
            AIBehavior behavior = Allocate(type);
            // If the data names a different AIParamsType, or CreateAIParams fell to its default,
            // the cast gives null.
            T parameters = behavior.AIParams as T;
            // In that case setup is skipped and the behaviour is still returned with unfilled
            // parameters, so callers get no sign that their arguments were dropped.
            if (parameters != null) setup(parameters);
            return behavior;
        }

        /// <summary>Gives a newly made behaviour the parameter object its data asks for.</summary>
        public static void CreateAIParams(AIBehavior behavior)
        {
            // Reads the parameter kind from the behaviour's data component; a behaviour without
            // data, or with a component of another class, gets no new parameters.
            AIBehaviorDataComponent component = behavior.AIBehaviorData != null ? behavior.AIBehaviorData.Component as AIBehaviorDataComponent : null;
            // Returning early leaves behaviour.AIParams as it was, possibly null.
            if (component == null) return;
            // Each AIParamsType maps to one parameter class. The typed allocators below rely on
            // this mapping: AllocateEmergeBehavior, for example, only fills anything if the Emerge
            // data names AIParamsType.Emerge, which produces EmergeParams.
            switch (component.AIParamsType)
            {
                case AIParamsType.Position: behavior.AIParams = new AIPositionRadiusParams(); break;
                case AIParamsType.GameObject: behavior.AIParams = new AIGameObjectParams(); break;
                case AIParamsType.PositionRadius: behavior.AIParams = new AIPositionRadiusParams(); break;
                case AIParamsType.GameObjectRadius: behavior.AIParams = new AIGameObjectRadiusParams(); break;
                case AIParamsType.PreparingToAct: behavior.AIParams = new PreparingToActParams(); break;
                case AIParamsType.Action: behavior.AIParams = new ActionParams(); break;
                case AIParamsType.Timer: behavior.AIParams = new TimerParams(); break;
                case AIParamsType.UseObject: behavior.AIParams = new UseObjectParams(); break;
                case AIParamsType.Investigate: behavior.AIParams = new InvestigateParams(); break;
                case AIParamsType.PushedBack: behavior.AIParams = new PushedBackParams(); break;
                case AIParamsType.UsableWithPartyMarkers: behavior.AIParams = new UsableWithPartyMarkersParams(); break;
                case AIParamsType.WaitForDialogueToEnd: behavior.AIParams = new DialogueParams(); break;
                case AIParamsType.WaitForClearPath: behavior.AIParams = new WaitForClearPathParams(); break;
                case AIParamsType.Flee: behavior.AIParams = new FleeParams(); break;
                case AIParamsType.Move: behavior.AIParams = new MoveParams(); break;
                case AIParamsType.Emerge: behavior.AIParams = new EmergeParams(); break;
                case AIParamsType.Grabbed: behavior.AIParams = new GrabbedParams(); break;
                case AIParamsType.StatusEffect: behavior.AIParams = new StatusEffectInstanceParams(); break;
                case AIParamsType.Cower: behavior.AIParams = new CowerParams(); break;
                case AIParamsType.TownieSchedule: behavior.AIParams = new TownieScheduleParams(); break;
                case AIParamsType.FleeCombat: behavior.AIParams = new FleeCombatParams(); break;
                case AIParamsType.Patrol: behavior.AIParams = new PatrolParams(); break;
                case AIParamsType.WaitDuration: behavior.AIParams = new WaitDurationParams(); break;
                case AIParamsType.FollowSchedule: behavior.AIParams = new FollowScheduleParams(); break;
                case AIParamsType.Jump: behavior.AIParams = new JumpParams(); break;
                case AIParamsType.Terrified: behavior.AIParams = new TerrifiedParams(); break;
                case AIParamsType.Pursue: behavior.AIParams = new PursueParams(); break;
                // Any unlisted kind gets the base AIParams, which matches none of the typed
                // setups.
                default: behavior.AIParams = new AIParams(); break;
            }
        }

        /// <summary>
        /// Maps the idle-time behaviour choice to a behaviour type; both schedule kinds share the
        /// Patrol behaviour.
        /// </summary>
        public static AIBehavior AllocateAIBehavior(DefaultAIBehaviorType type)
        {
            switch (type)
            {
                case DefaultAIBehaviorType.Pet: return Allocate(AIBehaviorType.Pet);
                case DefaultAIBehaviorType.Follow: return Allocate(AIBehaviorType.Pet);
                case DefaultAIBehaviorType.Schedule:
                case DefaultAIBehaviorType.TownieSchedule: return Allocate(AIBehaviorType.Patrol);
                // Idle, and any value not listed, falls back to the Idle behaviour.
                default: return Allocate(AIBehaviorType.Idle);
            }
        }

        public static AIBehavior AllocateIdleBehavior() { return Allocate(AIBehaviorType.Idle); }
        public static AIBehavior AllocateCinematicIdleBehavior() { return Allocate(AIBehaviorType.CinematicIdle); }
        public static AIBehavior AllocateCowerBehavior() { return Allocate(AIBehaviorType.Flee); }
        public static AIBehavior AllocateDeadBehavior() { return Allocate(AIBehaviorType.Dead); }
        public static AIBehavior AllocateUnconsciousBehavior() { return Allocate(AIBehaviorType.Unconscious); }
        public static AIBehavior AllocateStandupBehavior() { return Allocate(AIBehaviorType.Standup); }
        public static AIBehavior AllocateWaitForEngagementToEndBehavior() { return Allocate(AIBehaviorType.WaitForEngagementToEnd); }
        public static AIBehavior AllocateHitReactBehavior(HitReactType interruptType) { return Allocate(AIBehaviorType.HitReact); }

        /// <summary>
        /// Status-effect behaviours carry the effect instance that caused them in
        /// StatusEffectInstanceParams.
        /// </summary>
        private static AIBehavior AllocateStatusEffectBehavior(AIBehaviorType type, StatusEffectInstance instance)
        {
            // The lambda captures instance, so the effect is attached when setup runs inside
            // Allocate, after the parameters exist.
            return Allocate<StatusEffectInstanceParams>(type, p => p.AddStatusEffect(instance));
        }

        public static AIBehavior AllocateStunnedBehavior(StatusEffectInstance instance) { return AllocateStatusEffectBehavior(AIBehaviorType.Stunned, instance); }
        public static AIBehavior AllocateKnockedDownBehavior(StatusEffectInstance instance) { return AllocateStatusEffectBehavior(AIBehaviorType.KnockedDown, instance); }
        public static AIBehavior AllocateLaunchedBehavior(StatusEffectInstance instance) { return AllocateStatusEffectBehavior(AIBehaviorType.Launched, instance); }
        public static AIBehavior AllocateParalyzedBehavior(StatusEffectInstance instance) { return AllocateStatusEffectBehavior(AIBehaviorType.Paralyzed, instance); }

        public static AIBehavior AllocateTerrifiedBehavior(StatusEffectInstance instance, GameObject owner)
        {
            // HomePosition is a snapshot of owner's position at allocation time. Owner must be
            // non-null whenever the parameters are TerrifiedParams, because setup reads its
            // transform.
            return Allocate<TerrifiedParams>(AIBehaviorType.Terrified, p => { p.AddStatusEffect(instance); p.HomePosition = owner.transform.position; });
        }

        public static AIBehavior AllocateEmergeBehavior(int animVariation)
        {
            return Allocate<EmergeParams>(AIBehaviorType.Emerge, p => p.AnimVariation = animVariation);
        }

        public static AIBehavior AllocateGrabbedBehavior(AttackGrapple attack)
        {
            return Allocate<GrabbedParams>(AIBehaviorType.Grabbed, p => p.Attack = attack);
        }

        public static AIBehavior AllocateJumpBehavior(Vector3 start, Vector3 end, int animationVariation)
        {
            return Allocate<JumpParams>(AIBehaviorType.Jump, p => { p.StartPosition = start; p.EndPosition = end; p.AnimationVariation = animationVariation; });
        }

        public static AIBehavior AllocatePushedBackBehavior(Vector3 start, Vector3 direction, float distance, float speed, bool lockOrientation, bool orientBackwards)
        {
            return Allocate<PushedBackParams>(AIBehaviorType.PushedBack, p =>
            {
                p.StartPosition = start; p.Direction = direction; p.Distance = distance; p.Speed = speed;
                p.LockOrientation = lockOrientation; p.OrientBackwards = orientBackwards;
            });
        }

        /// <summary>
        /// The flee target is the guard's position when a guard is given, otherwise the fleer's own
        /// position.
        /// </summary>
        public static AIBehavior AllocateFleeToGuardBehavior(GameObject enemy, Vector3 combatPosition, AIController fleer, Faction guard)
        {
            return Allocate<FleeParams>(AIBehaviorType.Flee, p =>
            {
                p.Enemy = enemy; p.LastSeenEnemyPosition = combatPosition; p.Guard = guard;
                // Fleer is only read when guard is null, so it must be non-null in that case.
                p.Position = guard != null ? guard.transform.position : fleer.transform.position;
            });
        }

        public static AIBehavior AllocateFleeToWaypointBehavior(GameObject enemy, Vector3 combatPosition, Waypoint waypoint)
        {
            return Allocate<FleeParams>(AIBehaviorType.Flee, p =>
            {
                p.Enemy = enemy; p.LastSeenEnemyPosition = combatPosition; p.Waypoint = waypoint;
                // With no waypoint, Position keeps whatever value a new FleeParams has.
                if (waypoint != null) p.Position = waypoint.transform.position;
            });
        }

        public static AIBehavior AllocateInvestigateBehavior(Vector3 position, Vector3 originalPosition, MovementType investigateMovement, MovementType returnMovement, float range, bool isHostile)
        {
            return Allocate<InvestigateParams>(AIBehaviorType.Investigate, p =>
            {
                p.InvestigatePosition = position; p.OriginalPosition = originalPosition; p.InvestigateMovementType = investigateMovement;
                p.ReturnMovementType = returnMovement; p.Range = range; p.IsHostile = isHostile;
            });
        }

        public static AIBehavior AllocateMoveBehavior(GameObject destination, float radius, MovementType movementType, bool showDestinationCircle)
        {
            return Allocate<MoveParams>(AIBehaviorType.Move, p =>
            {
                // With a null destination, TargetObject is null and Position becomes the world
                // origin.
                p.TargetObject = destination; p.Position = destination != null ? destination.transform.position : Vector3.zero;
                p.Radius = radius; p.MovementType = movementType; p.ShowDestinationCircle = showDestinationCircle;
            });
        }

        /// <summary>
        /// Point version: TargetObject is not set, so the move is to a fixed position.
        /// </summary>
        public static AIBehavior AllocateMoveBehavior(Vector3 destination, float radius, MovementType movementType, bool showDestinationCircle = false)
        {
            return Allocate<MoveParams>(AIBehaviorType.Move, p =>
            {
                p.Position = destination; p.Radius = radius; p.MovementType = movementType; p.ShowDestinationCircle = showDestinationCircle;
            });
        }

        public static AIBehavior AllocateMoveInCombatBehaviour(Vector3 destination, GameObject target, float radius, MovementType movementType, bool showDestinationCircle)
        {
            // Uses the in-combat move behaviour type; both a point and an optional target object
            // are stored.
            return Allocate<MoveParams>(AIBehaviorType.MoveToWaypointInCombat, p =>
            {
                p.Position = destination; p.TargetObject = target; p.Radius = radius; p.MovementType = movementType; p.ShowDestinationCircle = showDestinationCircle;
            });
        }

        public static AIBehavior AllocatePatrolBehavior(Waypoint waypoint, bool isOnDestination)
        {
            // IsOnDestination tells the patrol whether the character already stands at the given
            // waypoint.
            return Allocate<PatrolParams>(AIBehaviorType.Patrol, p => { p.CurrentWaypoint = waypoint; p.IsOnDestination = isOnDestination; });
        }

        public static AIBehavior AllocatePursueBehavior(GameObject target, float tetherDistance, float triggerDistance)
        {
            // Both distances are passed through unchanged for the pursue behaviour to interpret.
            return Allocate<PursueParams>(AIBehaviorType.Pursue, p => { p.Target = target; p.TetherDistance = tetherDistance; p.TriggerDistance = triggerDistance; });
        }

        public static AIBehavior AllocateUseObjectBehavior(Usable usable)
        {
            return Allocate<UseObjectParams>(AIBehaviorType.UseObject, p => p.SetUsable(usable));
        }

        public static AIBehavior AllocateWaitDurationBehavior(float duration, bool waitingToMove)
        {
            return Allocate<WaitDurationParams>(AIBehaviorType.WaitForSceneTransition, p => { p.WaitDuration = duration; p.WaitingToMove = waitingToMove; });
        }

        public static AIBehavior AllocateWaitForBlockingDoorBehavior(Door door, float maxWaitDuration)
        {
            // A door blocks the path here; MaxWaitDuration bounds how long the behaviour waits for
            // it.
            return Allocate<WaitForClearPathParams>(AIBehaviorType.WaitForClearPath, p => { p.BlockingDoor = door; p.MaxWaitDuration = maxWaitDuration; });
        }

        public static AIBehavior AllocateWaitForClearPathBehavior(Mover blocker, float proportionalSpeedDecrease = 0f, string name = null)
        {
            // Only the blocker and name are stored; name goes into the parameters' DebugMessage.
            return Allocate<WaitForClearPathParams>(AIBehaviorType.WaitForClearPath, p => { p.Blocker = blocker; p.DebugMessage = name; });
        }

        public static AIBehavior AllocateWaitForDialogueToEndBehavior(GameObject target, FlowChartPlayer conversation, bool restorePrevious, int conversationVariation)
        {
            return Allocate<DialogueParams>(AIBehaviorType.WaitForDialogueToEnd, p =>
            {
                p.Target = target; p.Conversation = conversation; p.FaceUser = restorePrevious; p.DesiredAnimation = conversationVariation;
            });
        }

        public static AIBehavior AllocateQueuedActionBehavior(Action action)
        {
            // The action to run is carried in ActionParams, where the CurrentAction extension in
            // AIParamsExtender can read it back.
            return Allocate<ActionParams>(AIBehaviorType.QueuedAction, p => p.CurrentAction = action);
        }

        public static AIBehavior AllocatePreparingToActBehaviorWithForcedAction(AIController owner, Action action, bool forceTarget, bool isAttackingParty = false)
        {
            return Allocate<PreparingToActParams>(AIBehaviorType.PreparingToAct, p =>
            {
                // ForcedAction and CurrentAction start as the same action, and the owner is set
                // here, so the enter handler leaves it unchanged.
                p.Owner = owner; p.ForcedAction = action; p.CurrentAction = action; p.IsAttackingParty = isAttackingParty;
                // The forced hostile target is the action target's Faction, set only when
                // forceTarget is true and the action has a target. If the target has no Faction,
                // it is null.
                if (forceTarget && action != null && action.GetTarget() != null) p.ForcedHostileTarget = action.GetTarget().GetComponent<Faction>();
            });
        }

        public static AIBehavior AllocatePreparingToActBehaviorWithHelpRequest(GameObject requestOrigin, bool isAttackingParty = false)
        {
            return Allocate<PreparingToActParams>(AIBehaviorType.PreparingToAct, p => { p.RequestHelpOrigin = requestOrigin; p.IsAttackingParty = isAttackingParty; });
        }

        public static AIBehavior AllocatePreparingToActBehaviorWithPreferredTarget(Faction target, bool isAttackingParty)
        {
            return Allocate<PreparingToActParams>(AIBehaviorType.PreparingToAct, p =>
            {
                // Setting ShouldContinueAttackOnForcedHostileTarget marks the preferred target as
                // one to keep attacking; the owner is filled in when the behaviour is entered.
                p.ForcedHostileTarget = target; p.ShouldContinueAttackOnForcedHostileTarget = true; p.IsAttackingParty = isAttackingParty;
            });
        }

        public static AIBehavior AllocatePreparingToActBehaviorWithPreferredTarget(GameObject target, bool isAttackingParty)
        {
            // A null target, or one without a Faction, forwards a null faction.
            return AllocatePreparingToActBehaviorWithPreferredTarget(target != null ? target.GetComponent<Faction>() : null, isAttackingParty);
        }

        public static AttackAction AllocateAttackAction(GameObject owner, GameObject target, bool isAutomatic)
        {
            // Actions are created with new on each call. Init binds owner and target, and the
            // type-specific settings are applied after it.
            AttackAction action = new AttackAction();
            action.Init(owner, target);
            action.IsAutomatic = isAutomatic;
            return action;
        }

        public static AttackDestructibleAction AllocateAttackDestructibleAction(GameObject owner, GameObject target)
        {
            AttackDestructibleAction action = new AttackDestructibleAction();
            action.Init(owner, target);
            return action;
        }

        public static CastAction AllocateCastAction(GameObject owner, GameObject target, GenericAbility ability, bool empower, float shapeAdjust)
        {
            CastAction action = new CastAction();
            action.Init(owner, target);
            action.SetAbility(ability, empower, shapeAdjust);
            return action;
        }

        /// <summary>
        /// Same as the overload above, but the cast aims at a world point instead of an object.
        /// </summary>
        public static CastAction AllocateCastAction(GameObject owner, Vector3 target, GenericAbility ability, bool empower, float shapeAdjust)
        {
            CastAction action = new CastAction();
            action.Init(owner, target);
            action.SetAbility(ability, empower, shapeAdjust);
            return action;
        }

        public static ConsumeItemAction AllocateConsumeItemAction(GameObject owner, GameObject target, GenericAbility ability, int animationVariation)
        {
            ConsumeItemAction action = new ConsumeItemAction();
            action.Init(owner, target);
            action.SetAbility(ability);
            // The animation variation is stored after the ability is set.
            action.AnimationVariation = animationVariation;
            return action;
        }

        public static GrappleAction AllocateGrappleAction(GameObject owner, GameObject target, GenericAbility ability)
        {
            GrappleAction action = new GrappleAction();
            action.Init(owner, target);
            action.SetAbility(ability);
            return action;
        }

        public static SwitchWeaponSetAction AllocateSwitchWeaponSetAction(GameObject owner, GameObject target, int weaponSetIndex)
        {
            SwitchWeaponSetAction action = new SwitchWeaponSetAction();
            action.Init(owner, target);
            // Records which weapon set to switch to; the meaning of the index lies with
            // SwitchWeaponSetAction.
            action.SetWeaponSetIndex(weaponSetIndex);
            return action;
        }

        public static UseObjectAction AllocateUseObjectAction(GameObject owner, GameObject target, GameObject useObject)
        {
            UseObjectAction action = new UseObjectAction();
            action.Init(owner, target);
            // The object to use is stored separately from the action's target.
            action.SetUseObject(useObject);
            return action;
        }

        /// <summary>Hands an action back once nothing uses it any more.</summary>
        public static void FreeAction(Action action)
        {
            // A null action is ignored; otherwise Reset clears it for later reuse or disposal by
            // the caller.
            if (action != null) action.Reset();
        }
    }
}
