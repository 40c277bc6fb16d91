/*
 * Keeps an AI character at a waypoint named by the state's params for as long as the params and
 * waypoint allow. OnEnter resolves the waypoint, works out the stay time, occupies the waypoint,
 * snaps into place and freezes the mover. OnFirstUpdate starts the waypoint's ambient animation
 * and handles fade-out waypoints. Each Update counts the stay down for patrol and townie points,
 * plays out an ambient exit animation before finishing, idles while a conversation reported by the
 * AI controller is active, and keeps facing and model offset aligned with the waypoint. OnExit
 * releases the waypoint, unsubscribes the callbacks and undoes the visual offsets.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
    public class UseWaypointState : AIState
    {
        /// <summary>
        /// Starts true and becomes false only when a rig-compatible ambient animation is set up in
        /// InitializeAnimation; it returns to true when the exit countdown in Update runs out, and
        /// IsReadyForExit reports it.
        /// </summary>
        private bool m_isReadyToExit = true;
        private Waypoint m_waypoint = null;
        private AnimationController m_animController = null;
        private AIController m_aiController = null;
        private Mover m_mover = null;

        /// <summary>
        /// Set by InitializeUseTime; only patrol points count m_timeRemaining down in Update, all
        /// other points stay until PrepareForExit or another caller ends the state.
        /// </summary>
        private bool m_isPatrolPoint = false;
        private bool m_isTowniePoint = false;
        private bool m_startMidAnimation = false;

        /// <summary>
        /// Stay countdown for patrol points, starting at the waypoint's PauseTime minus any
        /// schedule use time already spent; it stays 0 for other points.
        /// </summary>
        private float m_timeRemaining = 0.0f;
        /// <summary>
        /// Length of the ambient exit animation, counted down in Update after PrepareForExit; while
        /// positive it also makes further PrepareForExit calls return early.
        /// </summary>
        private float m_timeToExit = 0.0f;

        /// <summary>
        /// False until InitializeAnimation either starts an animation or decides none applies;
        /// Update retries InitializeAnimation each frame while it is false.
        /// </summary>
        private bool m_hasStartedAnimation = false;

        private GameObject m_conversationFaceObject = null;
        private FlowChartPlayer m_activeConversation = null;

        private bool m_hasSearchedForSkeleton = false;
        private Transform m_skeleton = null;

        /// <summary>
        /// Created once in the constructor and reused, so OnEnter and OnExit hand the same delegate
        /// instances to Subscribe and Unsubscribe.
        /// </summary>
        private readonly System.Action<GameObject, int> m_triggerScript;
        private readonly System.Action<int> m_onConversationAnimation;
        private readonly System.Action<FlowChartPlayer, GameObject> m_onConversationPause;

        public UseWaypointState()
        {
            m_triggerScript = TriggerScript;
            m_onConversationAnimation = OnConversationAnimation;
            m_onConversationPause = OnConversationPause;
        }

        /// <summary>
        /// Lazy, one-time lookup per Reset: first a direct child of Owner named "ModelVisuals",
        /// then GameUtilities.FindSkeletonTransform. The searched flag is set before looking, so a
        /// null result is also cached and not searched again.
        /// </summary>
        private Transform Skeleton
        {
            get
            {
                if (!m_hasSearchedForSkeleton)
                {
                    m_hasSearchedForSkeleton = true;
                    m_skeleton = Owner.transform.Find("ModelVisuals");

                    if (m_skeleton == null)
                    {
                        m_skeleton = GameUtilities.FindSkeletonTransform(Owner);
                    }
                }

                return m_skeleton;
            }
        }

        /// <summary>
        /// Seconds spent at the waypoint so far, e.g. PauseTime 10 with 3 remaining gives 7. For
        /// non-patrol points m_timeRemaining stays 0, so this returns the full PauseTime.
        /// </summary>
        public float UseTime
        {
            get { return m_waypoint.PauseTime - m_timeRemaining; }
        }

        /// <summary>
        /// Returns every field to its start value so the instance can be reused for another
        /// waypoint; the skeleton lookup is redone for the next owner.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_waypoint = null;
            m_animController = null;
            m_aiController = null;
            m_mover = null;

            m_isPatrolPoint = false;
            m_isTowniePoint = false;
            m_startMidAnimation = false;

            m_timeRemaining = 0.0f;
            m_timeToExit = 0.0f;
            m_isReadyToExit = true;

            m_hasStartedAnimation = false;

            m_conversationFaceObject = null;
            m_activeConversation = null;

            m_hasSearchedForSkeleton = false;
            m_skeleton = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Components are fetched first because InitializeUseTime calls BeginCooldown on
            // m_aiController.
            m_aiController = Owner.GetComponent<AIController>();
            m_animController = Owner.GetComponent<AnimationController>();
            m_mover = Owner.GetComponent<Mover>();

            GameObject waypointObject = m_params.GetTargetObject();

            if (waypointObject != null)
            {
                m_waypoint = waypointObject.GetComponent<Waypoint>();
            }

            // Without a Waypoint component the state finishes at once; OnExit checks m_waypoint
            // and then does nothing.
            if (m_waypoint == null)
            {
                m_isStateFinished = true;
                return;
            }

            // Runs before the subscriptions and Occupy, so a stay that has already used up its
            // time returns below without claiming the waypoint.
            InitializeUseTime();

            if (m_isStateFinished)
            {
                // abort - we can't stay here any more
                return;
            }

            if (m_animController)
            {
                m_animController.OnEventTriggerScript.Subscribe(m_triggerScript);
            }

            if (m_aiController)
            {
                m_aiController.OnConversationAnimation.Subscribe(m_onConversationAnimation);
                m_aiController.OnConversationPauseState.Subscribe(m_onConversationPause);
            }

            if (m_mover)
            {
                m_mover.TargetWaypoint = waypointObject;
            }

            m_waypoint.Occupy();
            // Must follow InitializeUseTime, which sets m_isPatrolPoint and m_timeRemaining that
            // decide whether the snap happens.
            SnapToWaypointPosition();

            if (m_animController != null)
            {
                // Drops the current animation before OnFirstUpdate adds the waypoint's ambient
                // animation.
                m_animController.ClearCurrentAnimation();
            }
        }

        public override void OnExit()
        {
            // Nothing was set up when no waypoint was resolved in OnEnter.
            if (m_waypoint == null)
            {
                return;
            }

            m_waypoint.ClearOccupied();
            if (m_animController != null)
            {
                m_animController.OnEventTriggerScript.Unsubscribe(m_triggerScript);

                if (!DataReference.IsNullOrEmpty(m_waypoint.AmbientAnimation))
                {
                    // Removes the ambient animation that InitializeAnimation added.
                    m_animController.RemoveAmbientAnimation(m_waypoint.AmbientAnimation.Data);
                }

                if (m_waypoint.MeshPoint != null)
                {
                    Transform rig = Skeleton;
                    if (rig != null)
                    {
                        // Update offsets the rig to the waypoint's MeshPoint; zeroing its local
                        // position puts the model back on the character's origin.
                        rig.localPosition = Vector3.zero;
                    }
                }

                if (m_aiController.Faction.SelectionCircle != null)
                {
                    MatchTransform matchCircle = m_aiController.Faction.SelectionCircle.GetComponentUnlikely<MatchTransform>();
                    if (matchCircle != null)
                    {
                        // InitializeAnimation made the selection circle follow the rig through
                        // MatchTransform; Clear detaches it.
                        matchCircle.Clear();
                    }
                }

                m_animController.DialogueVariation = 0;
            }

            // Update mirrors the waypoint's talking flag onto the animation controller for Meeting
            // waypoints, so both are switched off here.
            if (m_waypoint.InteractionType == Waypoint.WaypointInteractionType.Meeting)
            {
                if (m_waypoint.IsTalking)
                {
                    m_waypoint.IsTalking = false;
                }

                if (m_animController != null && m_animController.IsTalking)
                {
                    m_animController.IsTalking = false;
                }
            }

            if (m_aiController != null)
            {
                m_aiController.OnConversationAnimation.Unsubscribe(m_onConversationAnimation);
                m_aiController.OnConversationPauseState.Unsubscribe(m_onConversationPause);
                // Restores stealth detection that InitializeAnimation may have turned off through
                // the animation data's DisableStealthDetection.
                m_aiController.DetectsStealthedCharacters = true;

                if (m_waypoint.InteractionType == Waypoint.WaypointInteractionType.FadeOut)
                {
                    //hack. fade out while on a waypoint does not save facing after fading back in
                    Vector2 waypointFacing = m_waypoint.transform.forward.ToVector2();
                    m_aiController.transform.rotation = Quaternion.LookRotation(waypointFacing.ToVector3());

                    Mover mover = m_aiController.Mover;
                    if (mover != null)
                    {
                        // Moves the character to the nearest unoccupied nav mesh spot within 10
                        // units of the waypoint, after turning it to the waypoint's forward
                        // flattened to the ground plane.
                        Vector3 freeLocation = NavMeshUtility.NearestUnoccupiedLocation(m_waypoint.transform.position, 10.0f, mover);
                        m_aiController.transform.position = freeLocation;
                    }
                }
            }
        }

        public override void OnFirstUpdate()
        {
            // First attempt to start the ambient animation; if it does not take, Update retries.
            InitializeAnimation();

            if (m_waypoint != null 
                && m_waypoint.InteractionType == Waypoint.WaypointInteractionType.FadeOut)
            {
                //non-towne only
                //patrol state should take care of townie fading
                if (m_aiController.AITownieSchedule != null)
                {
                    //this should only be patrol state using waypoints as destinations
                    AlphaControl.HandleFadeOutBehavior(Owner, AlphaControl.FadeOutBehavior.Deactivate);
                }
                else
                {
                    // Non-townie owners use the fade-out behaviour configured on the waypoint.
                    AlphaControl.HandleFadeOutBehavior(Owner, m_waypoint.OnFadeOut);
                }
            }
        }

        public override void Update()
        {
            if (!m_hasStartedAnimation)
            {
                // Retries each frame until AddAmbientAnimation accepts the animation or
                // InitializeAnimation decides none applies.
                InitializeAnimation();
            }

            //onFadeOut handled in OnFirstUpdate, fade out all else
            if (m_waypoint.InteractionType == Waypoint.WaypointInteractionType.FadeOut
                && !m_isPatrolPoint)
            {
                // For FadeOut waypoints that are not patrol points nothing below runs: no
                // countdown, facing, talking sync or mesh offset.
                return;
            }

            if (m_waypoint.InteractionType == Waypoint.WaypointInteractionType.Meeting && m_animController != null && m_animController.IsInitialized
                && m_animController.IsTalking != m_waypoint.IsTalking)
            {
                // Copies the waypoint's talking flag onto the animation controller once it is
                // initialized, only when the two differ.
                m_animController.IsTalking = m_waypoint.IsTalking;
            }

            if (m_activeConversation != null)
            {
                // While the conversation set by OnConversationPause is running, the character only
                // faces the conversation object and the stay countdown is paused.
                if (ConversationManager.Instance.IsConversationActive(m_activeConversation))
                {
                    if (m_conversationFaceObject)
                    {
                        m_aiController.FaceTarget(m_conversationFaceObject);
                    }

                    return; //don't do anything, in a conversation        
                }
                else
                {
                    // The conversation has ended: forget it and return to the default dialogue
                    // variation before the normal logic below runs.
                    m_activeConversation = null;
                    m_conversationFaceObject = null;

                    if (m_animController != null)
                    {
                        m_animController.DialogueVariation = 0;
                    }
                }
            }

            // Patrol countdown, e.g. PauseTime 5 reaches 0 after about 5 seconds and calls
            // PrepareForExit. Once m_timeRemaining is at or below 0 this branch is skipped, and
            // later frames run the exit countdown in the else branch.
            if (m_isPatrolPoint && m_timeRemaining > 0.0f)
            {
                m_timeRemaining -= Time.deltaTime;

                if (m_timeRemaining <= 0.0f)
                {
                    PrepareForExit();
                }
            }
            else if (!m_isReadyToExit && m_timeToExit > 0.0f)
            {
                // Exit animation countdown started by PrepareForExit; the return below skips
                // facing and mesh offset while the exit animation plays.
                m_timeToExit -= Time.deltaTime;

                if (m_timeToExit <= 0.0f)
                {
                    // Both flags are set together so IsReadyForExit agrees with the state having
                    // finished.
                    m_isReadyToExit = true;
                    m_isStateFinished = true;
                }

                return;
            }

            if (m_waypoint.OrientOnArrival)
            {
                // Turns the character to the waypoint's forward every frame rather than only on
                // arrival.
                m_aiController.FaceDirection(m_waypoint.transform.forward);
            }

            if (m_waypoint.MeshPoint != null)
            {
                Transform rig = Skeleton;
                if (rig != null)
                {
                    // Converts the MeshPoint's world position into the owner's local space and
                    // moves only the rig there, so the model sits on the mesh point while the
                    // character root stays where it is.
                    rig.localPosition = Owner.transform.InverseTransformPoint(m_waypoint.MeshPoint.position);
                }
            }
        }

        /// <summary>
        /// FadeOut waypoints always ask for alpha 0; FadeIn waypoints do so only for townie points;
        /// any other case uses the base state's alpha.
        /// </summary>
        public override float GetDesiredAlpha()
        {
            //non-towne only
            //patrol state should take care of townie fading
            if (m_waypoint != null
                && (m_waypoint.InteractionType == Waypoint.WaypointInteractionType.FadeOut
                    || (m_isTowniePoint && m_waypoint.InteractionType == Waypoint.WaypointInteractionType.FadeIn)))
            {
                return (0.0f);
            }

            return (base.GetDesiredAlpha());
        }

        public override Waypoint GetCurrentWaypoint()
        {
            return m_waypoint;
        }

        public override bool IsReadyForExit()
        {
            return m_isReadyToExit;
        }

        public override void PrepareForExit()
        {
            // An exit animation is already counting down, so repeated calls are ignored.
            if (m_timeToExit > 0)
            {
                return;
            }

            // An exit animation is played only if an ambient animation was actually set up
            // (m_isReadyToExit is false) and the waypoint has one; its ExitTime becomes the
            // countdown.
            if (m_waypoint != null && !m_isReadyToExit && !m_waypoint.AmbientAnimation.IsEmpty())
            {
                m_timeToExit = m_waypoint.AmbientAnimation.ExitTime;

                if (m_timeToExit > 0.0f)
                {
                    if (m_animController != null)
                    {
                        // Update counts m_timeToExit down while the AmbientExit trigger plays,
                        // then finishes the state.
                        m_animController.PlayTrigger(AnimationController.AnimationTrigger.AmbientExit);
                    }
                    return;
                }
            }

            // No exit animation applies, or its ExitTime is 0 or less, so the state finishes
            // immediately.
            m_isStateFinished = true;
        }

        /// <summary>
        /// Animation script events 1 to 3 run OnAnimEvent1 to OnAnimEvent3 on the waypoint's
        /// ScriptEvent, looked up again on each call; any other index, including 0, runs
        /// OnAnimEvent1.
        /// </summary>
        protected void TriggerScript(GameObject sender, int index)
        {
            if (m_waypoint == null)
            {
                return;
            }

            ScriptEvent script = m_waypoint.GetComponent<ScriptEvent>();
            if (script)
            {
                switch (index)
                {
                    case 1:
                        script.ExecuteScript(ScriptEvent.ScriptEvents.OnAnimEvent1);
                        break;
                    case 2:
                        script.ExecuteScript(ScriptEvent.ScriptEvents.OnAnimEvent2);
                        break;
                    case 3:
                        script.ExecuteScript(ScriptEvent.ScriptEvents.OnAnimEvent3);
                        break;
                    default:
                        script.ExecuteScript(ScriptEvent.ScriptEvents.OnAnimEvent1);
                        break;
                }
            }
        }

        private void InitializeUseTime()
        {
            // Townie schedule params mark a townie point; patrol params may ask for a cooldown and
            // for stay time to be counted.
            TownieScheduleParams schedParams = m_params as TownieScheduleParams;
            m_isTowniePoint = (schedParams != null);

            PatrolParams packParams = m_params as PatrolParams;
            // A NodeID of 0 or more names the decision tree node at which the AI begins its
            // cooldown.
            if (packParams != null && 
                packParams.NodeID >= 0)
            {
                //this will be a cooldown node that we're to enter a cooldown mode at.
                m_aiController.BeginCooldown(packParams.DecisionTreeID, packParams.NodeID);
            }

            //This is saying our params are for a patrol state that is exiting onto a new destination
            //and should potentially have partial patrol time to walk to destination anim.
            if (packParams != null)
            {
                // Patrol params start the ambient animation part-way when already on the
                // destination; townie params do so when some use time has already been spent.
                m_startMidAnimation = packParams.IsOnDestination;
            }
            else if (schedParams != null)
            {
                m_startMidAnimation = schedParams.UseTime > 0;
            }

            // Only waypoints that chain to a next waypoint, townie points, or patrol params that
            // ask to pop when complete get a timed stay; other points have no countdown.
            if (m_waypoint.NextWaypoint != null || m_isTowniePoint || (packParams != null && packParams.ShouldPopWhenComplete))
            {
                m_isPatrolPoint = true;

                m_timeRemaining = m_waypoint.PauseTime;

                if (m_isTowniePoint)
                {
                    if (schedParams.UseTime > 0.0f)
                    {
                        // Schedule time already used is subtracted, e.g. PauseTime 30 and UseTime
                        // 12 leave 18 seconds; UseTime 30 or more leaves 0 or less and the state
                        // finishes at once.
                        m_timeRemaining -= schedParams.UseTime;
                    }
                }

                if (m_timeRemaining <= 0.0f)
                {
                    m_isStateFinished = true;
                    return;
                }
            }
        }

        private void SnapToWaypointPosition()
        {
            // Snaps at every non-patrol point, and at patrol points only while stay time remains.
            if (!m_isPatrolPoint || m_timeRemaining > 0.0f)
            {
                //usually we'll just want to help the AI sit down and not get in the way
                Mover mover = Owner.GetComponent<Mover>();
                if (mover != null)
                {
                    // The character is placed on the waypoint only if the waypoint allows snapping
                    // and PositionOverlaps reports no overlap at that spot; the mover is stopped
                    // and disabled in either case.
                    if (m_waypoint.SnapToPosition && !mover.PositionOverlaps(m_waypoint.transform.position, mover, false))
                    {
                        Owner.transform.position = m_waypoint.transform.position;
                    }
                    mover.Stop();
                    mover.enabled = false;
                }
            }
        }

        private void InitializeAnimation()
        {
            AmbientAnimationGameData gameData = m_waypoint.AmbientAnimation.Data;
            // Without ambient data or a controller name the current animation is kept, counted as
            // started, and m_isReadyToExit stays true so exit needs no exit animation.
            if (DataObject.IsNullOrEmpty(gameData) || string.IsNullOrEmpty(gameData.Controller))
            {
                //just use current animation, if possible
                m_hasStartedAnimation = true;
                return;
            }

            CharacterStats stats = Owner.GetComponent<CharacterStats>();
            if (stats == null)
            {
                m_hasStartedAnimation = true;
                return;
            }

            // Either test is enough: a kith animation on a kith race, or a creature rig matching
            // the animation's ValidCreatureRig.
            bool validRigType = false;
            if (gameData.KithAnimation && stats.RaceData.IsKith)
            {
                validRigType = true;
            }

            if (!DataObject.IsNullOrEmpty(gameData.ValidCreatureRig) && gameData.ValidCreatureRig == stats.CreatureType.RigType)
            {
                validRigType = true;
            }

            if (validRigType)
            {
                if (m_animController != null)
                {
                    // A false result leaves m_hasStartedAnimation unset so Update calls this again
                    // on later frames.
                    m_hasStartedAnimation = m_animController.AddAmbientAnimation(gameData, m_startMidAnimation);
                }
                else
                {
                    m_hasStartedAnimation = true;
                }

                SelectionCircle circle = m_aiController.Faction.SelectionCircle;
                if (circle != null)
                {
                    Transform rig = Skeleton;
                    if (rig != null)
                    {
                        // The selection circle follows the rig's local position but not its
                        // rotation, so it moves with the MeshPoint offset set in Update.
                        MatchTransform matchTransform = circle.gameObject.GetOrAddComponent<MatchTransform>();
                        matchTransform.DesiredTransform = rig.transform;
                        matchTransform.UseLocal = true;
                        matchTransform.IgnoreRotation = true;
                    }
                }

                // From here exit goes through PrepareForExit, which can play the ambient exit
                // animation before IsReadyForExit returns true.
                m_isReadyToExit = false;
            }
            else
            {
                m_hasStartedAnimation = true;
            }

            if (m_aiController)
            {
                // Stealth detection follows the animation data; OnExit sets it back to true.
                m_aiController.DetectsStealthedCharacters = !gameData.DisableStealthDetection;
            }

            // Cleared after the first pass, so a retry from Update passes false to
            // AddAmbientAnimation.
            m_startMidAnimation = false;

            return;
        }

        private void OnConversationAnimation(int variation)
        {
            if (m_animController)
            {
                // The dialogue variation stays in effect until Update sees the conversation end or
                // OnExit runs.
                m_animController.DialogueVariation = variation;
            }
        }

        private void OnConversationPause(FlowChartPlayer conversation, GameObject conversationFaceObject)
        {
            // Update checks this conversation every frame and holds the character until
            // ConversationManager reports it no longer active.
            m_activeConversation = conversation;
            m_conversationFaceObject = conversationFaceObject;
        }
    }
}
