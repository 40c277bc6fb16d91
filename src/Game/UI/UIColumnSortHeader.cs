/*
 * Shows a clickable column header that finds its sort group among its parents and forwards clicks
 * to it. It shows an arrow sprite when the group's current key equals its own Key. It subscribes
 * to the group's change event in Awake and removes that handler in OnDestroy.
 */
namespace Game.UI
{
    using System;
    using UnityEngine;

    public class UIColumnSortHeader : MonoBehaviour
    {
        [Tooltip("String identifying what value this element sorts on.")]
        public string Key;

        [Tooltip("Name of the ascending (Up) arrow sprite.")]
        public string AscendingSprite;

        [Tooltip("Name of the descending (Down) arrow sprite.")]
        public string DescendingSprite;

        public UISprite ArrowSprite;

        private UIColumnSortGroup m_group;
         
        private void Awake()
        {
            // Passing true also searches inactive objects; the first entry returned is used as the
            // group.
            UIColumnSortGroup[] componentsInParent = base.GetComponentsInParent<UIColumnSortGroup>(true);
            if (componentsInParent == null || componentsInParent.Length < 1)
            {
                Debug.LogError(("UIColumnSortHeader '" + base.name) + "' has no UIColumnSortGroup parent.", this);
                // With no group, the header never subscribes, and OnClick does nothing.
                return;
            }
            this.m_group = componentsInParent[0];
            this.m_group.OnSortMethodChanged += new UIColumnSortGroup.SortMethodChanged(this.OnParentSortChanged);
        }

        private void OnDestroy()
        {
            if (this.m_group != null)
            {
                // A freshly built delegate still removes the handler, because delegate equality
                // compares target and method.
                this.m_group.OnSortMethodChanged -= new UIColumnSortGroup.SortMethodChanged(this.OnParentSortChanged);
            }
        }

        private void OnClick()
        {
            if (this.m_group)
            {
                this.m_group.NotifyChildClicked(this);
            }
        }

        private void OnParentSortChanged(string key, bool ascending)
        {
            // Every header with the same Key shows the arrow; all others hide theirs.
            if (key == this.Key)
            {
                this.ArrowSprite.gameObject.SetActive(true);
                // Ascending shows AscendingSprite and descending shows DescendingSprite.
                this.ArrowSprite.spriteName = (!ascending) ? this.DescendingSprite : this.AscendingSprite;
            }
            else
            {
                this.ArrowSprite.gameObject.SetActive(false);
            }
        }
    }
}
