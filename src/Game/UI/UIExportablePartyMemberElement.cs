/*
 * One entry in a list of exportable party members, selected by a PartyMemberData. Setting a
 * different SelectedObject reloads the name, class line and portrait, decides which export buttons
 * are visible, and then fires OnSelectedObjectChanged. The four button handlers get the
 * character's GameObject from GetCharacterObject, which prefers the live party member and
 * otherwise loads one from saved data and keeps it inactive in m_cachedObject. That cached copy is
 * destroyed on reload and when the element is disabled. Handlers are wired once on awake, and only
 * for buttons that are assigned.
 */
namespace Game.UI
{
    using Onyx;
    using TMPro;
    using UnityEngine;

    public class UIExportablePartyMemberElement : OnyxBehavior, ISelectAnObjectMutable<PartyMemberData>, ISelectAnObject<PartyMemberData>
    {
        private PartyMemberData m_selectedObject;
        [SerializeField]
        private UIIsButton m_steamUploadButton;
        [SerializeField]
        private UIIsButton m_exportToFileButton;
        [SerializeField]
        private UIIsButton m_abilityTreeButton;
        [SerializeField]
        private UIIsButton m_summaryButton;
        [SerializeField]
        private TMP_Text m_nameLabel;
        [SerializeField]
        private TMP_Text m_classLabel;
        [SerializeField]
        private UITexture m_portrait;
        /// <summary>
        /// This element owns the loaded copy: it is created lazily and destroyed on Reload or
        /// OnyxDisable.
        /// </summary>
        private GameObject m_cachedObject;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            if (this.m_steamUploadButton != null)
            {
                UIEventListener.Get(this.m_steamUploadButton).onClick += new System.Action<GameObject>(this.OnSteamUpload);
            }
            if (this.m_exportToFileButton != null)
            {
                UIEventListener.Get(this.m_exportToFileButton).onClick += new System.Action<GameObject>(this.OnExportToFile);
            }
            if (this.m_abilityTreeButton != null)
            {
                UIEventListener.Get(this.m_abilityTreeButton).onClick += new System.Action<GameObject>(this.OnAbilityTree);
            }
            if (this.m_summaryButton != null)
            {
                UIEventListener.Get(this.m_summaryButton).onClick += new System.Action<GameObject>(this.OnSummary);
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (this.m_cachedObject != null)
            {
                Destroy(this.m_cachedObject);
                this.m_cachedObject = null;
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            if (this.m_steamUploadButton != null)
            {
                // Start hides the Steam button when the app does not use Steam. Reload sets it
                // again and also takes packaged characters into account.
                this.m_steamUploadButton.gameObject.SetActive(SteamManager.AppUsesSteam);
            }
        }

        private GameObject GetCharacterObject()
        {
            // A live party member reference wins, and no cached copy is made in that case.
            if (this.SelectedObject.PartyMemberReference != null)
            {
                return this.SelectedObject.PartyMemberReference.gameObject;
            }
            // The copy is loaded once per selection and reused until Reload or disabling destroys
            // it.
            if (this.m_cachedObject == null)
            {
                this.m_cachedObject = SingletonBehavior<PartyManager>.Instance.LoadPartyMemberData(this.SelectedObject.PartyMemberReferenceGuid);
                // The copy is deactivated right after loading so it does not run as an active
                // object.
                this.m_cachedObject.SetActive(false);
            }
            return this.m_cachedObject;
        }

        private void OnAbilityTree(GameObject sender)
        {
            GameObject characterObject = this.GetCharacterObject();
            // The current window suspends in favour of the ability selection window before the
            // tree is shown.
            SingletonBehavior<UIWindowManager>.Instance.SuspendFor(UISingletonHudWindow<UIAbilitySelectionManager>.Instance);
            UISingletonHudWindow<UIAbilitySelectionManager>.Instance.ShowAbilityTreeWindow(characterObject);
        }

        private void OnExportToFile(GameObject sender)
        {
            GameObject character = this.GetCharacterObject();
            CharacterExportMetadata metadata = CharacterExporter.ExportCharacter(character);
            // A null export result shows no message; on success the confirmation includes the
            // exported name.
            if (metadata != null)
            {
                UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(0x13c0), GuiStringTable.Format(0x13cd, new object[] { metadata.Name }));
            }
        }

        private void OnSteamUpload(GameObject sender)
        {
            GameObject character = this.GetCharacterObject();
            CharacterExportMetadata metadata = CharacterExporter.ExportCharacter(character);
            if (metadata != null)
            {
                // Uploading first exports the character and then asks to upload the resulting
                // metadata; nothing happens if the export returns null.
                metadata.QueryToUploadToSteam();
            }
        }

        private void OnSummary(GameObject sender)
        {
            GameObject characterObject = this.GetCharacterObject();
            UISingletonHudWindow<UIImportAdventurerManager>.Instance.ShowWindowPreview(characterObject, null);
        }

        private void Reload()
        {
            // The previous selection's cached copy is destroyed so GetCharacterObject loads one
            // for the new selection.
            if (this.m_cachedObject != null)
            {
                Destroy(this.m_cachedObject);
                this.m_cachedObject = null;
            }
            CharacterExportMetadata exportedCharacter = CharacterExporter.GetExportedCharacter(this.SelectedObject.PartyMemberReferenceGuid);
            // Characters whose exported metadata is packaged with the game hide both export
            // buttons. Characters with no metadata keep them, and the Steam button still needs the
            // app to use Steam.
            bool isPackagedWithGame = (exportedCharacter != null) && (exportedCharacter.LoadedStatus == UserGeneratedContentMetadata.Status.PackagedWithGame);
            this.m_exportToFileButton.gameObject.SetActive(!isPackagedWithGame);
            this.m_steamUploadButton.gameObject.SetActive(SteamManager.AppUsesSteam && !isPackagedWithGame);
            if (this.m_nameLabel != null)
            {
                this.m_nameLabel.text = IDisplayNameUtilities.GetName(this.SelectedObject);
            }
            if (this.m_classLabel != null)
            {
                // The class line formats the ordinal of the level plus the class title, so level 3
                // passes Ordinal.Get(3) as the first argument.
                this.m_classLabel.text = GuiStringTable.Format(0x5cd, new object[] { Ordinal.Get(this.SelectedObject.Level), this.SelectedObject.ClassTitle });
            }
            if (this.m_portrait != null)
            {
                this.m_portrait.mainTexture = this.SelectedObject.SmallPortrait;
            }
        }

        public PartyMemberData SelectedObject
        {
            get
            {
                return this.m_selectedObject;
            }
            set
            {
                // This is a reference comparison, so reassigning the same object does nothing.
                // Reload runs before the event, so listeners see updated labels.
                if (this.m_selectedObject != value)
                {
                    this.m_selectedObject = value;
                    this.Reload();
                    this.m_onSelectedObjectChanged.Trigger();
                }
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return this.m_onSelectedObjectChanged;
            }
        }
    }
}
