/*
 * Each update, activates the target when the Solid HUD option differs from m_invert, and
 * deactivates it otherwise. m_target must be assigned, since it is used without a check.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Enables the specified object while in Solid HUD mode.")]
    public class UISolidHudEnableDisable : OnyxBehavior
    {
        [SerializeField]
        private GameObject m_target;

        [Tooltip("If set, the object will instead be disabled in Solid HUD mode.")]
        [SerializeField]
        private bool m_invert;

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            m_target.SetActive(!(m_invert == GameState.Option.GetOption(GameOption.BoolOption.SOLID_HUD)));
        }
    }
}
