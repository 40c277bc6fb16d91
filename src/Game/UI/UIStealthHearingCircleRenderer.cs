/*
 * Draws animated rings around AI characters to show how far they can hear stealthed characters.
 * OnyxUpdate advances one shared cycle position from 0 to 1 that all rings use. UpdateMesh
 * rebuilds the geometry through FillBuffers and then uploads it with LoadBuffers. For each AI near
 * the screen that passes ShouldDrawHearingCircle, FillBuffers adds TotalRings rings that drift
 * outward, move from the light colour to the dark colour, and fade in and out with a sine. A fresh
 * hearing detection switches the AI to the detecting colours. The AI's TimeSinceStartedHearing
 * drives the reveal alpha curve, and it is reset whenever that AI's circle is hidden.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    // Renderer to show stealth 'ripples' similar to visiblity and audio effects
    public class UIStealthHearingCircleRenderer : GUICastingElement
    {
        #region Parameters

        /// <summary>
        /// Duration (in seconds) of the Alpha When Triggered animation.
        /// </summary>
        [Tooltip("Duration (in seconds) of the Alpha When Triggered animation.")]
        public float AlphaWhenTriggeredDuration = 0.5f;

        /// <summary>
        /// The number of sound rings around each character.
        /// </summary>
        [Tooltip("The number of sound rings around each character.")]
        public int TotalRings = 3;

        /// <summary>
        /// The width of one of the sound rings.
        /// </summary>
        [Tooltip("The width of one of the sound rings.")]
        public float RingWidth = 0.3f;

        /// <summary>
        /// The total range covered by all the rings.
        /// </summary>
        [Tooltip("The total range covered by all the rings.")]
        public float RingSpacing = 0.3f;

        /// <summary>
        /// The total number of segments in each circle.
        /// </summary>
        [Tooltip("The total number of segments in each circle.")]
        public int CircleSegments = 30;

        /// <summary>
        /// The number of times the animation cycles in one second.
        /// </summary>
        [Tooltip("The number of times the animation cycles in one second.")]
        public float Frequency = 0.33f;
        #endregion


        #region Fields

        /// <summary>
        /// The material.
        /// </summary>
        public Material Material;

        /// <summary>
        /// The normal brightly-colored rings.
        /// </summary>
        public Color LightColor;

        /// <summary>
        /// The normal dimly-colored rings.
        /// </summary>
        public Color DarkColor;

        /// <summary>
        /// The brightly-colored rings used when a guard actually hears the player.
        /// </summary>
        public Color LightColorDetecting;

        /// <summary>
        /// The dimly-colored rings used when a guard hears the player.
        /// </summary>
        public Color DarkColorDetecting;

        /// <summary>
        /// Curve used to animate the circle alpha immediately after the circle is revealed.
        /// </summary>
        [Tooltip("Curve used to animate the circle alpha immediately after the circle is revealed.")]
        public AnimationCurve AlphaWhenTriggered;

        /// <summary>
        /// This bypasses only the cursor and timing rule; ShouldDrawStealthElements still has to
        /// pass first.
        /// </summary>
        [Tooltip("If set, hearing circles will always show if someone is stealthed.")]
        public bool DebugLockOn;

        /// <summary>
        /// The current position of the animation (from 0 - 1).
        /// </summary>
        private float m_cyclePosition;
        #endregion


        #region Behavior
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // 2001 is one past Unity's default Geometry queue of 2000, so the rings draw after
            // ordinary opaque geometry.
            Material.renderQueue = 2001;
            Initialize();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // The modulo keeps the position within [0, 1). At a Frequency of 0.33, one cycle takes
            // about 3 seconds. The position uses scaled deltaTime, so the rings stop moving when
            // the time scale is zero.
            m_cyclePosition = (m_cyclePosition + Time.deltaTime * Frequency) % 1.0f;
        }

        /// <summary>
        /// Update the mesh that the renderer uses to draw.
        /// </summary>
        public void UpdateMesh()
        {
            // The buffers must be filled before LoadBuffers uploads them, or the previous mesh
            // stays on screen.
            FillBuffers();
            LoadBuffers();
        }

        public void ClearStealthBuffers()
        {
            ClearBuffers();
            LoadBuffers();
        }

        protected override Material GetDefaultMaterial()
        {
            return Material;
        }


        /// <summary>
        /// Whether or not the hearing raters should be drawn for a specific AI.
        /// </summary>
        /// <param name="detector">The AI being considered for drawing.</param>
        /// <returns>Whether or not a hearing circle should be drawn.</returns>
        private bool ShouldDrawHearingCircle(AIController detector)
        {
            // The manager's check comes first, so neither the debug lock nor hovering the cursor
            // can show circles it rejects.
            if (!UIStealthManager.ShouldDrawStealthElements(detector))
            {
                return false;
            }

            if (DebugLockOn)
            {
                return true;
            }

            // If the detector is not under the mouse cursor, only show the hearing circles for the last half second after it has heard someone.
            if (GameCursor.CharacterUnderCursor != detector.gameObject &&
                detector.GetLastDetectionTimestamp(DetectionType.Hearing) < Time.realtimeSinceStartup - 0.5f)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Fill buffers for the renderer.
        /// </summary>
        protected override void FillBuffers()
        {
            // The buffers are cleared first, so AIs that are now hidden leave no stale rings. If
            // there is no RangeManager, the mesh stays empty.
            ClearBuffers();

            var rangemgr = SingletonBehavior<RangeManager>.Instance;
            if (rangemgr == null)
            {
                return;
            }

            // Using the largest hearing distance takes in every faction whose circle could reach
            // the screen. The loop runs from m_start up to, but not including, m_end.
            var overlap = rangemgr.GetFactionScreenRange(rangemgr.LargestHearingDistance);
            for (int i = overlap.m_start; i < overlap.m_end; ++i)
            {
                var faction = rangemgr.GetFaction(i);
                if (faction == null)
                {
                    continue;
                }

                var ai = faction.AIController;
                if (ai == null)
                {
                    continue;
                }

                if (!ShouldDrawHearingCircle(ai))
                {
                    // Resetting the timer means the reveal curve starts again from zero the next
                    // time this AI's circle appears.
                    ai.TimeSinceStartedHearing = 0.0f;
                    continue;
                }

                float radius = ai.StealthedCharacterHearingDistance;
                Vector3 position = ai.transform.position;

                var timeStamp = ai.GetLastDetectionTimestamp(DetectionType.Hearing);
                // The detecting colours show for 0.2 real-time seconds after the last hearing
                // detection.
                bool hasJustDetected = timeStamp >= SingletonBehavior<TimeController>.Instance.RealtimeSinceStartupThisFrame - 0.2f;

                var startingClr = hasJustDetected ? LightColorDetecting : LightColor;
                var endingClr = hasJustDetected ? DarkColorDetecting : DarkColor;

                // The input is normalised by the duration: with a duration of 0.5, a circle shown
                // for 0.25 seconds reads the curve at 0.5. The timer advances after it is read, so
                // the first visible frame reads the curve at 0.
                float alphaWhenTriggered = AlphaWhenTriggered.Evaluate(ai.TimeSinceStartedHearing / AlphaWhenTriggeredDuration);
                startingClr.a *= alphaWhenTriggered;
                endingClr.a *= alphaWhenTriggered;

                ai.TimeSinceStartedHearing += Time.unscaledDeltaTime;

                for (int j = 0; j < TotalRings; ++j)
                {
                    // The rings are spaced evenly through the cycle. With 3 rings and a shared
                    // position of 0.9, they sit at 0.9, about 0.23 and about 0.57.
                    float cyclePosition = (m_cyclePosition + j / (float)TotalRings) % 1.0f;

                    float currentRingRadius = cyclePosition * RingSpacing;
                    var lerpClr = Color.Lerp(startingClr, endingClr, cyclePosition);
                    Color innerClr = lerpClr;
                    Color outterClr = lerpClr;

                    innerClr.a = 0.0f;
                    // The inner edge is fully transparent, so each ring is a gradient. The outer
                    // alpha is zero at both ends of the cycle and at its peak at 0.5, so a ring
                    // fades in as it appears and out before it wraps.
                    outterClr.a *= Mathf.Sin(cyclePosition * Mathf.PI);

                    // This is the index of the ring's first vertex, which the last segment needs
                    // to close the loop.
                    int ringOffset = m_vertList.Count;

                    for (int i1 = 0; i1 < CircleSegments; ++i1)
                    {
                        float angle = i1 * Mathf.PI * 2.0f / CircleSegments;
                        Vector3 vec = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle));
                        // Each segment adds one inner and one outer vertex. With a radius of 5, a
                        // RingWidth of 0.3, a RingSpacing of 0.3 and a cycle of 0.5, the offset is
                        // 0.15, the inner edge is at 4.55 and the outer edge is at 4.85. Over one
                        // cycle, the outer edge moves from the radius minus the spacing out to the
                        // full hearing radius.
                        Vert(vec * (radius - RingWidth + currentRingRadius - RingSpacing) + position, new Vector2(0, 0), innerClr);
                        int dex1 = m_vertList.Count - 1;
                        Vert(vec * ((radius) + currentRingRadius - RingSpacing) + position, new Vector2(0, 1), outterClr);
                        int dex2 = m_vertList.Count - 1;

                        // Last segment wraps around to the beginning of the ring.
                        int dex3 = (i1 != CircleSegments - 1) ? dex1 + 2 : ringOffset;
                        int dex4 = (i1 != CircleSegments - 1) ? dex2 + 2 : ringOffset + 1;

                        // Two triangles make a quad between this segment's vertex pair and the
                        // next pair. Since each segment adds two vertices, the next pair is at +2,
                        // and the last segment uses the ring's first pair instead.
                        Triangle(dex1, dex2, dex4);
                        Triangle(dex4, dex3, dex1);
                    }
                }
            }
        }
        #endregion
    }
}
