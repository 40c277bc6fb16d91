/*
 * Rebuilds the list of tactical event entries whenever TacticalModeManager reports a change in
 * event order. It subscribes in Awake and unsubscribes in Destroy. Each rebuild activates one
 * UITacticalModeEvent clone per visible event, in the manager's order.
 */
using Game.TacticalMode;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// UI class to display a list of tactical mode events.
    /// </summary>
    public class UITacticalModeEventList : UIPopulator
    {
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            TacticalModeManager.OnEventOrderChanged.Subscribe(OnEventOrderChanged);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            TacticalModeManager.OnEventOrderChanged.Unsubscribe(OnEventOrderChanged);
        }

        private void OnEventOrderChanged()
        {
            Reload();
        }

        /// <summary>
        /// Reload UI elements.
        /// </summary>
        private void Reload()
        {
            // Starts with Populate(0) before activating clones; when no manager instance exists,
            // nothing is added after it.
            Populate(0);

            if (TacticalModeManager.Instance != null)
            {
                foreach (TacticalEvent tacticalEvent in TacticalModeManager.Instance.Events)
                {
                    // Hidden events get no entry.
                    if (!tacticalEvent.IsVisible)
                    {
                        continue;
                    }

                    UITacticalModeEvent eventUI = this.ActivateClone<UITacticalModeEvent>();
                    eventUI.SelectedObject = tacticalEvent;
                }
            }
        }
    }
}
