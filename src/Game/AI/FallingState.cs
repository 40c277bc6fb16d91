/*
 * Moves the owner's visual skeleton along a ballistic arc, from wherever it sits back down to the
 * owner's root height. OnEnter caches components, finds the skeleton (the "ModelVisuals" child or
 * a fallback lookup), plans the arc in CalculateMovement and starts a looping reaction animation.
 * Update integrates gravity each frame until the skeleton reaches the root height. OnExit resets
 * the skeleton's local transform and clears reactions. m_launchVelocity is only read here, so its
 * upward speed comes from elsewhere, such as a subclass.
 */
using Game.GameData;

namespace Game.AI
{
    public class FallingState : Onyx.AIState
    {
        /// <summary>
        /// Gravity in units per second squared. CalculateMovement plans the arc with it and
        /// UpdatePosition integrates with it, so the planned flight time matches the simulated one.
        /// </summary>
        private float m_gravity = 20f;

        // These are the intrinsic acceleration-over-time variables.
        // We can change these to simulate smooth transitions to movement
        // between states:
        private UnityEngine.Vector3 m_velocity = UnityEngine.Vector3.zero;

        private AnimationController m_animationController = null;
        private AIController m_aiController = null;
        private Faction m_faction = null;
        private Mover m_mover = null;
        private UnityEngine.Transform m_skeleton = null;
        protected float m_launchVelocity;

        public FallingState()
        {
        }

        public override void Reset()
        {
            m_animationController = null;
            m_aiController = null;
            m_faction = null;
            m_mover = null;
            m_skeleton = null;
            m_velocity = UnityEngine.Vector3.zero;
            base.Reset();
        }

        /// <summary>
        /// Virtual so that subclasses can play a different reaction while reusing the same fall.
        /// </summary>
        public virtual ReactionType GetReactionType()
        {
            return ReactionType.Knockdown;
        }

        public override void OnEnter()
        {
            m_animationController = Owner.GetComponent<AnimationController>();
            m_aiController = Owner.GetComponent<AIController>();
            m_faction = Owner.GetComponent<Faction>();
            m_mover = Owner.GetComponent<Mover>();
            m_aiController.IsBusy = true;
            m_faction.HideUIInfo = false;
            m_mover.enabled = true;

            m_skeleton = Owner.transform.Find("ModelVisuals");
            if (m_skeleton == null)
            {
                m_skeleton = GameUtilities.FindSkeletonTransform(Owner);
            }

            if (m_skeleton != null)
            {
                // Rotation is cleared before the arc is planned, so the fall starts upright.
                m_skeleton.localRotation = UnityEngine.Quaternion.identity;
                CalculateMovement();
            }
            else
            {
                
                UIDebug.LogOnScreenWarning(GameUtilities.GetDebugName(Owner) + " does not have a proper skeleton; aborting falling state.", Owner, UIDebug.Department.Animation, 10.0f);
                // Without a skeleton there is nothing to move. The state ends at once, and
                // UpdatePosition does nothing while m_skeleton is null.
                m_isStateFinished = true;
            }

            // Trigger reaction animations.
            if (m_animationController)
            {
                m_animationController.PlayReaction(GetReactionType());
                // Looping keeps the reaction playing for the whole flight, whose length is set by
                // physics rather than by the clip.
                m_animationController.Loop = true;
            }
        }

        public override void OnExit()
        {
            m_aiController.IsBusy = false;
            m_faction.HideUIInfo = false;
            m_mover.enabled = true;
            if (m_skeleton != null)
            {
                m_skeleton.localPosition = UnityEngine.Vector3.zero;
                m_skeleton.localRotation = UnityEngine.Quaternion.identity;
                m_skeleton.localScale = UnityEngine.Vector3.one;
            }

            // Clear reaction params.
            if (m_animationController)
            {
                m_animationController.ClearReactions();
            }
        }

        public override void Update()
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (m_skeleton != null)
            {
                // apply gravity
                m_velocity.y += -m_gravity * UnityEngine.Time.deltaTime;
                // Explicit Euler step: velocity takes gravity first, then position moves by the
                // new velocity.
                m_skeleton.position += (m_velocity * UnityEngine.Time.deltaTime);

                UnityEngine.Vector3 position = m_skeleton.position;
                // Ends when the skeleton reaches or passes the root height. The overshoot is not
                // snapped here; OnExit zeroes the local position instead.
                if (position.y <= Owner.transform.position.y)
                {
                    m_isStateFinished = true;
                }
            }
        }

        /// <summary>
        /// Worked example with launch 10 and gravity 20: t0 = 0.5 s to the apex, and deltaZ = 5 -
        /// 2.5 = 2.5 is the apex height above the start. With the skeleton 0.5 above the root, z =
        /// 3. The drop then takes t1 = sqrt(6/20) ≈ 0.548 s, so the total flight is ≈ 1.048 s.
        /// </summary>
        public void CalculateMovement()
        {
            // Calculate the time of flight
            float t0 = m_launchVelocity / m_gravity;

            // Calculate the z displacement
            float deltaZ = ((m_launchVelocity * t0) + (0.5f * (-m_gravity) * t0 * t0));

            // Calculate impact time
            float stepHeight = m_skeleton.position.y - Owner.transform.position.y;
            float z = deltaZ + stepHeight;
            // A non-positive drop, such as a zero launch with the skeleton at or below the root,
            // gives no real fall time for the square root, so the state finishes instead.
            if (z <= 0.0f)
            {
                m_isStateFinished = true;
                return;
            }

            float t1 = UnityEngine.Mathf.Sqrt(2.0f * z / m_gravity);

            // set velocity
            float totalTime = t0 + t1;
            UnityEngine.Vector3 delta = Owner.transform.position - m_skeleton.position;
            // The full offset is spread over the whole flight, which sets the horizontal speed.
            // The y component is then replaced by the launch speed and later shaped by gravity.
            m_velocity = delta / totalTime;

            // apply launch vector
            m_velocity.y = m_launchVelocity;
        }
    }
}
