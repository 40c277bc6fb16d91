/*
 * Loads the selected vendor's store icon into the attached UITexture with the GUI asset bundle
 * hint, and disables the texture whenever no icon ends up loaded.
 */
using System;
using JetBrains.Annotations;

namespace Game.UI
{
    [UsedImplicitly]
    [Serializable]
    public class UIVendorLogoGetter : UIParentSelectorListener<Vendor>
    {
        private UITexture m_texture;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_texture = GetComponent<UITexture>();
        }

        protected override void NotifySelectionChanged(Vendor selection)
        {
            base.NotifySelectionChanged(selection);

            if (selection != null && !string.IsNullOrEmpty(selection.GameData.StoreIconPath))
            {
                m_texture.mainTexture = ResourceManager.LoadTexture(selection.GameData.StoreIconPath, AssetBundleHint.GUI);
            }
            else
            {
                m_texture.mainTexture = null;
            }

            // Covers no vendor, an empty icon path, and a load that returns null.
            m_texture.enabled = m_texture.mainTexture != null;
        }
    }
}
