/*
 * Lets the player choose one of a joining companion's progression tables and then passes the
 * companion on to the party. SetData gathers the companion's data, stats, portrait and a scratch
 * creation character by Guid. ReloadData fills the title, prompt, portrait and one radio button
 * per table. The chosen index drives Preview, which builds the scratch character and opens its
 * ability tree, and Accept, which writes the table to the stats before processing the pending
 * party add.
 */
using UnityEngine;
using Game.GameData;
using System;
using TMPro;
using Onyx;

namespace Game.UI
{
    public class UIPartyClassSelection : UISingletonHudWindow<UIPartyClassSelection>
    {
        /// <summary>
        /// True between SetData and ResetData, since only the companion data reference is checked.
        /// </summary>
        public bool IsSelectingClass
        {
            get
            {
                return m_companion != null;
            }
        }
        public TextMeshPro Title;
        public TextMeshPro Text;

        public UIRadioButtonGroup OptionGroup;
        /// <summary>
        /// Button i stands for progression table i; tables beyond the array length get no button.
        /// </summary>
        public UIPartyClassSelectionButton[] ButtonOptions = new UIPartyClassSelectionButton[3];

        public UITexture PortraitTexture;

        public UIMultiSpriteImageButton AcceptButton;
        public UIMultiSpriteImageButton PreviewButton;

        public UIWidget CloseButton;

        private GameObject m_companionObj;
        private CompanionGameData m_companion;
        private CharacterStatsMutable m_companionStats;

        private Portrait m_companionPortrait;
        /// <summary>
        /// Index into both ButtonOptions and the companion's ProgressionTables; only the radio
        /// group changes it, so it persists across openings.
        /// </summary>
        private int m_selectedIndex;
        private CharacterCreationCharacter m_character = new CharacterCreationCharacter();

        protected override void OnyxStart()
        {
            base.OnyxStart();
            OptionGroup.OnRadioSelectionChanged += OnChangeOption;
            AcceptButton.onClick += OnAccept;
            PreviewButton.onClick += OnPreview;
            if(CloseButton)
            {
                // The optional close widget accepts the current choice rather than dismissing
                // without one.
                UIEventListener.Get(CloseButton).onClick += OnAccept;
            }
        }

        protected override void OnyxDestroy()
        {
            if (UIWindowManager.Instance)
            {
                UIWindowManager.Instance.WindowDestroyed(this);
            }

            AcceptButton.onClick -= OnAccept;
            PreviewButton.onClick -= OnPreview;

            base.OnyxDestroy();
        }

        protected override void Show()
        {
            ReloadData();
        }

        protected override bool Hide(bool forced)
        {
            return base.Hide(forced);
        }

        public void ShowWindowScripted(bool forceShow = false)
        {
            // Reloads when the window is already open or opens now; if it cannot open, nothing is
            // refreshed.
            if (WindowActive() || ShowWindow())
            {
                ReloadData();
            }
        }

        private void OnChangeOption(UIMultiSpriteImageButton button)
        {
            // A button not found in the array leaves the previous index in place.
            for(int i = 0; i < ButtonOptions.Length; ++i)
            {
                if(ButtonOptions[i].Button == button)
                {
                    m_selectedIndex = i;
                    break;
                }
            }
        }

