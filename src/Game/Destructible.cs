/*
 * Turns an object with Health into a destructible that plays configured hit and death effects and
 * can count down to a self-destruct. Components are cached first. Awake turns off regeneration and
 * enables decay for fading types. Start adds missing optional components and then either treats
 * the object as already destroyed or subscribes to the health's damage callback. Damage while
 * alive plays one hit effect; damage that leaves it dead or unconscious plays one death effect,
 * destroys the sigil, unsubscribes and disables the nav obstacle. Tactical time updates drive the
 * self-destruct timer, while per-frame updates fade and remove dead FadeOnDeath objects.
 */
using UnityEngine;
using UnityEngine.AI;
using Game.GameData;
using Onyx;

namespace Game
{
    [RequireComponent(typeof(Health), typeof(Faction), typeof(OVS))]
    public class Destructible : OnyxBehavior, ISelectionCircle
    {
        /// <summary>
        /// With None the object stays after destruction. Both other types enable health decay and
        /// remove an object that is already destroyed at start; only FadeOnDeath also removes it
        /// after FadeTimer runs out.
        /// </summary>
        public enum DestructibleFadeType
        {
            None,
            FadeOnDeath,
            RemoveOnReload
        }

        // caching
        Health                  m_health;
        HighlightCharacter      m_Highlighter;
        NavMeshObstacle         m_obstacle;
        Sigil                   m_sigil;
        AlphaControl            m_alphaControl;

        // things set per instance of the prefab
        public DestructibleGameDataReference DestructibleData;
        public DestructibleFadeType FadeType;
        public GameObject InteractionObject;
        public GameObject[] AdditionalInteractionObjects = new GameObject[] { };
        /// <summary>
        /// Seconds of scaled time between destruction and removal for FadeOnDeath; e.g. 5 gives
        /// removal 5 seconds after death, plus a 1 second fade when an AlphaControl is present.
        /// </summary>
        public float FadeTimer = 5f;

        /// <summary>
        /// Tracks whether HandleOnDamaged is subscribed, so OnyxDestroy removes the handler only if
        /// it was added.
        /// </summary>
        bool m_healthCallbacksLinked = false;

        /// <summary>
        /// Starts empty and is replaced by TriggerEffect; m_selfDestructTrigger remembers which
        /// effect started it so SelfDestruct can match its keyword.
        /// </summary>
        TimerValue m_selfDestructTimer = TimerValue.Empty;
        DestructibleEffects m_selfDestructTrigger;

        public float Radius
        {
            get
            {
                // Falls back to 0.5 when no data is assigned.
                if (DestructibleData.IsNullOrEmpty())
                {
                    return 0.5f;
                }
                return DestructibleData.Radius;
            }
        }

        public bool IsDestroyed
        {
            get
            {
                // Unconscious counts as destroyed, so every check built on this property treats a
                // knocked-out object the same as a dead one.
                return m_health.IsDead || m_health.IsUnconscious;
            }
        }

        public bool IsAITargetable
        {
            get
            {
                return this.DestructibleData.IsAITargetable;
            }
        }

        public override void CacheComponents()
        {
            base.CacheComponents();

            // these are required components
            m_health = GetComponent<Health>();

            // these are optional components
            m_Highlighter = GetComponent<HighlightCharacter>();
            m_obstacle = GetComponent<NavMeshObstacle>();
            m_sigil = GetComponent<Sigil>();
            m_alphaControl = GetComponent<AlphaControl>();
        }

        protected override void OnyxAwake() 
        {
            base.OnyxAwake();
            if (m_health)
            {
                m_health.CanRegenerateHealth = false;

                if (FadeType != DestructibleFadeType.None)
                {
                    m_health.ShouldDecay = true;
                }
            }
        }

        protected override void OnyxEnable() 
        {
            base.OnyxEnable();
            // Paired with the unsubscribe in OnyxDisable, so the self-destruct countdown receives
            // time only while the component is enabled.
            TacticalModeManager.SubscribeTimeElapsed(null, OnTimeElapsed);
        }

