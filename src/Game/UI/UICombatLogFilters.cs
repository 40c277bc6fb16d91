/*
 * Holds the combat log filter state, which is either one character, enemies only, or nothing, and
 * never both at once. Every change, including clearing, fires OnFiltersChanged with this object,
 * so all subscribed buttons refresh their toggle state.
 */
using Onyx;

namespace Game.UI
{
    public class UICombatLogFilters : OnyxBehavior
    {
        public readonly OnyxEvent<UICombatLogFilters> OnFiltersChanged = new OnyxEvent<UICombatLogFilters>();

        public CharacterStats FilterCharacter { get; private set; }

        public bool FilterEnemies { get; private set; }

        public void SetFilter(CharacterStats t_character)
        {
            // Clicking character A twice sets the filter and then clears it. Passing null while
            // nothing is filtered also takes this branch.
            if (FilterCharacter == t_character)
            {
                ClearFilter();
            }
            else
            {
                FilterCharacter = t_character;
                // Choosing a character turns off the enemies filter, which keeps the two filters
                // exclusive.
                FilterEnemies = false;

                OnFiltersChanged.Trigger(this);
            }
        }

        public void SetFilterEnemy()
        {
            if (FilterEnemies)
            {
                ClearFilter();
            }
            else
            {
                FilterCharacter = null;
                // Choosing enemies drops any character filter for the same reason.
                FilterEnemies = true;

                OnFiltersChanged.Trigger(this);
            }
        }

        public void ClearFilter()
        {
            FilterCharacter = null;
            FilterEnemies = false;

            OnFiltersChanged.Trigger(this);
        }
    }
}
