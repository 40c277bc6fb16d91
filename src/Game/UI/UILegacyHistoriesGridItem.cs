/*
 * Draws one row in the legacy-history list: the row's position number, the history name, and a
 * marker for histories that cannot be edited. Its clicks are forwarded to the
 * UILegacyHistoryManager singleton. Delete and rename buttons appear only in main-menu mode, and
 * this is checked each time the row is enabled. The manager decides selection, deletion and
 * renaming; the row only hands back its History.
 */
namespace Game.UI
{
    using System;
    using TMPro;
    using UnityEngine;

    public class UILegacyHistoriesGridItem : MonoBehaviour
    {
        public UIEditButton DeleteButton;
        public TextMeshPro Number;
        public UISprite PremadeHistorySprite;
        public UIEditButton RenameButton;
        [SerializeField]
        public LegacyGameHistory History;
        public UIMultiSpriteImageButton Button;

        private void DeleteClicked(UIEditButton.EditButtonType type)
        {
            UISingletonHudWindow<UILegacyHistoryManager>.Instance.OnDeleteClicked(this.History);
        }

        private void OnEnable()
        {
            this.DeleteButton.gameObject.SetActive(UISingletonHudWindow<UILegacyHistoryManager>.Instance.Mode == UILegacyHistoryManager.UIMode.MainMenu);
            this.RenameButton.gameObject.SetActive(UISingletonHudWindow<UILegacyHistoryManager>.Instance.Mode == UILegacyHistoryManager.UIMode.MainMenu);
        }

        private void OnHistoryClicked(GameObject go)
        {
            UISingletonHudWindow<UILegacyHistoryManager>.Instance.SetSelectedHistory(this.History);
        }

        private void RenameClicked(UIEditButton.EditButtonType type)
        {
            UISingletonHudWindow<UILegacyHistoryManager>.Instance.OnRenameClicked(this.History);
        }

        /// <summary>
        /// index is the zero-based position among shown rows, so 0 displays "1.". The grid passes
        /// its count of shown rows, not the list index.
        /// </summary>
        public void SetHistory(int index, LegacyGameHistory history)
        {
            this.History = history;
            this.Number.text = $"{index + 1}.";
            this.Button.TextLabel.text = this.History.Name;
            // Histories with CanEdit false get the PremadeHistorySprite marker.
            bool isPremade = (history != null) && !history.CanEdit;
            this.PremadeHistorySprite.gameObject.SetActive(isPremade);
        }

        /// <summary>
        /// Handlers are attached once, so a row reused for another history needs no rewiring; they
        /// always act on the current History.
        /// </summary>
        private void Start()
        {
            this.Button.onClick += new Action<GameObject>(this.OnHistoryClicked);
            this.DeleteButton.OnEditButtonClicked += new Action<UIEditButton.EditButtonType>(this.DeleteClicked);
            this.RenameButton.OnEditButtonClicked += new Action<UIEditButton.EditButtonType>(this.RenameClicked);
        }
    }
}