        protected override void OnyxDisable() 
        {
            base.OnyxDisable();
            TacticalModeManager.UnsubscribeTimeElapsed(null, OnTimeElapsed);
        }

        protected override void OnyxDestroy()
        {
            if (m_healthCallbacksLinked && m_health)
            {
                m_health.OnDamaged -= HandleOnDamaged;
                m_healthCallbacksLinked = false;
            }

            base.OnyxDestroy();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // A fading object that starts out dead or unconscious is removed at once, and none of
            // the setup below runs.
            if ((FadeType != DestructibleFadeType.None) && IsDestroyed)
            {
                ResourceManager.DestroyGameObject(gameObject);
                return;
            }

            if (m_Highlighter == null)
            {
                m_Highlighter = ResourceManager.GetOrAddComponent<HighlightCharacter>(gameObject);
            }
            // AlphaControl is only added for the FadeOnDeath fade-out.
            if (m_alphaControl == null && FadeType == DestructibleFadeType.FadeOnDeath)
            {
                m_alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>(gameObject);
            }

            // Sigil data is copied only when both the game data and its sigil are set; otherwise
            // an existing Sigil component keeps its own data.
            if (!DestructibleData.IsEmpty() && !DestructibleData.Data.Sigil.IsEmpty())
            {
                if (m_sigil == null)
                {
                    m_sigil = ResourceManager.GetOrAddComponent<Sigil>(gameObject);
                }
                m_sigil.SigilData = DestructibleData.Data.Sigil;
            }

            // An object that starts destroyed never subscribes to damage, so it plays no hit or
            // death effects afterwards.
            if (IsDestroyed)
            {
                if (m_obstacle != null)
                {
                    m_obstacle.enabled = false;
                }

                if (m_sigil != null)
                {
                    m_sigil.Destroyed = true;
                }
            }
            else
            {
                if (m_health)
                {
                    m_health.OnDamaged += HandleOnDamaged;
                    m_healthCallbacksLinked = true;
                }
            }
        }
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // The timer counts only after destruction and stops once it reaches zero, so removal
            // is requested a single time.
            if (FadeType == DestructibleFadeType.FadeOnDeath && IsDestroyed && FadeTimer > 0f)
            {
                FadeTimer -= Time.deltaTime;
                if (FadeTimer <= 0f)
                {
                    if (m_alphaControl)
                    {
                        m_alphaControl.FadeOut(1f, AlphaControl.FadeType.Misc);
                        // The 1 second destroy delay matches the 1 second fade.
                        ResourceManager.DestroyGameObject(gameObject, 1f);
                    }
                    else
                    {
                        ResourceManager.DestroyGameObject(gameObject);
                    }
                    return;
                }
            }
        }

        public void OnTimeElapsed( TimeType timeType, float deltaTime)
        {
            // A destroyed object ignores elapsed time, so a pending self-destruct does not fire
            // after the object has died some other way.
            if (IsDestroyed) return;

            if (m_selfDestructTimer.NotifyTimeElapsed(timeType, deltaTime))
            {
                SelfDestruct();
            }
        }

        void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
        {
            DamageInfo damage = args.Damage;
            // The health state chooses between hit effects while the object still stands and death
            // effects once it is dead or unconscious.
            if (!m_health.IsDeadOrUnconscious)
            {
                if (!DestructibleData.IsEmpty())
                {
                    for (int i = 0; i < DestructibleData.Data.HitEffects.Length; i++)
                    {
                        DestructibleEffects effect = DestructibleData.Data.HitEffects[i];
                        // At most one hit effect plays: the first in array order whose keyword is
                        // empty or carried by the attack. E.g. with [fire, empty], a fire attack
                        // plays the first and any other attack plays the second; an empty-keyword
                        // entry placed first shadows every later one.
                        if (effect.Keyword.IsEmpty() ||
                            (damage != null && damage.Attack != null && damage.Attack.HasKeyword(effect.Keyword)))
                        {
                            TriggerEffect(effect);
                            break;
                        }
                    }
                }
            }
            else
            {
                // The object stops being targetable before its death effects run.
                m_health.SetIsTargetable(false);
                if (!DestructibleData.IsEmpty())
                {
                    for (int i = 0; i < DestructibleData.Data.DeathEffects.Length; i++)
                    {
                        DestructibleEffects effect = DestructibleData.Data.DeathEffects[i];
                        if (effect.Keyword.IsEmpty() ||
                            (damage != null && damage.Attack != null && damage.Attack.HasKeyword(effect.Keyword)))
                        {
                            TriggerEffect(effect);
                            break;
                        }
                    }
                }

                if (m_sigil != null)
                {
                    m_sigil.DestroySigil(args.Attacker);
                }

                // After unsubscribing, further damage on the dead object triggers no effects;
                // clearing the flag keeps OnyxDestroy from unsubscribing a second time.
                m_health.OnDamaged -= HandleOnDamaged;
                m_healthCallbacksLinked = false;

                HandleDestroyed();
            }
        }

