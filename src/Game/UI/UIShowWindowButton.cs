/*
 * Makes a button show, or toggle, a window picked by WindowType. Every frame it greys itself out
 * when the target window cannot show. A click is ignored during an item drag or a drop this frame.
 * The world map overview button opens the current city's map instead whenever the current map
 * belongs to a city.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIShowWindowButton : OnyxBehavior
    {
        [Tooltip("The window to show. Not all types are supported.")]
        public WindowType WindowType;

        [Tooltip("If set, suspends other windows before attempting to show this one.")]
        public bool SuspendOthers = false;

        [Tooltip("If set, toggles the window instead of just showing it.")]
        public bool Toggle = false;

        UIIsButton m_button;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_button = GetComponent<UIIsButton>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // The target window is looked up again every frame, so the enabled state follows map
            // changes.
            UIHudWindow window = GetTargetWindow();
            m_button.SetEnabled(window != null && window.CanShow());
        }

        void OnClick()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            // Stops a drop onto this button from also counting as a click on it.
            if ((UIGlobalInventory.Instance.IsDraggingItem || UIInventoryItemReciever.RecievedThisFrame))
            {
                return;
            }

            UIHudWindow window = GetTargetWindow();
            if (window != null)
            {
                Trigger(window);
            }
        }

        UIHudWindow GetTargetWindow()
        {
            // Handle city map specially
            if (WindowType == WindowType.WorldMapOverview && !DataObject.IsNullOrEmpty(UICityMapManager.GetCityForMap(GameState.Instance.CurrentMap)))
            {
                // This side effect happens on every lookup, including the per-frame one in
                // OnyxUpdate, not only on click.
                WorldMapGlobal.Instance.AllowTravel = false;
                return UICityMapManager.GetMapWindowForCity(UICityMapManager.GetCityForMap(GameState.Instance.CurrentMap));
            }
            return UIWindowManager.Instance.GetWindowByType(WindowType);
        }

        void Trigger(UIHudWindow window)
        {
            // In toggle mode SuspendOthers has no effect.
            if (Toggle)
            {
                window.Toggle();
            }
            else
            {
                if (SuspendOthers)
                {
                    UIWindowManager.Instance.SuspendFor(window);
                }
                window.ShowWindow();
            }
        }
    }
}
