/*
 * Binds one ModData to a row of the mod menu and turns the row's buttons into ModManager calls.
 * Load must run first: it stores the mod, fills the labels, screenshot and checkbox, and shows or
 * hides the Up, Down, mod page, version error and publish controls. Most handlers return early
 * while no mod is loaded. Delete and publish first open a dialog and act only when it is accepted.
 * Handlers are hooked in Awake and unhooked in OnDestroy.
 */
using Game;
using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIModItem : MonoBehaviour
    {
        [SerializeField]
        private UITexture ScreenshotTexture;

        [SerializeField]
        private TMPro.TextMeshPro NameLabel;

        [SerializeField]
        private TMPro.TextMeshPro DescriptionLabel;

        [SerializeField]
        private TMPro.TextMeshPro VersionLabel;

        [SerializeField]
        private UIMultiSpriteImageButton EnabledCheckbox;

        [SerializeField]
        private UIMultiSpriteImageButton DeleteButton;

        [SerializeField]
        private UIMultiSpriteImageButton ModPageButton;

        [SerializeField]
        private UIImageButtonRevised UpButton;

        [SerializeField]
        private UIImageButtonRevised DownButton;

        [SerializeField]
        private GameObject VersionError;

        [SerializeField]
        private Texture2D DefaultTexture;

        [SerializeField]
        private GameObject SteamWorkshopPublishButton;

        /// <summary>
        /// Added to the delete button's text object if missing, so Load can switch its label
        /// between two string ids per mod.
        /// </summary>
        DatabaseStringLabel m_deleteButtonLabel;

        private ModData mod = null;

        /// <summary>
        /// These are optional colour components on the name and description labels; either may be
        /// missing, so Load tests them before use.
        /// </summary>
        private UIFetchColor nameColor;
        private UIFetchColor descColor;

        private void Awake()
        {
            EnabledCheckbox.OnToggleStateChanged.Subscribe(OnCheckboxToggleStateChanged);
            DeleteButton.onClick += OnDeleteButtonClicked;
            ModPageButton.onClick += OnModPageButtonClicked;
            UIEventListener.Get(UpButton).onClick += OnMoveUp;
            UIEventListener.Get(DownButton).onClick += OnMoveDown;

            if (SteamWorkshopPublishButton != null)
            {
                UIEventListener.Get(SteamWorkshopPublishButton).onClick += OnSteamWorkshopPublish;
            }

            nameColor = ComponentUtils.GetComponent<UIFetchColor>(NameLabel);
            descColor = ComponentUtils.GetComponent<UIFetchColor>(DescriptionLabel);

            m_deleteButtonLabel = ResourceManager.GetOrAddComponent<DatabaseStringLabel>(DeleteButton.TextLabel.gameObject);
        }

        protected void OnDestroy()
        {
            EnabledCheckbox.OnToggleStateChanged.Unsubscribe(OnCheckboxToggleStateChanged);
            DeleteButton.onClick -= OnDeleteButtonClicked;
            ModPageButton.onClick -= OnModPageButtonClicked;
            UIEventListener.Get(UpButton).onClick -= OnMoveUp;
            UIEventListener.Get(DownButton).onClick -= OnMoveDown;
        }

        private void OnDeleteButtonClicked(GameObject sender)
        {
            if (mod == null)
                return;

            // The confirmation text is string 4966 for mods loaded from Steam UGC and 4912
            // otherwise, formatted with the mod title.
            UIMessageBox messageBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.AcceptCancel, "", GuiStringTable.Format(mod.IsLoadedFromSteamUGC ? 4966 : 4912, mod.Title));
            // The mod is deleted only when the dialog is accepted; cancelling leaves it in place.
            messageBox.OnDialogAffirmative += (sender2) => ModManager.Delete(mod);
        }

        private void OnModPageButtonClicked(GameObject sender)
        {
            if (mod == null)
                return;

            string nexusModsPageUrl = "https://www.nexusmods.com/pillarsofeternity2";
            // An empty or missing mod URL falls back to the fixed page above.
            string url = !string.IsNullOrEmpty(mod.Url) ? mod.Url : nexusModsPageUrl;
            SteamManager.OpenWebUrl(url);
        }

        private void OnSteamWorkshopPublish(GameObject sender)
        {
            // A mod whose manifest already marks it as a Steam item gets a prompt for update text.
            // Any other mod is published as new after a message box whose checkbox must be ticked.
            if (mod.Manifest.IsSteamItem)
            {
                UIStringPromptBox stringPromptBox = UIWindowManager.ShowStringPrompt(4971, "");
                stringPromptBox.SetDirectionsText(GuiStringTable.GetText(4972));
                stringPromptBox.OnDialogAffirmative += OnSteamWorkshopUpdateConfirm;
            }
            else
            {
                UIMessageBox messageBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.AcceptCancel, GuiStringTable.GetText(4967), GuiStringTable.GetText(4969));
                messageBox.SetCheckBoxLabel(4973);
                messageBox.SetCheckBoxRequired(true);
                messageBox.OnDialogAffirmative += OnSteamWorkshopPublishConfirm;
            }
        }

        private void OnSteamWorkshopUpdateConfirm(UIStringPromptBox sender)
        {
            SteamWorkshopUploader.UploadToSteamWorkshop(mod.Manifest, sender.Text);
        }

        private void OnSteamWorkshopPublishConfirm(UIMessageBox sender)
        {
            SteamWorkshopUploader.UploadToSteamWorkshop(mod.Manifest, "Uploading new mod.");
        }

        private void OnMoveUp(GameObject sender)
        {
            if (mod == null)
                return;

            ModManager.MoveModLoadIndexUp(mod);
        }

        private void OnMoveDown(GameObject sender)
        {
            if (mod == null)
                return;

            ModManager.MoveModLoadIndexDown(mod);
        }

        private void OnCheckboxToggleStateChanged(UIMultiSpriteImageButton sender, bool toggleState)
        {
            if (mod == null)
                return;

            // The enabled state is set by folder name, not by the ModData object.
            ModManager.SetEnabled(mod.FolderName, toggleState);
        }

        public void Load(ModData mod, int index)
        {
            this.mod = mod;
            // With an author set, string 4909 shows title and author together; otherwise only the
            // title is shown.
            NameLabel.text = !string.IsNullOrEmpty(mod.Manifest.Author) ? GuiStringTable.Format(4909, mod.Title, mod.Manifest.Author) : mod.Title;
            DescriptionLabel.text = mod.Manifest.GetDescription();
            VersionLabel.text = GuiStringTable.Format(4908, mod.Manifest.ModVersion, mod.Manifest.SupportedGameVersion.Min, mod.Manifest.SupportedGameVersion.Max);
            EnabledCheckbox.SetToggleState(mod.Enabled);

            // Texture2D converts to bool through Unity's null check, so a missing or destroyed
            // thumbnail shows DefaultTexture.
            ScreenshotTexture.mainTexture = (mod.Thumb)? mod.Thumb : DefaultTexture;
            ModPageButton.gameObject.SetActive(!string.IsNullOrEmpty(mod.Url));
            // index is the row position. With ModCount 3, row 0 hides Up and row 2 hides Down, so
            // the first row can't move up and the last can't move down.
            UpButton.gameObject.SetActive(index != 0);
            DownButton.gameObject.SetActive(index != (ModManager.ModCount - 1));
            VersionError.SetActive(!mod.Valid);

            if (SteamWorkshopPublishButton != null)
            {
                // Publishing is offered only for mods not loaded from Steam UGC that have DevMode
                // set.
                SteamWorkshopPublishButton.SetActive(!mod.IsLoadedFromSteamUGC && mod.DevMode);
            }

            // Modify "Delete" button based on mod type.
            m_deleteButtonLabel.SetString(StringTableType.Gui, !mod.IsLoadedFromSteamUGC ? 1453 : 4965, Game.GameData.Gender.Neuter);


            // Enabled mods get yellow name and description text; disabled ones get gray.
            if (nameColor)
            {
                nameColor.SetColor(mod.Enabled ? PresetColor.Yellow : PresetColor.Gray);
            }

            if (descColor)
            {
                descColor.SetColor(mod.Enabled ? PresetColor.Yellow : PresetColor.Gray);
            }
        }
    }
}
