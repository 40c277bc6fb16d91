/*
 * Slows movers while they stand below a height plane inside a trigger volume, and shows a
 * per-mover effect on the surface. Trigger enter and exit add and remove entries in
 * m_moversInside. Each update moves the effects, switches slogging on and off against SlogHeight,
 * and periodically reapplies status effects. Every IncrementSlogCount is matched by one
 * DecrementSlogCount on rising above the plane, on exit or on disable, and Slogger.isSlogging
 * tracks which movers currently hold a count.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    public class SlogZone : OnyxBehavior
    {
        /// <summary>
        /// Per-mover state kept while the mover is inside; isSlogging records whether this zone
        /// currently holds an increment on the mover's slog count.
        /// </summary>
        private class Slogger
        {
            public GameObject vfxObject;
            public bool isSlogging = false;
            /// <summary>
            /// Only set when an effect was launched on entry, so only those movers have their
            /// effect hidden and slogging frozen while dead or unconscious.
            /// </summary>
            public Health health;
        }

        public GameObject EffectPrefab;
        
        [Tooltip( "If this object is set, the effect will be placed at this object's y position.  Otherwise it will be placed at the slog zone collider y position.")]
        public GameObject EffectPlaneObject;

        [Tooltip("If this object is set, the mover will begin slogging at this object's y position.  Otherwise it start the slog zone collider y position.")]
        public GameObject SlogPlaneObject;

        [Range( 0.0f, 1.0f )]
        public float SlogValue = 1.0f;
        public bool ForceWalk = true;

        private Collider m_collider;
        /// <summary>
        /// Countdown in seconds shared by every mover in this zone; status effects are reapplied on
        /// the frame it is at or below zero, and then it resets to 0.2.
        /// </summary>
        private float m_slogTimer = 0.2f;
        private Dictionary<Mover, Slogger> m_moversInside = new Dictionary<Mover, Slogger>();

        /// <summary>
        /// Falls back to the collider's transform y, as EffectHeight does, so both depend on
        /// m_collider having been set in OnyxStart.
        /// </summary>
        public float SlogHeight
        {
            get
            {
                if ( SlogPlaneObject != null )
                {
                    return SlogPlaneObject.transform.position.y;
                }
                else
                {
                    return m_collider.transform.position.y;
                }
            }
        }

        public float EffectHeight
        {
            get
            {
                if ( EffectPlaneObject != null )
                {
                    return EffectPlaneObject.transform.position.y;
                }
                else
                {
                    return m_collider.transform.position.y;
                }
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            m_collider = ComponentUtils.GetComponent<Collider>( gameObject );

            if ( m_collider == null )
            {
                m_collider = ResourceManager.AddComponent<BoxCollider>( gameObject );
            }

            // As a trigger the volume lets movers pass through and raises OnTriggerEnter and
            // OnTriggerExit instead of blocking them.
            m_collider.isTrigger = true;
        }

        private void SetRendererQueue( Renderer[] renderers )
        {
            if (renderers == null)
            {
                return;
            }

            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                for (int j = 0; j < r.materials.Length; j++)
                {
                    var mat = r.materials[j];
                    mat.renderQueue = 1920;
                    if (mat.HasProperty("_TagRef"))
                    {
                        mat.SetInt("_TagRef", 8);
                    }
                }
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            SetRendererQueue(this.GetComponentsInChildren<Renderer>());
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            foreach( var moverPair in m_moversInside )
            {
                Mover mover = moverPair.Key;
                Slogger slogger = moverPair.Value;

                if (mover == null || slogger == null )
                {
                    continue;
                }

                GameUtilities.EndVisualEffect(slogger.vfxObject, 0.0f);

                // Only movers still below the plane hold a count from this zone; decrementing the
                // others would unbalance their slog count.
                if ( slogger.isSlogging )
                {
                    mover.DecrementSlogCount( ForceWalk );
                }
            }

            m_moversInside.Clear();
        }

        private void OnTriggerEnter( Collider other )
        {
            var mover = other.GetComponent<Mover>();
            // Repeated enters for a mover already tracked are ignored, so it never gets a second
            // effect or a second entry.
            if (mover && !m_moversInside.ContainsKey(mover))
            {
                var slogger = new Slogger();
                if (mover.WillPlayEffectInSlog)
                {
                    var effectPos = mover.transform.position;
                    effectPos.y = EffectHeight;
                    slogger.vfxObject = GameUtilities.LaunchEffect(EffectPrefab, 1.0f, effectPos, mover.transform.rotation, null, true);
                    slogger.health = other.GetComponent<Health>();
                }

                m_moversInside.Add(mover, slogger);
            }
        }

        private void OnTriggerExit( Collider other )
        {
            var mover = other.GetComponent<Mover>();
            if (mover)
            {
                Slogger slogger;
                if (m_moversInside.TryGetValue(mover, out slogger))
                {
                    GameUtilities.EndVisualEffect(slogger.vfxObject, 0.0f);
                    m_moversInside.Remove(mover);

                    if ( slogger.isSlogging )
                    {
                        mover.DecrementSlogCount( ForceWalk );
                    }
                }
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            foreach (KeyValuePair<Mover, Slogger> moverPair in m_moversInside)
            {
                Mover mover = moverPair.Key;
                Slogger slogger = moverPair.Value;

                // A destroyed Mover compares equal to null under Unity's overloaded ==, yet the
                // dictionary still holds its reference, so it is queued and removed after the
                // loop, because the dictionary can't change while being enumerated.
                if (mover == null)
                {
                    ms_removeList.Add(mover);
                    GameUtilities.EndVisualEffect(slogger.vfxObject, 0.0f);
                    continue;
                }

                if (slogger == null)
                {
                    continue;
                }

                // Dead or unconscious movers keep their entry and slog state but get no effect
                // updates, no state changes and no status reapplication.
                if (slogger.health != null && slogger.health.IsDeadOrUnconscious)
                {
                    if (slogger.vfxObject != null)
                    {
                        slogger.vfxObject.SetActive(false);
                    }
                    continue;
                }

                Vector3 moverPos = mover.transform.position;
                if( mover.WillPlayEffectInSlog && slogger.vfxObject != null )
                {
                    Vector3 effectPos = moverPos;
                    effectPos.y = EffectHeight;
                    slogger.vfxObject.transform.position = effectPos;
                    slogger.vfxObject.transform.rotation = mover.transform.rotation;

                    // The effect is shown only where the fog of war leaves that point fully
                    // visible.
                    if( FogOfWar.Instance.PointFullyVisible( effectPos ) )
                    {
                        slogger.vfxObject.SetActive( true );
                    }
                    else
                    {
                        slogger.vfxObject.SetActive( false );
                    }
                }

                // Entering uses y < SlogHeight and leaving uses y > SlogHeight, so a mover exactly
                // on the plane keeps whatever state it had.
                if ( !slogger.isSlogging )
                {
                    if ( moverPos.y < SlogHeight )
                    {
                        slogger.isSlogging = true;
                        mover.IncrementSlogCount( SlogValue, ForceWalk );
                    }
                }
                else
                {
                    if ( moverPos.y > SlogHeight )
                    {
                        slogger.isSlogging = false;
                        mover.DecrementSlogCount( ForceWalk );
                    }
                    else if ( m_slogTimer <= 0.0f )
                    {
                        // Runs only on the frame the shared timer has run out, so a mover staying
                        // submerged is refreshed about every 0.2 seconds instead of every frame.
                        Mover.ApplySlogStatusEffects(mover, ForceWalk);
                    }
                }
            }

            // The timer is tested inside the loop before this decrement. At 60 fps it counts down
            // for roughly twelve frames, the next frame applies effects to all submerged movers,
            // and then it resets to 0.2.
            if ( m_slogTimer > 0.0f )
            {
                m_slogTimer -= Time.deltaTime;
            }
            else
            {
                m_slogTimer = 0.2f;
            }

            // ms_removeList is static and shared by all zones; emptying it here keeps one zone's
            // destroyed movers out of another zone's update.
            for (int i = ms_removeList.Count - 1; i >= 0; i--)
            {
                m_moversInside.Remove(ms_removeList[i]);
                ms_removeList.RemoveAt(i);
            }
        }

        private static List<Mover> ms_removeList = new List<Mover>();
    }
}
