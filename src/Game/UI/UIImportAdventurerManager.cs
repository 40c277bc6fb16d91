/*
 * Runs the window for hiring an imported hero. ShowWindow and ShowWindowPreview set PreviewMode
 * first, then the character, whose setter reloads, then the metadata. After that the window opens,
 * and Show reloads again because the setter skips Reload when the same character is shown twice.
 * Reload sums the value of the gear and fills the title, both cost labels and the weapon-set
 * panels. The without-equipment checkbox chooses which cost applies, dims the other label and
 * decides whether Accept is enabled. Accept blocks characters from cheat games unless cheats are
 * on and asks for confirmation when dropped gear holds a unique item. RecruitCharacter then adds the
 * hero to the party and charges the cost.
 */
using UnityEngine;
using Onyx;
using System;
using System.Linq;

namespace Game.UI
{
	public class UIImportAdventurerManager : UISingletonHudWindow<UIImportAdventurerManager>, ISelectAnObject<CharacterStats>
	{
		CharacterStats m_selectedObject;
		[SerializeField] TMPro.TMP_Text m_titleLabel;
		[SerializeField] TMPro.TMP_Text m_costLabel;
		[SerializeField] TMPro.TMP_Text m_costWithoutEquipmentLabel;
		[SerializeField] UIMultiSpriteImageButton m_withoutEquipmentCheckbox;
		[SerializeField] UIIsButton m_acceptButton;
		[SerializeField] UIDraggablePanel m_scrollPanel;
		[SerializeField] GameObject[] m_disableInPreviewMode;
		[SerializeField] GameObject m_fewWeaponSets;
		[SerializeField] GameObject m_manyWeaponSets;


