/*
 * Acts as the combat log filter button for one character. It exposes that character through
 * ISelectAnObject so other components can read it and watch for changes. The button lights up
 * while the owning filters target this character, and clicking passes the character to the owner,
 * which toggles the filter.
 */
using Onyx;

namespace Game.UI
{
    public class UICombatLogFilter : OnyxBehavior, ISelectAnObjectMutable<CharacterStats>
    {
        // -- Fields --
        private CharacterStats m_selectedCharacter;

        private UICombatLogFilters m_owner;

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        private UIMultiSpriteImageButton m_button;

        // -- Properties --

        public CharacterStats SelectedObject
        {
            get { return m_selectedCharacter; }
            set
            {
                // Assigning the same character again raises no change event.
                if (m_selectedCharacter != value)
                {
                    m_selectedCharacter = value;
                    m_onSelectedObjectChanged.Trigger();
                }
            }
        }

        OnyxEvent ISelectAnObject<CharacterStats>.OnSelectedObjectChanged => m_onSelectedObjectChanged;

        // -- Methods --
        protected override void OnyxAwake()
        {
            m_owner = GetComponentInParent<UICombatLogFilters>();
            m_button = GetComponent<UIMultiSpriteImageButton>();

            m_owner.OnFiltersChanged.Subscribe(OnFiltersChanged);
            base.OnyxAwake();
        }

        private void OnFiltersChanged(UICombatLogFilters t_filters)
        {
            // If no character has been assigned yet and no character filter is active, null equals
            // null, so this button shows as toggled on.
            m_button.SetToggleState(t_filters.FilterCharacter == SelectedObject);
        }

        private void OnClick()
        {
            // Because SetFilter toggles, clicking the already active character clears the filter.
            m_owner.SetFilter(SelectedObject);
        }
    }
}
