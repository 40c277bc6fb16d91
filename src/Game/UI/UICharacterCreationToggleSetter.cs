namespace Game.UI
{
    /// <summary>
    /// A base class for a UI component that makes a sprite light up like it's selected.
    /// It's based on a multi-sprite button and uses the toggle buttons on it.
    /// </summary>
    public abstract class UICharacterCreationToggleSetter : UICharacterCreationElementSetter
    {
        /// <summary>
        /// Gets a value indicating whether this instance is currently selected.
        /// </summary>
        /// <returns>true if this instance is currently selected.</returns>
        protected abstract bool GetIsSelected();

        /// <summary>
        /// Invokes when type of change has happened in character builder.
        /// </summary>
        /// <param name="type">Type of the change.</param>
        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);
            UpdateButtonVisuals();
        }

        /// <summary>
        /// Called when the current customization category is changed.
        /// </summary>
        /// <param name="category">The new category.</param>
        public override void SignalCustomizationCategoryChanged(UICharacterCreationCustomizationCategory.CustomizationCategory category)
        {
            base.SignalCustomizationCategoryChanged(category);
            UpdateButtonVisuals();
        }

        /// <summary>
        /// Updates the visual state of the button to the current selection.
        /// </summary>
        protected virtual void UpdateButtonVisuals()
        {
            bool selected = GetIsSelected();

            UIImageButtonRevised uiImageButton = GetComponent<UIImageButtonRevised>();
            if (uiImageButton)
            {
                uiImageButton.SetToggleState(selected);
            }

            UIMultiSpriteImageButton uiMultiSpriteImageButton = GetComponent<UIMultiSpriteImageButton>();
            if (uiMultiSpriteImageButton)
            {
                uiMultiSpriteImageButton.SetToggleState(selected);
            }
        }
    }
}
