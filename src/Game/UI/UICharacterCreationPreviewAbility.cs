/*
 * Shows one chosen ability as an icon with a tooltip. Assigning SelectedObject stores the ability,
 * fires OnSelectedObjectChanged and then calls Reload. Reload points the tooltip trigger and the
 * UISprite at the new ability.
 */
using UnityEngine;
using Onyx;
using Game;
using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Represents a single item in the preview's list of selected abilities.
    /// </summary>
    [RequireComponent(typeof(UISprite))]
    public class UICharacterCreationPreviewAbility : OnyxBehavior, ISelectAnObjectMutable<UnlockableAbility>
    {
        #region Private References
        /// <summary>
        /// Allows the object to be tooltipped.
        /// </summary>
        private UITooltipContentTrigger m_tooltipTrigger;

        /// <summary>
        /// The sprite that shows this ability's icon.
        /// </summary>
        private UISprite m_sprite;
        #endregion // Private References

        #region Private Storage
        /// <summary>
        /// The ability this represents.
        /// </summary>
        private UnlockableAbility m_selectedObject;

        /// <summary>
        /// Backing event for OnSelectedObjectChanged.
        /// </summary>
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        #endregion // Private Storage

        #region ISelectAnObject Implementation
        /// <summary>
        /// The selected ability on this object.
        /// </summary>
        public UnlockableAbility SelectedObject
        {
            get
            {
                return m_selectedObject;
            }
            set
            {
                m_selectedObject = value;
                // Listeners are notified before Reload runs, so anything they read from this
                // object's sprite or tooltip at that moment still reflects the previous ability.
                OnSelectedObjectChanged.Trigger();
                // Reload runs on every assignment, including a repeat of the same ability, so the
                // tooltip and icon are always rewritten.
                Reload();
            }
        }

        /// <summary>
        /// Invoked when the selected ability on this object changes.
        /// </summary>
        public OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }
        #endregion // ISelectAnObject Implementation

        /// <summary>
        /// Refreshes the tooltip and icon from the selected ability.
        /// </summary>
        public void Reload()
        {
            // Components are found lazily, so Reload also works when the setter runs before any
            // start-up callback. The tooltip trigger is added to the GameObject if it is absent.
            if (!m_tooltipTrigger)
            {
                m_tooltipTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(gameObject);
            }
            m_tooltipTrigger.SetTooltipContent(SelectedObject);

            if (!m_sprite)
            {
                // The RequireComponent attribute on the class ensures this lookup finds a
                // UISprite.
                m_sprite = GetComponent<UISprite>();
            }
            InGameHUD.SetWidgetIcon(null, m_sprite, SelectedObject);
        }
    }
}
