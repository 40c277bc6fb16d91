/*
 * Removes its own GameObject as soon as the ShipAppearance on its direct parent reports a new ship
 * model, so content placed on the old model goes with it.
 */
using UnityEngine;
using Game;

public class UIShipModelListener : MonoBehaviour 
{
  private ShipAppearance m_parentShipAppearance;

  private void Awake()
  {
    // Only the direct parent is checked; if it has no ShipAppearance, this object is never removed
    // by this class.
    m_parentShipAppearance = transform.parent.GetComponent<ShipAppearance>();
    if(m_parentShipAppearance != null)
    {
      m_parentShipAppearance.OnShipModelChanged.Subscribe(OnShipModelChanged);
    }
  }

  private void OnDestroy()
  {
    if(m_parentShipAppearance != null)
    {
      m_parentShipAppearance.OnShipModelChanged.Unsubscribe(OnShipModelChanged);
    }
  }

  private void OnShipModelChanged()
  {
    ResourceManager.DestroyGameObject(gameObject);
  }
}
