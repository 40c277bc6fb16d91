/*
 * Each update, activates the target only when a WorldMap singleton exists with embarking enabled
 * and the current map is a sea map or has a ship crew. When HideInCombat is set, the target must
 * also be out of combat; otherwise it is deactivated.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Disables the specified GameObject unless the player is in a ship scene.")]
    public class UIShowInShipScene : OnyxBehavior
    {
        [SerializeField]
        private GameObject m_target;

        [Tooltip("If set, the button will be hidden in combat.")]
        public bool HideInCombat;

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_target)
            {
                m_target.SetActive(
                    SingletonBehavior<WorldMap>.Instance != null && SingletonBehavior<WorldMap>.Instance.EmbarkEnabled && 
                    (GameState.Instance.CurrentMapIsSeaMap || GameState.Instance.CurrentMapHasShipCrew) &&
                    (!HideInCombat || !GameState.InCombat)
                    );
            }
        }
    }
}