        void HandleDestroyed()
        {
            if (m_obstacle != null)
            {
                m_obstacle.enabled = false;
            }
        }
        
        /// <summary>
        /// Parts of an effect are independent and run in order: spawn an asset, cast an ability at
        /// this position, then start a self-destruct countdown.
        /// </summary>
        public void TriggerEffect(DestructibleEffects effect)
        {
            if (!string.IsNullOrEmpty(effect.SpawnedObject))
            {
                // The asset path gets the "assets/" prefix, and the loaded GameObject is moved to
                // this object's position.
                GameObject go = ResourceManager.LoadAsset("assets/" + effect.SpawnedObject, AssetBundleHint.Characters) as GameObject;
                go.transform.position = gameObject.transform.position;
            }

            if (!effect.Ability.IsEmpty())
            {
                GenericAbility ability = AbilityManager.AllocateAbility(effect.Ability, gameObject);
                if (ability != null)
                {
                    ability.CastImmediately(gameObject.transform.position);
                }
            }

            if (effect.SelfDestructTimer > 0)
            {
                // A positive timer replaces any countdown already running, and the Health is
                // flagged invulnerable.
                m_selfDestructTimer = new TimerValue(effect.SelfDestructTimer);
                m_selfDestructTrigger = effect;
                m_health.Invulnerable = true;

            }

        }

        public void SelfDestruct()
        {

            // Kills through Health, then plays one death effect: the first with an empty keyword
            // or with the same keyword as the effect that started the countdown.
            m_health.Kill(gameObject);

            if (!DestructibleData.IsEmpty())
            {
                for (int i = 0; i < DestructibleData.Data.DeathEffects.Length; i++)
                {
                    DestructibleEffects effect = DestructibleData.Data.DeathEffects[i];
                    if (effect.Keyword.IsEmpty() || ((m_selfDestructTrigger != null) && (effect.Keyword == m_selfDestructTrigger.Keyword)))
                    {
                        TriggerEffect(effect);
                        break;
                    }
                }
            }
        }


        public virtual Vector3 GetClosestInteractionPoint(Vector3 worldPos)
        {
            // Starts from this object's own position with an unbeatable distance, so with no
            // interaction objects that position is returned.
            float minDistance = float.MaxValue;
            Vector3 point = transform.position;
            if (InteractionObject != null)
            {
                minDistance = Math.Distance2DSquared(InteractionObject.transform.position, worldPos);

                point = InteractionObject.transform.position;
            }

            // Additional objects replace the current point only when strictly closer by squared 2D
            // distance; null entries are skipped, and ties keep the earlier point.
            foreach (GameObject go in AdditionalInteractionObjects)
            {
                if (go != null)
                {
                    float distance = Math.Distance2DSquared(go.transform.position, worldPos);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        point = go.transform.position;
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// True when the main interaction object or any additional entry is non-null.
        /// </summary>
        public virtual bool HasInteractionObject
        {
            get
            {
                if (InteractionObject != null)
                    return true;

                foreach (GameObject go in AdditionalInteractionObjects)
                {
                    if (go != null)
                        return true;
                }

                return false;
            }
        }
    }
}
