/*
 * Returns the display name of whichever player ship is active at the moment of each call, asking
 * the ship manager every time.
 */
using Game.GameData;
using JetBrains.Annotations;
using Onyx;

namespace Game
{
    [UsedImplicitly]
    public class PlayerShipNameProxy : OnyxBehavior, IDisplayName
    {
        public string GetName(Gender gender)
        {
            var playerShip = ShipManager.Instance.GetActivePlayerShip();
            return playerShip.GetName(gender);
        }
    }
}
