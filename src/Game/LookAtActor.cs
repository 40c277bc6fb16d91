/*
 * Drives an eye built from a lid and an eyeball. On a random timer it blinks, re-picks the nearest
 * eligible actor and draws a new idle rotation; every frame the eyeball slerps toward that target
 * or the idle rotation. Candidates come from Faction.ActiveFactionComponents, filtered by party
 * membership, dead or unconscious state, a horizontal range and a view cone around this object's
 * forward. OnyxEnable captures the eyeball's rotation at that moment as the rest pose for idle
 * jitter. All timing uses unscaled delta time, so pausing or slowing time scale does not affect
 * it.
 */
using UnityEngine;
using Onyx;

namespace Game
{
    public class LookAtActor : OnyxBehavior
    {
        /// <summary>
        /// Bounds in seconds for the random interval between blinks; a new interval is drawn after
        /// each blink.
        /// </summary>
        public float MinBlinkRate;
        public float MaxBlinkRate = 4f;

        public float RotationSpeed = 1f;

        public GameObject Lid, EyeBall;

        /// <summary>
        /// Full width of the view cone in degrees; targets are accepted within half of it either
        /// side of forward, so 60 allows 30.
        /// </summary>
        [Range(0, 360)]
        public float MaxLookAngle = 60;

        /// <summary>
        /// Compared against the squared horizontal distance, so height differences are ignored.
        /// </summary>
        public float MaxLookRange = 20;

        /// <summary>
        /// Random offsets added to the x and y quaternion components of the rest rotation for idle
        /// looks.
        /// </summary>
        public Vector2 RandomIdleLookRange = new Vector2(0.05f, 0.05f);

        public bool OnlyFollowPartyMembers = true;


        private Animator anim;

        private float currentBlinkTime;
        /// <summary>
        /// Starts at zero, so the first blink comes as soon as any unscaled time has accumulated.
        /// </summary>
        private float maxBlinkTime;

        private GameObject lookTarget;

        private Quaternion originalLookAngle;
        private Quaternion targetLookAngle;
        private Vector3 originalForward;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // The Animator comes from the Lid; Blink does nothing without one.
            anim = Lid.GetComponent<Animator>();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // Rest rotation is recaptured every time the component is enabled.
            originalLookAngle = EyeBall.transform.rotation;
            originalForward = EyeBall.transform.forward;
            targetLookAngle = GetRandomRotation();

            FindClosestTarget();
        }

        protected override void OnyxUpdate()
        {
            // Blinking, retargeting and a new idle rotation happen together once the timer passes
            // the drawn interval; the timer then restarts.
            if (currentBlinkTime > maxBlinkTime)
            {
                Blink();
                FindClosestTarget();
                targetLookAngle = GetRandomRotation();
                currentBlinkTime = 0;
                // The next interval is drawn between MinBlinkRate and MaxBlinkRate.
                maxBlinkTime = OEIRandom.Range(MinBlinkRate, MaxBlinkRate);
            }
            else
            {
                currentBlinkTime += Time.unscaledDeltaTime;
            }

            LookAtClosestTarget();
        }

        void Blink()
        {
            if (anim != null)
            {
                // The sound plays only when a global audio manager exists and an Animator is
                // present.
                if (GlobalAudioManager.Instance != null)
                {
                    GlobalAudioManager.Instance.PlayEvent("emt_scriptorium_eye_blink", this.gameObject);
                }
                anim.SetTrigger("makeBlink");
            }
        }

        void FindClosestTarget()
        {
            lookTarget = null;

            // Squaring the range lets it be compared with squared distances without a square root;
            // range 20 gives 400.
            float closestDistance = Mathf.Infinity;
            float maxDistance = MaxLookRange * MaxLookRange;

            foreach (var faction in Faction.ActiveFactionComponents)
            {
                if (faction == null || !faction.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (OnlyFollowPartyMembers)
                {
                    if (faction.IsInPlayerFaction == false)
                    {
                        continue;
                    }
                }

                var health = faction.GetComponent<Health>();
                if (health)
                {
                    if (health.IsDead || health.IsUnconscious)
                    {
                        continue;
                    }
                }

                // Distance is horizontal only, while the angle check below uses the full 3D
                // direction.
                float sqrDistance = Onyx.Math.Distance2DSquared(transform.position, faction.transform.position);

                if (sqrDistance > maxDistance)
                {
                    continue;
                }

                Vector3 directionToObject = (faction.gameObject.transform.position - transform.position).normalized;

                // The cone test uses this object's forward, not the eyeball's.
                if (Vector3.Angle(transform.forward, directionToObject) > MaxLookAngle / 2)
                {
                    continue;
                }
                else
                {
                    if (sqrDistance < closestDistance)
                    {
                        closestDistance = sqrDistance;
                        lookTarget = faction.gameObject;
                    }
                }
            }
        }

        void LookAtClosestTarget()
        {
            if (EyeBall == null)
            {
                return;
            }

            // Without a target the search repeats each frame. A found target stays tracked until
            // the next blink reruns the search, even if it leaves range or dies meanwhile.
            if (lookTarget == null)
            {
                FindClosestTarget();
            }

            if (lookTarget != null)
            {
                targetLookAngle = Quaternion.LookRotation(lookTarget.transform.position - EyeBall.transform.position);
            }

            // The slerp fraction eases toward the target; at speed 1 and 0.02 s, each frame covers
            // 2% of the remaining angle.
            EyeBall.transform.rotation = Quaternion.Slerp(EyeBall.transform.rotation, targetLookAngle, RotationSpeed * Time.unscaledDeltaTime);

            // Local roll is cleared after each step so the eyeball never tilts about its forward
            // axis.
            EyeBall.transform.localRotation = Quaternion.Euler(EyeBall.transform.localRotation.eulerAngles.x, EyeBall.transform.localRotation.eulerAngles.y, 0);
        }

        Quaternion GetRandomRotation()
        {
            // Perturbs only the x and y components of the rest quaternion and keeps z and w, so
            // small ranges such as the default 0.05 stay close to the rest pose.
            return new Quaternion(originalLookAngle.x + Random.Range(-RandomIdleLookRange.x, RandomIdleLookRange.x), originalLookAngle.y + Random.Range(-RandomIdleLookRange.y, RandomIdleLookRange.y), originalLookAngle.z, originalLookAngle.w);
        }
    }
}
