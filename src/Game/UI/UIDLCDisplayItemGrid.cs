/*
 * Fills a grid with one entry per free add-on package. UIDLCDisplayItemGrid keeps the list passed
 * to SetDLCs and rebuilds on each call, activating a UIDLCDisplayGridItem clone only for packages
 * that ProductConfiguration reports as free. Each item's SetInfo uses the owned flag to show or
 * hide the owned marker and to pick colours for both texts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIDLCDisplayGridItem : MonoBehaviour
    {
        public TextMeshPro DLCTitle;
        public TextMeshPro DLCDescription;
        public UISprite OwnedSprite;

        /// <summary>
        /// Set in Awake from the title text object, so SetInfo relies on Awake having run and on
        /// DLCTitle carrying a UIFetchColor.
        /// </summary>
        private UIFetchColor m_titleFetchColor;

        private UIFetchColor m_descriptionFetchColor;

        private void Awake()
        {
            m_titleFetchColor = DLCTitle.GetComponent<UIFetchColor>();
            m_descriptionFetchColor = DLCDescription.GetComponent<UIFetchColor>();
        }

        public void SetInfo(string title, string description, bool owned)
        {
            DLCTitle.text = title;
            DLCDescription.text = description;
            if (owned)
            {
                OwnedSprite.gameObject.SetActive(true);
                m_titleFetchColor.SetColor(PresetColor.BrownNeutral);
                m_descriptionFetchColor.SetColor(PresetColor.White);
            }

            else
            {
                OwnedSprite.gameObject.SetActive(false);
                m_titleFetchColor.SetColor(PresetColor.BrownInactive);
                m_descriptionFetchColor.SetColor(PresetColor.BrownInactive);
            }
        }
    }

    public class UIDLCDisplayItemGrid : UIPopulator
    {
        private List<ProductConfiguration.AvailablePackage> m_availableDLCs = new List<ProductConfiguration.AvailablePackage>();

        public void SetDLCs(List<ProductConfiguration.AvailablePackage> availableDLCs)
        {
            // Stores the caller's list itself, not a copy.
            m_availableDLCs = availableDLCs;
            Refresh();
        }

        private void Refresh()
        {
            Populate(0);
            for (var i = 0; i < m_availableDLCs.Count; i++)
            {
                // Packages that are not free get no entry at all.
                if (ProductConfiguration.IsPackageFree(m_availableDLCs[i].GetPackage()))
                {
                    var item = ActivateClone<UIDLCDisplayGridItem>();
                    // Ownership is a bit test: with ActivePackage 0b0101 and a package value of
                    // 0b0100, the AND gives 0b0100, which is nonzero, so the entry is shown as
                    // owned.
                    item.SetInfo(m_availableDLCs[i].GetTitle(), m_availableDLCs[i].GetDestription(), (ProductConfiguration.ActivePackage & m_availableDLCs[i].GetPackage()) != 0);
                }
            }
        }
    }
}
