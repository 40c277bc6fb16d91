/*
 * Adds Time.deltaTime to m_timer on each Onyx update, so it holds seconds since creation or the
 * last ResetTimer call.
 */
using Onyx;
using UnityEngine;

namespace Onyx
{
    public class OnScreenStopwatch : OnyxBehavior
    {
        private float m_timer = 0;

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            m_timer += Time.deltaTime;
        }

        public void ResetTimer() {
            m_timer = 0;
        }
    }
}
