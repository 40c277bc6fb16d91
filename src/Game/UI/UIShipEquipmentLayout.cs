using UnityEngine;
using Onyx;

namespace Game.UI
{
  /// <summary>
  /// Identifies this as a root object for a ship equipment layout.
  /// </summary>
  [ClassTooltip("Identifies this as a root object for a ship equipment layout.")]
  public class UIShipEquipmentLayout : OnyxBehavior
  {
    [Tooltip("The ship type this layout represents.")]
    [SerializeField]
    private GameData.ShipType m_shipType;
    /// <summary>
    /// Gets the ship type this layout represents.
    /// </summary>
    public GameData.ShipType ShipType
    {
      get
      {
        return m_shipType;
      }
    }
  }
}