		public CharacterStats SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				if (m_selectedObject != value)
				{
					m_selectedObject = value;					
					OnSelectedObjectChanged.Trigger();
				    Reload();
				}
			}
		}

		OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		public CharacterExportMetadata SelectedObjectMetadata { get; private set; }
		public bool PreviewMode { get; private set; }

		// These aren't serialized, so they can just read-write from data
		public OnyxInt Cost
		{
			get
			{
				// A ToggleState of true means hiring without equipment, so only the base cost
				// applies.
				return !m_withoutEquipmentCheckbox.ToggleState ? CostWithEquipment : CostWithoutEquipment;
			}
		}

		public OnyxInt EquipmentValue { get; private set; }
		public OnyxInt CostWithEquipment
		{
			get
			{
				// For example, a base cost of 1200 plus gear worth 300 gives 1500.
				return CostWithoutEquipment + EquipmentValue;
			}
		}

		public OnyxInt CostWithoutEquipment
		{
			get
			{
				// The base cost depends only on the highest level the character can reach and the
				// global multiplier. For example, a level of 8 and a multiplier of 150 give 1200.
				return (OnyxInt)(SelectedObject.GetMaxLevelCanLevelUpTo() * GameData.GlobalGameSettingsGameData.Instance.AdventurerCostMultiplier);				
			}
		}
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Both subscriptions are made once in OnyxAwake, so toggles and clicks from then on
			// reach this window.
			UIEventListener.Get(m_acceptButton).onClick += OnAccept;

			m_withoutEquipmentCheckbox.OnToggleStateChanged.Subscribe(OnWithoutEquipmentChanged);
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();

			UpdateWhichCost(); // need this to set the right opacity on the label. Defaulting to WithEquipment method just for symmetry
		}

		private void OnAccept(GameObject sender)
		{
			// When the metadata is null, the cheat check is skipped.
			if (SelectedObjectMetadata != null && SelectedObjectMetadata.IsFromCheatGame && !GameState.Instance.CheatsEnabled)
			{
				// show a popup notifying that you can't import a dev build's charactor
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(5026), GuiStringTable.GetText(5068));
				return;
			}

			// We show a nag message if they're trying to import a unique char without preserving their gear.

			Equipment equipment = SelectedObject.GetComponent<Equipment>();			
			// Confirmation is needed only when the gear is dropped and at least one equipped item is
			// unique. Otherwise recruiting happens at once.
			if (m_withoutEquipmentCheckbox.ToggleState &&
			     equipment.Any(Item.IsUnique))
			{
                UIMessageBox msgBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.AcceptCancel, GuiStringTable.GetText(5026), GuiStringTable.GetText(5067));
                // Recruiting waits for the affirmative answer. Without it, nothing is added or
                // charged.
                msgBox.OnDialogAffirmative += OnAcceptConfirm;                
			}
			else
			{
				RecruitCharacter();
			}
		}

		private void OnAcceptConfirm(UIMessageBox sender)
		{
			RecruitCharacter();
		}

		private void RecruitCharacter()
		{
			Equipment equipment = SelectedObject.GetComponent<Equipment>();
			// Gear is stripped only for a hire without equipment: every current item is destroyed,
			// then the default set from the character-creation settings is passed to EquipDiscard.
			if (equipment != null &&
			     m_withoutEquipmentCheckbox.ToggleState)
			{
				equipment.CurrentItems.DestroyAll(true);
				equipment.CurrentItems.EquipDiscard(GameData.CharacterCreationSettingsGameData.Instance.DefaultEquipmentSet);
			}

			// This is our party member objet, since we're selecting the character we end up choosing
			// the same object as what we're importing into. (To avoid recreating all that stuff from the bp)
			GameObject newMemberObject = SelectedObject.gameObject;
			// Money is taken and the member placed only when AddToParty reports success, yet the
			// window hides either way. Cost still uses the EquipmentValue from the last Reload.
			if (PartyManager.Instance.AddToParty(newMemberObject.GetObjectID(), PartyManager.AddToPartyFlags.ShowManager | PartyManager.AddToPartyFlags.AllowRedirectToBench | PartyManager.AddToPartyFlags.IsImportingCharacter))
			{
				GameState.PlayerCharacter.Money -= Cost;
				PartyManager.Instance.PlaceNewPartyMember(newMemberObject);
			}

			HideWindow(false);
		}

		private void OnWithoutEquipmentChanged(UIMultiSpriteImageButton sender, bool state)
		{
			// Switching the checkbox changes Cost, so the label opacity and the affordability
			// check are both refreshed.
			UpdateWhichCost();
			UpdateAcceptButtonEnabled();
		}

		public void ShowWindow(GameObject character, CharacterExportMetadata metadata)
		{
			if (character == null)
			{
				throw new ArgumentNullException("character");
			}

            PreviewMode = false;
			SelectedObject = character.GetComponent<CharacterStats>();
			SelectedObjectMetadata = metadata;
		    ShowWindow();
		}

        public void ShowWindowPreview(GameObject character, CharacterExportMetadata metadata)
        {
            if (character == null)
            {
                throw new ArgumentNullException("character");
            }

            // Preview mode reuses the same flow but hides the m_disableInPreviewMode objects
            // during Reload.
            PreviewMode = true;           
            SelectedObject = character.GetComponent<CharacterStats>();
            SelectedObjectMetadata = metadata;
            ShowWindow();
        }

		protected override void Show()
		{
			base.Show();
			m_scrollPanel.ResetPosition(); // make sure we look reset (top) when opening it

			// Reloading here covers reopening for the same character, where the setter skips
			// Reload.
			Reload();
		}

		private void Reload()
		{
			// EquipmentValue
			EquipmentValue = 0;
			// EquipmentValue is rebuilt from zero by adding GetValue of each equippable. A
			// character without Equipment counts as 0.
			Equipment equipment = ComponentUtils.GetComponent<Equipment>(SelectedObject);
			if (equipment != null)
			{
				foreach (Equippable i in equipment)
				{															
					EquipmentValue += i.GetValue();								
				}
			}

			// In preview the title shows only the name. For hiring, the title also formats in the
			// maximum reachable level.
			m_titleLabel.text = PreviewMode ? CharacterStatsUtility.Name(m_selectedObject)
                                            : GuiStringTable.Format(5035, CharacterStatsUtility.Name(m_selectedObject), m_selectedObject.GetMaxLevelCanLevelUpTo());

			// note: needs to be set after cost itself is calculated since it's recomputed every time
			m_costLabel.text = GuiStringTable.Format(2586, GuiStringTable.GetText(3056), GuiStringTable.FormatMoneyColored(CostWithEquipment));
			m_costWithoutEquipmentLabel.text = GuiStringTable.Format(2586, GuiStringTable.GetText(5036), GuiStringTable.FormatMoneyColored(CostWithoutEquipment));

			CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(SelectedObject);
			// Without CharacterStats, one weapon set is assumed. Two or fewer sets show the few
			// panel, and three or more show the many panel.
			int maxWeaponSets = stats != null ? stats.MaxWeaponSets : 1;
			m_fewWeaponSets.SetActive(maxWeaponSets <= 2);
			m_manyWeaponSets.SetActive(maxWeaponSets > 2);
			
			UpdateAcceptButtonEnabled();

		    foreach (GameObject hideableObject in m_disableInPreviewMode)
		    {
		        hideableObject.SetActive(!PreviewMode);
		    }
		}

		void UpdateWhichCost()
		{
			if (m_withoutEquipmentCheckbox.ToggleState)
			{
				m_costWithoutEquipmentLabel.alpha = 1f;
				// The cost that does not apply is dimmed to 0.3 opacity, and the one that applies
				// is fully opaque.
				m_costLabel.alpha = 0.3f;
			}
			else
			{
				m_costWithoutEquipmentLabel.alpha = 0.3f;
				m_costLabel.alpha = 1f;
			}
		}
		
		private void UpdateAcceptButtonEnabled()
		{
			// Accept is enabled only when the player can afford the cost the checkbox currently
			// selects.
			m_acceptButton.SetEnabled(GameState.PlayerCharacter.CanAfford(Cost));
		}
	}
}
