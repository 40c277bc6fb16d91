/*
 * Shows one exported character as a list entry: portrait, name, six attributes, class, race and a
 * cheat marker. Which buttons appear, and their labels, depend on the entry's LoadedStatus.
 * Setting SelectedObject discards any cached character, runs Reload and raises
 * OnSelectedObjectChanged. Recruit, preview and ability tree all go through CacheObject.
 * CacheObject loads the export into a GameObject on demand, strips some items, abilities and
 * effects, and sets it to ImportLevel. Each handler does nothing when no cached object results.
 * Delete asks for confirmation, then destroys the cache and removes the export.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIExportedCharacterElement : OnyxBehavior, ISelectAnObjectMutable<CharacterExportMetadata>, ISelectAnObject<CharacterExportMetadata>, Onyx.IMonoBehaviour
	{
		[SerializeField]
		private Portrait.Style m_portraitStyle = Portrait.Style.Large;

		private CharacterExportMetadata m_character;
		/// <summary>
		/// Assigning the value it already holds does nothing, so the event fires only on a real
		/// change.
		/// </summary>
		public CharacterExportMetadata SelectedObject
		{
			get
			{
				return m_character;
			}
			set
			{
				if (m_character != value)
				{
					if (m_cachedCharacter != null)
					{
						ResourceManager.DestroyGameObject(m_cachedCharacter);
					}
					m_character = value;
					Reload();
					m_onSelectedObjectChanged.Trigger();
				}
			}
		}

		private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();
		public Onyx.OnyxEvent OnSelectedObjectChanged
		{
			get
			{
				return m_onSelectedObjectChanged;
			}
		}

		/// <summary>
		/// With UseCustomLevel set, returns the populator's ImportLevel cast to int. Otherwise
		/// returns the level stored in the export metadata.
		/// </summary>
		private int ImportLevel
		{
			get
			{
				UIExportedCharactersPopulator componentInParent = GetComponentInParent<UIExportedCharactersPopulator>();
				if (componentInParent.UseCustomLevel)
				{
					CharacterStats playerStats = GameState.PlayerCharacter.GetComponent<CharacterStats>();
					int level = playerStats.Level;
					return (componentInParent != null) ? (int)componentInParent.ImportLevel : (level - 1);
				}
				else
				{
					return SelectedObject.CharacterLevel;
				}
			}
		}

		[SerializeField]
		private UITexture m_portrait;

		private Texture m_portraitTexture;

		[SerializeField]
		private TMPro.TMP_Text m_nameLabel;

		[SerializeField]
		private TMPro.TMP_Text m_mightLabel;

		[SerializeField]
		private TMPro.TMP_Text m_constitutionLabel;

		[SerializeField]
		private TMPro.TMP_Text m_dexterityLabel;

		[SerializeField]
		private TMPro.TMP_Text m_intellectLabel;

		[SerializeField]
		private TMPro.TMP_Text m_resolveLabel;

		[SerializeField]
		private TMPro.TMP_Text m_perceptionLabel;

		[SerializeField]
		private TMPro.TMP_Text m_classLabel;

		[SerializeField]
		private TMPro.TMP_Text m_raceLabel;

		[SerializeField]
		private GameObject m_cheatingIcon;

		[SerializeField]
		private UIMultiSpriteImageButton m_recruitButton;

		[SerializeField]
		private UIIsButton m_previewButton;

		[SerializeField]
		private UIIsButton m_abilityTreeButton;

		[SerializeField]
		private UIMultiSpriteImageButton m_deleteButton;

		[SerializeField]
		private UIIsButton m_steamUploadButton;

		[SerializeField]
		private UISprite m_backgroundTintSprite;

		/// <summary>
		/// Reload uses this tint for every status except MetadataOnly, which gets the colour below.
		/// </summary>
		[SerializeField]
		private Color m_defaultWoodColor = Color.black;
		[SerializeField]
		private Color m_steamBlueWoodColor = Color.black;
		/// <summary>
		/// A loaded copy that belongs to this element. It is destroyed when the selection changes,
		/// when the element is destroyed, when a delete is accepted, and by CacheObject when its
		/// level no longer matches ImportLevel.
		/// </summary>
		private GameObject m_cachedCharacter;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Every button field is optional, so a click handler is added only for those that are
			// assigned.
			if (m_recruitButton != null)
			{
				UIEventListener.Get(m_recruitButton).onClick += OnRecruit;
			}
			if (m_previewButton != null)
			{
				UIEventListener.Get(m_previewButton).onClick += OnPreview;
			}
			if (m_abilityTreeButton != null)
			{
				UIEventListener.Get(m_abilityTreeButton).onClick += OnAbilityTree;
			}
			if (m_deleteButton != null)
			{
				UIEventListener.Get(m_deleteButton).onClick += OnDelete;
			}
			if (m_steamUploadButton != null)
			{
				UIEventListener.Get(m_steamUploadButton).onClick += OnSteamUpload;
			}
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			if (m_steamUploadButton != null)
			{
				// Reload later narrows this to entries whose status is Local.
				m_steamUploadButton.gameObject.SetActive(SteamManager.AppUsesSteam);
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// Rebuilds the labels and buttons from current party and game state each time the
			// element is enabled. It is skipped before the first assignment, because Reload reads
			// m_character without a null check.
			if (m_character != null)
			{
				Reload();
			}
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if (m_cachedCharacter != null)
			{
				ResourceManager.DestroyGameObject(m_cachedCharacter);
			}
			if (m_portraitTexture != null)
			{
				ResourceManager.DestroyTexture(m_portraitTexture);
			}
		}

		/// <summary>
		/// Requires m_character to be non-null. Each label or button left unassigned is simply
		/// skipped.
		/// </summary>
		private void Reload()
		{
			if (m_portrait != null)
			{
				string portraitPath = m_character.GetPortraitPath(m_portraitStyle);
				if (m_portraitTexture != null)
				{
					ResourceManager.DestroyTexture(m_portraitTexture);
				}
				m_portrait.mainTexture = m_portraitTexture = ResourceManager.LoadTextureFromPath(portraitPath);
			}
			if (m_nameLabel != null)
			{
				m_nameLabel.text = m_character.Name;
			}
			if (m_mightLabel != null)
			{
				m_mightLabel.text = IntUtils.ToStringLocal(m_character.Stats.Might);
			}
			if (m_constitutionLabel != null)
			{
				m_constitutionLabel.text = IntUtils.ToStringLocal(m_character.Stats.Constitution);
			}
			if (m_dexterityLabel != null)
			{
				m_dexterityLabel.text = IntUtils.ToStringLocal(m_character.Stats.Dexterity);
			}
			if (m_intellectLabel != null)
			{
				m_intellectLabel.text = IntUtils.ToStringLocal(m_character.Stats.Intellect);
			}
			if (m_resolveLabel != null)
			{
				m_resolveLabel.text = IntUtils.ToStringLocal(m_character.Stats.Resolve);
			}
			if (m_perceptionLabel != null)
			{
				m_perceptionLabel.text = IntUtils.ToStringLocal(m_character.Stats.Perception);
			}
			if (m_classLabel != null)
			{
				// Formats Gui string 1485 with the ordinal of the exported level and the class
				// title with its icons.
				m_classLabel.text = GuiStringTable.Format(1485, Ordinal.Get(SelectedObject.CharacterLevel), m_character.GetHybridClassTitleWithIcons());
			}
			if (m_raceLabel != null)
			{
				// An empty or null Subrace leaves the race label blank. Otherwise the label shows
				// the race icon tag, a space, and the subrace name for the character's gender.
				m_raceLabel.text = (Onyx.DataObject.IsNullOrEmpty(m_character.Subrace) ? string.Empty : (m_character.Subrace.Race.GetSpriteIcon().GetInlineTagTinted() + " " + m_character.Subrace.GetName(m_character.Gender)));
			}
			if (m_cheatingIcon != null)
			{
				m_cheatingIcon.SetActive(m_character.IsFromCheatGame);
			}
			if (m_recruitButton != null)
			{
				DatabaseStringLabel recruitLabel = ComponentUtils.GetComponent<DatabaseStringLabel>(m_recruitButton.TextLabel);
				// Stays true, leaving the button enabled, in every case except the in-game one
				// below. It also stays true when the button has no DatabaseStringLabel.
				bool recruitEnabled = true;
				if (recruitLabel != null)
				{
					UICharacterCreationManager componentInParent = GetComponentInParent<UICharacterCreationManager>();
					// The label is chosen by context: MetadataOnly entries first, then use inside
					// character creation, then use in a running game.
					if (m_character.LoadedStatus == UserGeneratedContentMetadata.Status.MetadataOnly)
					{
						recruitLabel.SetString(StringTableType.Gui, 5073, Gender.Neuter);
					}
					else if (componentInParent != null)
					{
						recruitLabel.SetString(StringTableType.Gui, 5162, Gender.Neuter);
					}
					else
					{
						// In a running game, recruiting is disabled for anyone who has ever joined
						// the party, and for the player character themself. Example: a companion
						// who joined and later left is still in AllTimePartyMembers, so the button
						// stays disabled.
						bool wasEverInParty = Onyx.SingletonBehavior<PartyManager>.Instance.AllTimePartyMembers.Contains(SelectedObject.InstanceID) || GameState.PlayerCharacter.SessionID == SelectedObject.InstanceID;
						bool isInParty = Onyx.SingletonBehavior<PartyManager>.Instance.GetPartyMemberStatus(SelectedObject.InstanceID) != Game.GameData.PartyMemberStatus.NotInParty || GameState.PlayerCharacter.SessionID == SelectedObject.InstanceID;
						recruitEnabled = !wasEverInParty;
						// String 402 is used when the member's status is not OK or the entry is
						// the player; string 403 otherwise.
						recruitLabel.SetString(StringTableType.Gui, (!isInParty) ? 403 : 402, Gender.Neuter);
					}
				}
				m_recruitButton.SetEnabled(recruitEnabled);
			}
			if (m_deleteButton != null)
			{
				// Metadata-only and packaged entries cannot be deleted, so the button is hidden.
				// For others, the label uses the same 4965/1453 choice as the title in OnDelete.
				if (m_character.LoadedStatus == UserGeneratedContentMetadata.Status.MetadataOnly || m_character.LoadedStatus == UserGeneratedContentMetadata.Status.PackagedWithGame)
				{
					m_deleteButton.gameObject.SetActive(false);
				}
				else
				{
					m_deleteButton.gameObject.SetActive(true);
					DatabaseStringLabel deleteLabel = ComponentUtils.GetComponent<DatabaseStringLabel>(m_deleteButton.TextLabel);
					if (deleteLabel != null)
					{
						deleteLabel.SetString(StringTableType.Gui, (m_character.LoadedStatus != UserGeneratedContentMetadata.Status.LoadedFromSteamUGC) ? 1453 : 4965, Gender.Neuter);
					}
				}
			}
			if (m_abilityTreeButton != null)
			{
				// Hidden for metadata-only entries.
				m_abilityTreeButton.gameObject.SetActive(m_character.LoadedStatus != UserGeneratedContentMetadata.Status.MetadataOnly);
			}
			if (m_steamUploadButton != null)
			{
				// Shown only when the game uses Steam and the entry is Local.
				m_steamUploadButton.gameObject.SetActive(SteamManager.AppUsesSteam && SelectedObject.LoadedStatus == UserGeneratedContentMetadata.Status.Local);
			}
			if (m_backgroundTintSprite != null)
			{
				m_backgroundTintSprite.color = ((m_character.LoadedStatus == UserGeneratedContentMetadata.Status.MetadataOnly) ? m_steamBlueWoodColor : m_defaultWoodColor);
			}
		}

		/// <summary>
		/// Discards a cached copy whose maximum reachable level differs from ImportLevel, so a
		/// changed custom level builds a fresh copy. If a live object with the same InstanceID
		/// already exists, it returns early with m_cachedCharacter still null. Each caller checks
		/// for that and then does nothing.
		/// </summary>
		private void CacheObject()
		{
			CharacterStats cachedStats = ComponentUtils.GetComponent<CharacterStats>(m_cachedCharacter);
			if (cachedStats != null && cachedStats.GetMaxLevelCanLevelUpTo() != ImportLevel)
			{
				ResourceManager.DestroyGameObject(m_cachedCharacter);
				m_cachedCharacter = null;
			}
			if (m_cachedCharacter == null)
			{
				GameObject objectByID = InstanceID.GetObjectByID(m_character.InstanceID);
				if (objectByID != null)
				{
					return;
				}
				// Loaded from AbsolutePath, then trimmed before use.
				m_cachedCharacter = CharacterExporter.LoadCharacter(m_character.AbsolutePath);
				Equipment equipment = m_cachedCharacter.GetComponent<Equipment>();
				if (equipment != null)
				{
					// The pet slot is emptied and the pet item destroyed.
					Item petItem = equipment.UnEquip(EquipmentSlot.Pet);
					if (petItem != null)
					{
						petItem.Destroy();
					}
					foreach (Equippable currentItem in equipment.CurrentItems)
					{
						// Removes mods in the Repair enchant category from every equipped item.
						currentItem.DestroyItemMods(EnchantCategory.Repair);
					}
				}
				AbilityList abilityList = m_cachedCharacter.GetComponent<AbilityList>();
				if (abilityList != null)
				{
					abilityList.RemoveAbilities(CharacterExportMetadata.ShouldRemoveAbility);
				}
				StatusEffectManager statusEffectManager = m_cachedCharacter.GetComponent<StatusEffectManager>();
				if (statusEffectManager != null)
				{
					// Removes only the status effects that have no Origin.
					statusEffectManager.ClearStatusEffects((StatusEffectInstance effect) => effect.Origin == null);
				}
				CharacterStats loadedStats = m_cachedCharacter.GetComponent<CharacterStats>();
				if (loadedStats != null)
				{
					// Example: an export saved at level 12 with an ImportLevel of 8 is
					// downlevelled to 8. An ImportLevel of 12 or 15 instead sets Experience to the
					// amount needed for that level.
					if (ImportLevel < loadedStats.Level)
					{
						loadedStats.DownlevelCharacter(ImportLevel);
					}
					else
					{
						loadedStats.Experience = CharacterStatsUtility.ExperienceNeededForLevel(ImportLevel);
					}
				}
			}
		}

		/// <summary>
		/// Has three paths: subscribe to the Steam Workshop item for metadata-only entries, load
		/// into character creation when inside a creation manager, or open the import window in a
		/// running game.
		/// </summary>
		private void OnRecruit(GameObject sender)
		{
			UICharacterCreationManager componentInParent = GetComponentInParent<UICharacterCreationManager>();
			if (m_character.LoadedStatus == UserGeneratedContentMetadata.Status.MetadataOnly)
			{
				Steamworks.SteamUGC.SubscribeItem((Steamworks.PublishedFileId_t)m_character.SteamItemID);
			}
			else if (componentInParent != null)
			{
				// A character from a cheat game is refused with a message box unless cheats are
				// on.
				if (m_character.IsFromCheatGame && !GameState.Instance.CheatsEnabled)
				{
					UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(5026), GuiStringTable.GetText(5068));
					return;
				}
				CharacterCreationCharacter characterCreationCharacter = new CharacterCreationCharacter();
				CacheObject();
				if (m_cachedCharacter == null)
				{
					return;
				}
				// Copies the cached character's data first, then its abilities, signalling after
				// each step. It then resets the copy to level 1 as a player party member that is
				// not hired, clears known unlockables and grants the automatic level-1 abilities.
				// Finally it moves to the customization controller.
				characterCreationCharacter.GetFrom(m_cachedCharacter);
				componentInParent.SelectedObject = characterCreationCharacter;
				componentInParent.SignalValueChanged(CharacterCreationValueType.All);
				characterCreationCharacter.GetAbilitiesFrom(m_cachedCharacter);
				componentInParent.SignalValueChanged(CharacterCreationValueType.Ability);
				characterCreationCharacter.CoreData.CharacterLevel = 1;
				IHasCharacterClassesUtility.SetCharacterLevel(characterCreationCharacter.CoreData, 1);
				characterCreationCharacter.CoreData.IsPartyMember = true;
				characterCreationCharacter.CoreData.IsPlayerCharacter = true;
				characterCreationCharacter.CoreData.IsHiredAdventurer = false;
				characterCreationCharacter.CoreData.KnownUnlockables.Clear();
				characterCreationCharacter.CalculateAutoGrantAbilities(1);
				componentInParent.MoveToController(componentInParent.GetController(UICharacterCreationController.ControllerType.Cre_Customization));
			}
			else
			{
				CharacterStats playerStats = GameState.PlayerCharacter.GetComponent<CharacterStats>();
				int level = playerStats.Level;
				// The import level may be at most one below the player's level. Example: at player
				// level 10, an ImportLevel of 9 passes and 10 shows the message box.
				if (ImportLevel > level - 1)
				{
					UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(5026, SelectedObject.Gender), GuiStringTable.GetText(5113, SelectedObject.Gender));
					return;
				}
				CacheObject();
				if (m_cachedCharacter != null)
				{
					UISingletonHudWindow<UIImportAdventurerManager>.Instance.ShowWindow(m_cachedCharacter, SelectedObject);
				}
			}
		}

		private void OnPreview(GameObject sender)
		{
			CacheObject();
			if (m_cachedCharacter != null)
			{
				UISingletonHudWindow<UIImportAdventurerManager>.Instance.ShowWindowPreview(m_cachedCharacter, SelectedObject);
			}
		}

		private void OnAbilityTree(GameObject sender)
		{
			CacheObject();
			if (m_cachedCharacter != null)
			{
				// Suspends the window manager in favour of the ability-selection window before
				// showing the tree for the cached character.
				Onyx.SingletonBehavior<UIWindowManager>.Instance.SuspendFor(UISingletonHudWindow<UIAbilitySelectionManager>.Instance);
				UISingletonHudWindow<UIAbilitySelectionManager>.Instance.ShowAbilityTreeWindow(m_cachedCharacter);
			}
		}

		private void OnDelete(GameObject sender)
		{
			// The title and body strings depend on whether the entry came from Steam UGC, and the
			// body is formatted with the name. The deletion runs only from the affirmative
			// callback.
			UIMessageBox deleteConfirmBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.AcceptCancel, GuiStringTable.GetText((m_character.LoadedStatus != UserGeneratedContentMetadata.Status.LoadedFromSteamUGC) ? 1453 : 4965), GuiStringTable.Format((m_character.LoadedStatus != UserGeneratedContentMetadata.Status.LoadedFromSteamUGC) ? 4912 : 4966, m_character.Name));
			deleteConfirmBox.OnDialogAffirmative += OnDeleteAccepted;
		}

		/// <summary>
		/// Destroys the cached copy before asking CharacterExporter to delete the export.
		/// </summary>
		private void OnDeleteAccepted(UIMessageBox obj)
		{
			if (m_cachedCharacter != null)
			{
				ResourceManager.DestroyGameObject(m_cachedCharacter);
			}
			CharacterExporter.Delete(m_character);
		}

		private void OnSteamUpload(GameObject sender)
		{
			// Hands the upload request to the metadata object.
			SelectedObject.QueryToUploadToSteam();
		}

		/// <summary>
		/// Explicit IMonoBehaviour members that forward to the Unity component's own enabled, name,
		/// gameObject and transform.
		/// </summary>
		bool Onyx.IMonoBehaviour.enabled
		{
			get
			{
				return base.enabled;
			}
			set
			{
				base.enabled = value;
			}
		}

		string Onyx.IMonoBehaviour.name
		{
			get
			{
				return base.name;
			}
			set
			{
				base.name = value;
			}
		}

		GameObject Onyx.IMonoBehaviour.gameObject
		{
			get
			{
				return base.gameObject;
			}
		}

		Transform Onyx.IMonoBehaviour.transform
		{
			get
			{
				return base.transform;
			}
		}
	}
}
