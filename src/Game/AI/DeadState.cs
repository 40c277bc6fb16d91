using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.AI
{
    /// <summary>
    /// DeadState used for the dead transition.
    /// This acts as a reaction that plays each frame.
    /// </summary>
    public class DeadState : PlayReactionState
    {
        private const float DecayDuration = 10.0f;

        private Health m_health;
        private float m_decayTimer;
        private bool m_colliderEnabled;
        private bool m_detectCollisionsEnabled;

        public DeadState()
        {
        }

        /// <summary>
        /// AIs in the DeadState can never act, even if red helmeted.
        /// </summary>
        public override bool CanAct
        {
            get { return false; }
        }

        /// <summary>
        /// Always uses the dead reaction type.
        /// </summary>
        protected override ReactionType GetReactionType()
        {
            return ReactionType.Dead;
        }

        /// <summary>
        /// Overrides the base audio event type to utilize a dying or gibbing audio event.
        /// </summary>
        protected override AnimationAIAudioEventType GetAudioEventType()
        {
            if (m_health && m_health.WillGib)
            {
                return AnimationAIAudioEventType.Gibbed;
            }

            return AnimationAIAudioEventType.Death;
        }

        /// <summary>
        /// This simply returns false.
        /// </summary>
        protected override bool GetPlayOnce()
        {
            return false;
        }

        /// <summary>
        /// Resets all values to their default state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_health = null;
            m_decayTimer = 0.0f;
            m_colliderEnabled = true;
            m_detectCollisionsEnabled = true;
        }

        /// <summary>
        /// If entering this state, clear the animation controller's queued reactions
        /// and then turn off the weapon animator components.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            m_health = Owner.GetComponent<Health>();

            m_animController.ClearReactions();

            AIController ai = Owner.GetComponent<AIController>();

            // Cancel all threats when an AI dies. 
            if (ai != null)
            {
                ai.CancelAllThreats();
            }

            Equipment equipment = Owner.GetComponent<Equipment>();
            if (equipment && m_health.ShouldDecay)
            {
                if (equipment.CurrentItems.PrimaryWeapon != null)
                {
                    var weaponAnimator = ComponentUtils.GetComponent<Animator>(equipment.CurrentItems.PrimaryWeapon.ItemRenderer);
                    if (weaponAnimator != null && weaponAnimator.gameObject != Owner)
                    {
                        weaponAnimator.enabled = false;
                    }
                }
                if (equipment.CurrentItems.SecondaryWeapon != null)
                {
                    var weaponAnimator = ComponentUtils.GetComponent<Animator>(equipment.CurrentItems.SecondaryWeapon.ItemRenderer);
                    if (weaponAnimator != null && weaponAnimator.gameObject != Owner)
                    {
                        weaponAnimator.enabled = false;
                    }
                }
            }

            Collider collider = Owner.GetComponent<Collider>();
            Rigidbody rigidbody = Owner.GetComponent<Rigidbody>();

            if (collider != null)
            {
                m_colliderEnabled = collider.enabled;
                collider.enabled = false;
            }

            if (rigidbody != null)
            {
                m_detectCollisionsEnabled = rigidbody.detectCollisions;
                rigidbody.detectCollisions = false;
            }
        }

        /// <summary>
        /// Plays the death sound from the audio bank on the monster and
        /// starts the decay timer.
        /// </summary>
        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();

            AudioBank audioBank = Owner.GetComponent<AudioBank>();

            if (audioBank != null)
            {
                audioBank.PlayFrom("Death");
            }

            // Kick off the decay timer
            if (m_health.ShouldDecay)
            {
                m_decayTimer = DecayDuration;

                // Start the gib process right away
                if (m_health.WillGib)
                {
                    m_decayTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// Destroys the owner's behavior once it has decayed or when it gibs.
        /// </summary>
        public override void Update()
        {
            // Decrement our decay timer.
            if (m_decayTimer > 0.0f)
            {
                m_decayTimer -= Time.deltaTime;
            }

            // If the owner is still dead and has finished decaying, or gibs,
            // destroy it.
            if ((m_health.IsDead && m_health.ShouldDecay && m_decayTimer <= 0.0f) || m_health.WillGib)
            {
                if (m_health.WillGib)
                {
                    // Destroy the character immediately.  
                    // This gets the body part and weapons off right away.
                    SingletonBehavior<CharacterObjectManager>.Instance.DestroyCharacter(Owner, 0.0f);
                }

                AIController ai = Owner.GetComponent<AIController>();
                if (ai != null)
                {
                    ai.BehaviorStack.Destroy();
                }
            }

            base.Update();
        }

        /// <summary>
        /// Restore the collider and rigidbody collision settings once the state is exited.
        /// </summary>
        public override void OnExit()
        {
            Collider collider = Owner.GetComponent<Collider>();
            Rigidbody rigidbody = Owner.GetComponent<Rigidbody>();

            // Re-enable colliders.  For when exiting from
            // the dead state due to being re-animated.
            if (collider != null)
            {
                collider.enabled = m_colliderEnabled;
            }

            if (rigidbody != null)
            {
                rigidbody.detectCollisions = m_detectCollisionsEnabled;
            }

            base.OnExit();
        }
    }
}
