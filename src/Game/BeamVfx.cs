/*
 * The visuals of a beam attack while it lasts: the looping beam stretched from the launch point to the
 * target (a transform it follows, or a fixed point), with the sustained effects at both ends and the
 * emitter at the source. ShutDown ends all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class BeamVfx : MonoBehaviour
    {
        private BeamEffectData m_data;
        private Transform m_source;
        private Transform m_target;
        private Vector3 m_targetPosition;
        private GameObject m_beam;
        private readonly List<GameObject> m_effects = new List<GameObject>();

        /// <summary>
        /// Follows a moving target: the beam is first built toward the target's current position
        /// (or Vector3.zero when there is no target), then the transform is stored so UpdateBeam
        /// re-reads its position every frame, and the target-end sustained effect is parented to
        /// it.
        /// </summary>
        public static BeamVfx Create(BeamEffectData data, object origin, Transform source, Transform target, bool loop)
        {
            BeamVfx vfx = Create(data, origin, source, target != null ? target.position : Vector3.zero, loop);
            vfx.m_target = target;
            if (target != null)
            {
                vfx.Launch(data.TargetSustainedVisualEffect, target, origin);
            }
            return vfx;
        }

        /// <summary>
        /// Creates its own holder GameObject. The looping beam is launched unparented at the
        /// holder's position, while the source effects are parented to the source. UpdateBeam runs
        /// once here so the beam is placed before its first LateUpdate.
        /// </summary>
        public static BeamVfx Create(BeamEffectData data, object origin, Transform source, Vector3 target, bool loop)
        {
            BeamVfx vfx = new GameObject("BeamVfx").AddComponent<BeamVfx>();
            vfx.m_data = data;
            vfx.m_source = source;
            vfx.m_targetPosition = target;
            vfx.m_beam = vfx.Launch(data.LoopingBeamVisualEffect, null, origin);
            vfx.Launch(data.SourceSustainedVisualEffect, source, origin);
            vfx.Launch(data.BeamEmitterVisualEffect, source, origin);
            vfx.UpdateBeam();
            return vfx;
        }

        /// <summary>
        /// Parented effects move with their parent; the others start at the holder's position. Null
        /// results are not tracked but are still returned, so m_beam can be null and UpdateBeam
        /// checks for that.
        /// </summary>
        private GameObject Launch(GameObject prefab, Transform parent, object origin)
        {
            GameObject effect = parent != null
                ? GameUtilities.LaunchEffect(prefab, 1f, parent, origin, true)
                : GameUtilities.LaunchEffect(prefab, 1f, transform.position, origin, true);
            if (effect != null)
            {
                m_effects.Add(effect);
            }
            return effect;
        }

        /// <summary>
        /// Runs after every Update of the frame, so the beam uses the ends' final positions for
        /// that frame.
        /// </summary>
        private void LateUpdate()
        {
            UpdateBeam();
        }

        /// <summary>Places the beam between its ends, each end pulled in along the beam by its offset.</summary>
        private void UpdateBeam()
        {
            if (m_target != null)
            {
                m_targetPosition = m_target.position;
            }
            Vector3 start = m_source != null ? m_source.position : transform.position;
            // If both ends coincide, normalized gives zero, so the offsets have no effect, the old
            // rotation is kept and the length becomes 0.
            Vector3 direction = (m_targetPosition - start).normalized;
            start += direction * m_data.SourceOffset;
            // Example: source (0,0,0), target (10,0,0), SourceOffset 1, TargetOffset 2 gives start
            // (1,0,0), end (8,0,0) and a z scale of 7.
            Vector3 end = m_targetPosition - direction * m_data.TargetOffset;
            transform.position = start;
            if (m_beam != null)
            {
                m_beam.transform.position = start;
                if (direction != Vector3.zero)
                {
                    m_beam.transform.rotation = Quaternion.LookRotation(direction);
                }
                Vector3 scale = m_beam.transform.localScale;
                m_beam.transform.localScale = new Vector3(scale.x, scale.y, Vector3.Distance(start, end));
            }
        }

        /// <summary>
        /// Ends every tracked effect, then destroys the holder, so the BeamVfx cannot be used
        /// afterwards.
        /// </summary>
        public void ShutDown()
        {
            foreach (GameObject effect in m_effects)
            {
                GameUtilities.EndVisualEffect(effect);
            }
            m_effects.Clear();
            Destroy(gameObject);
        }
    }
}
