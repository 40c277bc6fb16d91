/*
 * Relays HUD alerts to every subscribed action button; each button ignores types other than its
 * own. Alert starts a button's flashing and Cancel stops it.
 */
namespace Game.UI
{
    public static class UIHudAlerts
    {
        public delegate void HudAlertDelegate(UIActionBarOnClick.ActionType alertType);
        public static HudAlertDelegate OnAlertStart;
        public static HudAlertDelegate OnAlertEnd;

        public static void Alert(UIActionBarOnClick.ActionType alertType)
        {
            // Calling a null delegate throws, so broadcasts with no listeners are skipped.
            if (OnAlertStart != null)
            {
                OnAlertStart(alertType);
            }
        }
        public static void Cancel(UIActionBarOnClick.ActionType alertType)
        {
            if (OnAlertEnd != null)
            {
                OnAlertEnd(alertType);
            }
        }
    }
}
