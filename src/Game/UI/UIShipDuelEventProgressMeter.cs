/*
 * Feeds the ship combat progress meter from the ship duel event held by a parent selector,
 * returning 0 for every value while nothing is selected.
 */
using System;
using JetBrains.Annotations;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    public class UIShipDuelEventProgressMeter : UIShipCombatProgressMeter, IParentDependentBehaviour
    {
        private ISelectAnObject<ShipDuelEventInstance> m_parentEventSelector;

        public override float GetCurrentProgress()
        {
            return m_parentEventSelector.SelectedObject == null ? 0f : m_parentEventSelector.SelectedObject.GetCurrentProgress();
        }

        public override float GetProjectedProgress1()
        {
            // The two projected values differ only in the flag passed to GetProjectedProgress:
            // false here, true in GetProjectedProgress2.
            return m_parentEventSelector.SelectedObject == null ? 0f : m_parentEventSelector.SelectedObject.GetProjectedProgress(false);
        }

        public override float GetProjectedProgress2()
        {
            return m_parentEventSelector.SelectedObject == null ? 0f : m_parentEventSelector.SelectedObject.GetProjectedProgress(true);
        }

        public override void FindParent()
        {
            // The event selector is located before the base FindParent runs.
            m_parentEventSelector = UIWindowManager.FindParentISelectAnObject<ShipDuelEventInstance>(transform);
            base.FindParent();
        }
    }
}
