/*
 * Relays every change of the parent selector's character as its own selection-changed event.
 * Listeners of the class selection can then re-read SelectedObject whenever the character changes.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
    [ClassTooltip("Selector component that selects the base class of the parent selected character.")]
    public class UICharacterCreationPendingClassSelector : UIParentSelectorListener<CharacterCreationCharacter>, ISelectAnObject<CharacterClassGameData>
    {
        /// <summary>
        /// One event instance is created per component and handed out by the property, so all
        /// subscribers share it.
        /// </summary>
        private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        public CharacterClassGameData SelectedObject
        {
            get { return null; }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }

        protected override void NotifySelectionChanged(CharacterCreationCharacter selection)
        {
            base.NotifySelectionChanged(selection);

            OnSelectedObjectChanged.Trigger();
        }
    }
}
