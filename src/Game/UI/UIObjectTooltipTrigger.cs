/*
 * Shows the target object only while this object is tooltipped, and hides it on awake and whenever
 * this component is disabled.
 */
namespace Game.UI
{
    using Onyx;
    using UnityEngine;

    [ClassTooltip("Enables the specified object while this one is tooltipped.")]
    public class UIObjectTooltipTrigger : OnyxBehavior
    {
        [SerializeField]
        private GameObject m_target;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            this.m_target.SetActive(false);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            this.m_target.SetActive(false);
        }

        private void OnTooltip(bool over)
        {
            // While this component is disabled, hover changes are ignored, so the target stays
            // hidden.
            if (this.enabled)
            {
                this.m_target.SetActive(over);
            }
        }
    }
}
