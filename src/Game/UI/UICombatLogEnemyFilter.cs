/*
 * Drives the enemies toggle button of the combat log. It mirrors the owner's FilterEnemies state
 * whenever the filters change, and it toggles that filter on click.
 */
using Onyx;

namespace Game.UI
{
    public class UICombatLogEnemyFilter : OnyxBehavior
    {
        // -- Fields --
        private UICombatLogFilters m_owner;

        private UIMultiSpriteImageButton m_button;

        // -- Methods --
        protected override void OnyxAwake()
        {
            // The owner must exist in a parent, or the Subscribe call below throws.
            m_owner = GetComponentInParent<UICombatLogFilters>();
            m_button = GetComponent<UIMultiSpriteImageButton>();

            m_owner.OnFiltersChanged.Subscribe(OnFiltersChanged);
            base.OnyxAwake();
        }

        private void OnFiltersChanged(UICombatLogFilters t_filters)
        {
            m_button.SetToggleState(t_filters.FilterEnemies);
        }

        private void OnClick()
        {
            m_owner.SetFilterEnemy();
        }
    }
}
