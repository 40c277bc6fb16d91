/*
 * Keeps the DLC grid in step with ProductConfiguration's available packages, rebuilding it in
 * Awake and on every change event until the window is destroyed.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIDLCDisplayWindow : MonoBehaviour
    {
        public UIDLCDisplayItemGrid DLCItemGrid;
        public UIStretch BackgroundStretch;

        private void Awake()
        {
            ProductConfiguration.OnAvailablePackagesChanged.Subscribe(OnAvailablePackagesChanged);
            // Called once directly so the grid is filled before any change event arrives.
            OnAvailablePackagesChanged();
        }

        private void OnDestroy()
        {
            ProductConfiguration.OnAvailablePackagesChanged.Unsubscribe(OnAvailablePackagesChanged);
        }

        private void OnAvailablePackagesChanged()
        {
            DLCItemGrid.SetDLCs(ProductConfiguration.AvailablePackages);
            gameObject.SetActive(false);
            // Turning the object off and on again runs its components' disable and enable
            // callbacks once the grid holds the new entries, and leaves the window active.
            gameObject.SetActive(true);
        }
    }
}
