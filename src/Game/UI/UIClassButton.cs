/*
 * A button that stands for one character class: it listens to a parent class selector and is
 * itself a selectable holding its own class. Clicking pushes its class into the parent selector
 * when that selector is mutable. Each parent change toggles the button on only when the parent's
 * selection equals its own class. Hovering shows the class name as a tooltip.
 */
using System;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UIClassButton : UIParentSelectorListener<CharacterClassGameData>, ISelectAnObjectMutable<CharacterClassGameData>
    {
        private CharacterClassGameData m_selectedObject;
        private UIMultiSpriteImageButton m_button;

        public CharacterClassGameData SelectedObject
        {
            get
            {
                return m_selectedObject;
            }
            set
            {
                // The change event fires only on an actual change, so assigning the same class
                // again notifies no one.
                if (m_selectedObject != value)
                {
                    m_selectedObject = value;
                    OnSelectedObjectChanged.Trigger();
                }
            }
        }

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }

        /// <summary>
        /// Hiding the global tooltip here keeps it from lingering over a button that has just been
        /// disabled.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            UIBaseTooltip.GlobalHide();
        }

        /// <summary>
        /// A read-only parent selector is left untouched, so clicking under one has no effect.
        /// </summary>
        private void OnClick()
        {
            if (ParentSelector is ISelectAnObjectMutable<CharacterClassGameData>)
            {
                ((ISelectAnObjectMutable<CharacterClassGameData>)ParentSelector).SelectedObject = SelectedObject;
            }
        }

        private void OnTooltip(bool state)
        {
            if (state)
            {
                UIActionBarTooltip.GlobalShow(GetComponentInChildren<UIWidget>(), SelectedObject.GetDisplayName());
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        protected override void NotifySelectionChanged(CharacterClassGameData selection)
        {
            base.NotifySelectionChanged(selection);
            if (m_button == null)
            {
                m_button = GetComponent<UIMultiSpriteImageButton>();
            }
            // A null parent selection leaves the button toggled off.
            m_button.SetToggleState(selection != null && selection.Equals(SelectedObject));
        }

        /// <summary>
        /// The button is fetched lazily here too, because this can be called before any selection
        /// notification has arrived.
        /// </summary>
        public void SetEnable(bool enable)
        {
            if (m_button == null)
            {
                m_button = GetComponent<UIMultiSpriteImageButton>();
            }
            m_button.SetEnabled(enable);
        }
    }
}