        private void OnPreview(GameObject sender)
        {
            if(UISingletonHudWindow<UIAbilitySelectionManager>.Instance != null)
            {
                // Cleared first so repeated previews of different tables don't stack class levels
                // on the same scratch character.
                IHasCharacterClassesUtility.ClearCharacterClassProgress(m_character);
                CharacterProgressionTableGameData tableData = m_companion.ProgressionTables[m_selectedIndex];
                IHasCharacterClassesUtility.IncrementClassLevel(m_character, tableData.DefaultClass);
                if (!DataObject.IsNullOrEmpty(tableData.MultiClass))
                {
                    IHasCharacterClassesUtility.IncrementClassLevel(m_character, tableData.MultiClass);
                }
                foreach (var subclass in tableData.Subclasses)
                {
                    // Each subclass is stored on the level data keyed by the class it belongs to.
                    m_character.AllClassLevelData[subclass.ForClass].CharacterSubClass = subclass;
                }
                m_character.CalculateAutoGrantAbilities(tableData, m_character.StartingLevel);
                // This window is suspended for the ability selection window, which shows the tree
                // with a Close button layout.
                UIWindowManager.Instance.SuspendFor(UISingletonHudWindow<UIAbilitySelectionManager>.Instance);
                UISingletonHudWindow<UIAbilitySelectionManager>.Instance.ShowPreviewAbilityTreeWindow(m_character, UIAbilitySelectionManager.ButtonLayout.Close, m_companion.ProgressionTables[m_selectedIndex].DefaultClass);
            }
            
        }

        private void OnAccept(GameObject sender)
        {
            // An index past the table count, possible when buttons outnumber tables, leaves the
            // stats' table unchanged.
            if (m_selectedIndex < m_companion.ProgressionTables.Count)
            {
                m_companionStats.SetProgressionTable(m_companion.ProgressionTables[m_selectedIndex]);
            }

            // Taken before ResetData, which clears m_companion.
            Guid prevGuid = m_companion.CompanionGuid;
            ResetData();

            // On true the window reloads from whatever companion is set by then, and ReloadData
            // hides it itself if none is.
            if(PartyManager.Instance.AddAndProcessPendingPartyAdds(prevGuid, PartyManager.AddToPartyFlags.ShowManager | PartyManager.AddToPartyFlags.AllowRedirectToBench))
            {
                ReloadData();
            }
            else
            {
                HideWindow(false);
            }
            
        }

        public void ShowTooltip(UIMultiSpriteImageButton button, CharacterProgressionTableGameData progressionTable)
        {
        }

        public void ReloadData()
        {
            // With no companion or stats, for instance after ResetData without a new SetData, the
            // window closes.
            if(DataObject.IsNullOrEmpty(m_companion) || m_companionStats == null)
            {
                HideWindow(false);
                return;
            }

            Title.text = IDisplayNameUtilities.GetName(m_companionStats);
            Text.text = StringTableManager.GetText(StringTableType.Gui, 3817, m_companionStats.Gender);
            OptionGroup.DoSelect(ButtonOptions[0].gameObject);
            int i = 0;
            // With 2 tables and 3 buttons, buttons 0 and 1 get labels and show, then the second
            // loop hides button 2; with 4 tables, the fourth gets no button.
            for (; i < m_companion.ProgressionTables.Count; ++i)
            {
                if(i < ButtonOptions.Length)
                {
                    ButtonOptions[i].SetClassLables(m_companion.ProgressionTables[i], m_companionStats.Gender);
                    ButtonOptions[i].gameObject.SetActive(true);
                }
            }
            for (; i < ButtonOptions.Length; ++i)
            {
                ButtonOptions[i].gameObject.SetActive(false);
            }

            // Rebuilt only after the buttons' active states have changed above.
            OptionGroup.Reinitialize();

            PortraitTexture.mainTexture = m_companionPortrait.GetTexture(Portrait.Style.Large);
        }

        public void SetData(Guid objectGuid)
        {
            m_companion = CompanionManager.GetCompanionData(objectGuid);
            m_companionObj = InstanceID.GetObjectByID(objectGuid);
            m_companionStats = ComponentUtils.GetComponent<CharacterStatsMutable>(m_companionObj);
            m_companionPortrait = ComponentUtils.GetComponent<Portrait>(m_companionObj);
            // Must run before Show or Preview, since both read the fields set here.
            m_character.GetFrom(m_companionObj);
        }

        public void ResetData()
        {
            // The object and scratch character are left as they are; IsSelectingClass turns false.
            m_companion = null;
            m_companionStats = null;
            m_companionPortrait = null;
        }

    }
}
