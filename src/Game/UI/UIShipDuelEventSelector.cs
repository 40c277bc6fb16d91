using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Selector for ship events.
    /// </summary>
    public class UIShipDuelEventSelector : UISelectAnObject<ShipDuelEventInstance> { }
}
