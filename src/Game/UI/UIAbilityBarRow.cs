/*
 * Builds one row of the ability bar: it fills the row with button sets taken from the selected
 * CharacterStats and places the row sideways against whatever owns it. The Add... methods create
 * sets through ActivateSet, which clones a set through the populator base and sets its Owner to
 * this row. The ActivateClone override keeps Sets in step with the clone indices and resets each
 * recycled set's look. OnyxUpdate keeps the row inside the scaled screen width and caches
 * ScreenPos. OnyxLateUpdate runs that placement again once after enabling, then applies any hide
 * asked for through WantsHide. Close, IsSubrowActive and Hovered pass SubLevel to the UIAbilityBar
 * singleton.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIAbilityBarRow : UIParentSelectorListenerPopulator<CharacterStats>
	{
		public UIAbilityBarRowBg Background;
		public GameObject LabelTab;
		public TextMeshPro Label;

		/// <summary>
		/// Indexed by clone index, not by order of creation; ActivateClone pads it with null
		/// entries, so readers must skip nulls, as RefreshHotkeys does.
		/// </summary>
		[HideInInspector]
		public List<UIAbilityBarButtonSet> Sets = new List<UIAbilityBarButtonSet>();

		public UIResolutionScaler MatchScale;

		/// <summary>
		/// Set in OnyxEnable and cleared by the first OnyxLateUpdate after it, so placement runs
		/// one extra time per enable.
		/// </summary>
		private bool m_needsLateReposition = false;

		//Subrow that owns this subrow
		public UIAbilityBarSubmenuButton SubrowOwner { get; set; }
		//Portrait button that owns this subrow
		public UIPartyPortrait PortraitOwner { get; set; }
		//Grid that contains this subrow
		public UIGrid ParentGrid { get; private set; }
		//Top-down leveling of subrows
		public int SubLevel { get; set; }
		//Cached screen position, recalculated by OnyxUpdate when transform changed
		public Vector2 ScreenPos { get; private set; }
		//Used by buttons to determine whether to keep popups open
		public bool Hovered { get { return ((SubrowOwner && SubrowOwner.Hovered) || UIAbilityBar.Instance.RaycastSubrow(SubLevel)); } }
		//Also used by buttons to determine whether to keep popups open
		public bool Locked { get; set; }
		//Delayed hiding
		public bool WantsHide { get; set; }


		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			//Can't assign this in inspector because I need it in a UIParentSelectorListenerPopulator, and that's what we're setting our changes to
			ParentGrid = this.GetComponentInParent<UIGrid>();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			//Subrows can get disabled by the player panel, etc. behind them when the lock is deactivated, which generally
			//comes before they update from the selector
			m_needsLateReposition = true;
		}

		protected override void OnyxDisable()
		{
			if (SubrowOwner != null)
			{
				//If we're hidden, we aren't hovered anymore, warn the SubrowOwner so it doesn't get stuck open
				SubrowOwner.NotifySubrowHidden();
			}

			base.OnyxDisable();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			//Align to owner button - main subrows extend from the end and grow to the side until they hit the edge of the screen
			Bounds boundsComponent = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
			// 0 lines the row up against an owner's pointer sprite; -1 lines it up against the row
			// background one SubLevel up, and it gives a zero term in the offset below, so the row
			// starts at that background's x.
			int alignment;
			Transform alignTransform = null;
			if (PortraitOwner != null)
			{
				alignTransform = PortraitOwner.PointerSprite.transform;
				alignment = 0;
			}
			else if (SubrowOwner != null)
			{
				alignTransform = SubrowOwner.PointerSprite.transform;
				alignment = 0;
			}
			else
			{
				// Rows with no portrait or submenu owner follow the background of the row above
				// them; if that background is missing, the row falls back to x = 0 below.
				UIAbilityBarRowBg alignRowBackground = UIAbilityBar.Instance.GetRowBackground(SubLevel - 1);
				alignTransform = (!alignRowBackground)? null : alignRowBackground.transform;
				alignment = -1;
			}

			// With nothing to align to, or no parent to convert into, x is reset to 0 while y and
			// z stay as they are.
			if (alignTransform == null || this.transform.parent == null)
			{
				this.transform.localPosition = new Vector3(0, this.transform.localPosition.y, this.transform.localPosition.z);
			}
			else
			{
				// localPosition is in parent space, so the owner's world position must be brought
				// into that space before it is compared with the row's bounds.
				Vector3 pos = this.transform.parent.InverseTransformPoint(alignTransform.position);
				// Screen width in UI units is the aspect ratio times the root's active height; for
				// example, 1920x1080 with an active height of 1080 gives 1920.
				float width = (Screen.width / (float)Screen.height) * InGameUIManager.Root.activeHeight;
				if (MatchScale != null)
				{
					width /= MatchScale.GetScaleX();
				}
				// Half the usable width minus a 15-unit margin; with a width of 1920 and a scale
				// of 1, the row's x is kept between -945 and 945.
				float maxOffsetMag = (width / 2) - 15;
				// Example with alignment 0, a row 400 wide (extents 200) and pos.x 900: offset is
				// 700. 700 + 400 = 1100 passes 945, so x becomes 945 - 400 = 545. With pos.x
				// -1000, offset is -1200, which is below -945, so x becomes -945.
				float offset = pos.x - ((alignment + 1) * boundsComponent.extents.x);
				if (offset < -maxOffsetMag)
				{
					this.transform.localPosition = new Vector3(-maxOffsetMag, this.transform.localPosition.y, this.transform.localPosition.z);
				}
				else if ((offset + boundsComponent.size.x) > maxOffsetMag)
				{
					this.transform.localPosition = new Vector3(maxOffsetMag - boundsComponent.size.x, this.transform.localPosition.y, this.transform.localPosition.z);
				}
				else
				{
					this.transform.localPosition = new Vector3(offset, this.transform.localPosition.y, this.transform.localPosition.z);
				}
			}

			// ScreenPos is only recomputed when the transform was flagged as changed, and the flag
			// is cleared here so the next frame reads a fresh change.
			if (this.transform.hasChanged)
			{
				this.transform.hasChanged = false;
				this.ScreenPos = InGameUIManager.NGUICamera.WorldToScreenPoint(this.transform.position);
			}
		}

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();

			// Runs the whole OnyxUpdate placement again late in the same frame, after other
			// components may have moved or shown this row.
			if (m_needsLateReposition)
			{
				//This function is called from here instead of LateUpdate to order the flow of control
				m_needsLateReposition = false;
				this.OnyxUpdate();
			}

			// Deactivating here fires OnyxDisable, which tells SubrowOwner that the row is hidden;
			// WantsHide is cleared after that so the hide happens once.
			if (WantsHide)
			{
				gameObject.SetActive(false);
				WantsHide = false;
			}
		}

		/// <summary>
		/// Grows Sets with nulls until index is valid. With Count 2 and index 4, nulls are added at
		/// 2, 3 and 4, then slot 4 is filled. A recycled clone is reset to no leader icon, no
		/// divider, a visible frame background and no buttons before any Add... method changes it.
		/// </summary>
		public override GameObject ActivateClone(int index)
		{
			GameObject instance = base.ActivateClone(index);
			while (Sets.Count <= index)
			{
				Sets.Add(null);
			}
			Sets[index] = instance.GetComponent<UIAbilityBarButtonSet>();
			Sets[index].HideLeaderIcon();
			Sets[index].SetDividerVisible(false);
			Sets[index].SetFrameBackgroundVisible(true);
			Sets[index].Clear();
			return instance;
		}

		/// <summary>
		/// RemoveAt shifts every later entry down by one. An index at or past Count leaves Sets
		/// unchanged.
		/// </summary>
		protected override GameObject DeactivateClone(int index)
		{
			GameObject instance = base.DeactivateClone(index);
			if (index < Sets.Count)
			{
				Sets.RemoveAt(index);
			}
			return instance;
		}

		/// <summary>
		/// Unlocks first, then hides, both at this row's own SubLevel.
		/// </summary>
		public void Close()
		{
			UIAbilityBar.Instance.UnlockSubrow(SubLevel);
			UIAbilityBar.Instance.HideSubrow(SubLevel);
		}

		/// <summary>
		/// True only when the subrow one level deeper is active and this row's own object is active
		/// too.
		/// </summary>
		public bool IsSubrowActive()
		{
			return (UIAbilityBar.Instance.IsSubrowActive(this.SubLevel + 1) && this.gameObject.activeSelf);
		}

		/// <summary>
		/// The order of the ActivateSet calls below is the left-to-right order of the sets on the
		/// row: misc, misc popouts, empower, class sets, spells, other abilities, chants, stolen,
		/// athletics, modals.
		/// </summary>
		public void AddBaseSets()
		{
			CharacterStats animalCompanionMaster = null;
			bool isSummoned = false;
			// Plain summons and animal companions both count as summoned and get the reduced misc
			// buttons; only companions also look up their summoner's stats.
			SummonedCharacter summonedData = this.ParentSelector.SelectedObject.GetComponent<SummonedCharacter>();
			if (summonedData != null)
			{
				if (summonedData.SummonType == AISummonType.Summoned)
				{
					isSummoned = true;
				}
				else if (summonedData.SummonType == AISummonType.AnimalCompanion)
				{
					isSummoned = true;
					animalCompanionMaster = ComponentUtils.GetComponent<CharacterStats>(SummonedCharacter.FindSummoner(this.ParentSelector.SelectedObject.gameObject));
				}
			}

			AbilityList abilities = this.ParentSelector.SelectedObject.AbilityList;

			UIAbilityBarButtonSet miscButtonSet = this.ActivateSet();
			miscButtonSet.SetFrameBackgroundVisible(false);
			miscButtonSet.AddMiscButtons(isSummoned);

			if (!isSummoned)
			{
				UIAbilityBarButtonSet miscPopoutButtonSet = this.ActivateSet();
				miscPopoutButtonSet.SetFrameBackgroundVisible(false);
				miscPopoutButtonSet.AddMiscPopoutButtons(isSummoned);
			}

			// A companion shows the empower button when its master has empower points; any other
			// character shows it when it has its own.
			if ((animalCompanionMaster != null && animalCompanionMaster.MaxEmpowerPoints > 0) || (animalCompanionMaster == null && this.ParentSelector.SelectedObject.MaxEmpowerPoints > 0))
			{
				UIAbilityBarButtonSet empowerButtonSet = this.ActivateSet();
				empowerButtonSet.SetDividerVisible(true);
				empowerButtonSet.SetFrameBackgroundVisible(false);
				empowerButtonSet.AddEmpowerButton();
			}

			List<CharacterClassGameData> classesToDisplay = new List<CharacterClassGameData>();
			// Keeps only the classes the character actually holds, taken from its per-class level
			// data.
			foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> levelClass in this.ParentSelector.SelectedObject.GetAllClassLevelData())
			{
				if (levelClass.Value.HasClass())
				{
					classesToDisplay.Add(levelClass.Key);
				}
			}

			//Animal companions only receive ranger abilities granted by the ranger class
			if (animalCompanionMaster != null)
			{
				this.AddLinkedClassPoolSet(GlobalReferencesGameData.Instance.RangerClass);
			}

			// Sorts by class level, highest first, because b is compared with a; for example,
			// levels 3 and 7 give the level 7 class first.
			classesToDisplay.Sort(delegate (CharacterClassGameData a, CharacterClassGameData b) { return this.ParentSelector.SelectedObject.GetClassLevel(b).CompareTo(this.ParentSelector.SelectedObject.GetClassLevel(a)); });

			bool hasSpellcaster = false;
			// A single non-caster class shows its class pool abilities inline. A single caster
			// class shows only the shared spell popout below.
			if (classesToDisplay.Count == 1)
			{
				if (classesToDisplay[0].IsSpellcaster)
				{
					hasSpellcaster = true;
				}
				else
				{
					this.AddClassPoolAbilitySets(classesToDisplay[0], animalCompanionMaster != null);
				}
			}
			else
			{
				// With several classes, each martial class gets its own popout button, and all
				// caster classes share one spell level popout.
				foreach (CharacterClassGameData characterClass in classesToDisplay)
				{
					if (DataObject.IsNullOrEmpty(characterClass))
					{
						continue;
					}

					if (characterClass.IsSpellcaster)
					{
						hasSpellcaster = true;
						continue;
					}

					UIAbilityBarButtonSet button = this.ActivateSet();
					button.AddMartialClassPopoutButton(characterClass);
				}
			}

			if (hasSpellcaster)
			{
				UIAbilityBarButtonSet spellCastButton = this.ActivateSet();
				spellCastButton.AddAllSpellLevelPopoutButtons();
			}

			Predicate<GenericAbility> isOtherAbility = UIAbilityBarButtonSet.GetIsOtherAbilityPredicate(this.ParentSelector.SelectedObject);
			if (abilities.HasAbility(isOtherAbility))
			{
				UIAbilityBarButtonSet otherButton = this.ActivateSet();
				otherButton.SetFrameBackgroundVisible(false);
				otherButton.AddAbilityButtons(isOtherAbility, false, null, AbilityBarButtonType.CastAbility);
			}

			this.AddChantPopoutButtonSet();

			if (abilities.HasAbility(UIAbilityBarButtonSet.IsStolenAbility))
			{
				UIAbilityBarButtonSet stolenButtons = this.ActivateSet();
				stolenButtons.AddAbilityButtons(UIAbilityBarButtonSet.IsStolenAbility, false, null, AbilityBarButtonType.CastAbility);
			}

			//Athletics is attached to near the bottom row, unless nothing else is there, or it isn't active
			bool hasAthletics = false;
			// Athletics needs both a matching ability and an Athletics skill above 0. When shown,
			// its set carries the divider, so the modal set below skips its own.
			if (abilities.HasAbility(UIAbilityBarButtonSet.IsAthleticsAbility) && this.ParentSelector.SelectedObject.CalculateSkill(SkillManager.AthleticsSkill) > 0)
			{
				UIAbilityBarButtonSet athleticsButton = this.ActivateSet();
				athleticsButton.SetLeaderIcon("actionbar_leader_Athletics", SkillManager.AthleticsSkill.GetDisplayName());
				athleticsButton.HideLeaderIcon();
				athleticsButton.SetDividerVisible(true);
				hasAthletics = true;
				athleticsButton.AddAbilityButtons(UIAbilityBarButtonSet.IsAthleticsAbility, false, null, AbilityBarButtonType.CastAbility);
			}

			Predicate<GenericAbility> isModal = UIAbilityBarButtonSet.GetIsModalAbilityPredicate();
			if (abilities.HasAbility(isModal))
			{
				UIAbilityBarButtonSet modalButton = this.ActivateSet();
				modalButton.AddModalGroupPopoutButtons();
				if (!hasAthletics)
				{
					modalButton.SetDividerVisible(true);
				}
				modalButton.SetLeaderIcon("actionbar_leader_Modal", GuiStringTable.GetText(77));
				modalButton.HideLeaderIcon();
			}
		}

		public void AddCurrentCastSet()
		{
			UIAbilityBarButtonSet currentCastButtonSet = this.ActivateSet();
			currentCastButtonSet.AddCurrentCastButtons();
		}

		public void AddMultiselectionBaseSets()
		{
			UIAbilityBarButtonSet miscButtonSet = this.ActivateSet();
			miscButtonSet.AddMultiselectionMiscButtons();
		}

		/// <summary>
		/// Adds the class pool sets for one class: one set for the selected character, one for its
		/// animal companion if the companion has any, and then, for non-caster classes with an
		/// accrued resource, one set per level that has such abilities.
		/// </summary>
		public void AddClassPoolAbilitySets(CharacterClassGameData characterClass, bool isAnimalCompanion)
		{
			AbilityList abilities = this.ParentSelector.SelectedObject.AbilityList;
			List<GenericAbility> levels = abilities.Abilities;
			GameObject animalCompanionGo = GameUtilities.FindAnimalCompanion(this.ParentSelector.SelectedObject.gameObject);
			// The companion lookup may find nothing, so animalCompanionAbilities is null-checked
			// wherever it is used.
			AbilityList animalCompanionAbilities = ComponentUtils.GetComponent<AbilityList>(animalCompanionGo);
			CharacterStats animalCompanionStats = ComponentUtils.GetComponent<CharacterStats>(animalCompanionGo);

			// Highest ability level for this class across the character and its companion. It
			// stays 0 when neither has one, so the loops below still check level 0.
			int maxLevel = 0;
			for (int i = 0; i < levels.Count; i++)
			{
				if (levels[i].AbilityClass == characterClass)
				{
					maxLevel = Mathf.Max(maxLevel, levels[i].AbilityLevel);
				}
			}
			if (animalCompanionAbilities != null)
			{
				for (int i = 0; i < animalCompanionAbilities.Abilities.Count; i++)
				{
					if (animalCompanionAbilities.Abilities[i].AbilityClass == characterClass)
					{
						maxLevel = Mathf.Max(maxLevel, animalCompanionAbilities.Abilities[i].AbilityLevel);
					}
				}
			}

			//Check whether either character has any class pool abilities
			bool selectedHasAbility = false;
			bool animalCompanionHasAbility = false;

			// Each flag stops its own lookups once it is true; the loop only decides whether each
			// set is needed at all.
			for (int i = 0; i <= maxLevel; i++)
			{
				if (!selectedHasAbility)
				{
					Predicate<GenericAbility> isClassPoolAbility = UIAbilityBarButtonSet.GetIsClassPoolAbilityPredicate(characterClass, i);
					if (abilities.HasAbility(isClassPoolAbility))
					{
						selectedHasAbility = true;
					}
				}

				if (!animalCompanionHasAbility)
				{
					Predicate<GenericAbility> isClassPoolAbility = UIAbilityBarButtonSet.GetIsClassPoolAbilityPredicate(characterClass, i);
					if (animalCompanionAbilities != null && animalCompanionAbilities.HasAbility(isClassPoolAbility))
					{
						animalCompanionHasAbility = true;
					}
				}
			}

			if (selectedHasAbility)
			{
				bool firstPass = false;
				UIAbilityBarButtonSet classSet = this.ActivateSet();
				for (int i = 0; i <= maxLevel; i++)
				{
					Predicate<GenericAbility> isClassPoolAbility = UIAbilityBarButtonSet.GetIsClassPoolAbilityPredicate(characterClass, i);
					if (abilities.HasAbility(isClassPoolAbility))
					{
						classSet.AddAbilityButtons(isClassPoolAbility, false, null, AbilityBarButtonType.CastAbility);
						//If it's an animal companion, the Ranger abilities are linked to the row header
						if (!firstPass && !isAnimalCompanion)
						{
							firstPass = true;
							classSet.SetLeaderIcon(characterClass, i, UIAbilityBarLeaderIcon.Mode.ClassPool);
						}
					}
				}
			}

			if (animalCompanionHasAbility)
			{
				bool firstPass = false;
				UIAbilityBarButtonSet animalCompanionClassSet = this.ActivateSet();
				for (int i = 0; i <= maxLevel; i++)
				{
					Predicate<GenericAbility> isClassPoolAbility = UIAbilityBarButtonSet.GetIsClassPoolAbilityPredicate(characterClass, i);
					if (animalCompanionAbilities != null && animalCompanionAbilities.HasAbility(isClassPoolAbility))
					{
						// This overload passes the companion's stats, so the buttons act for the
						// companion rather than for the selected character.
						animalCompanionClassSet.AddAbilityButtons(isClassPoolAbility, null, false, animalCompanionStats, null, AbilityBarButtonType.CastAbility);
						if (!firstPass)
						{
							firstPass = true;
							animalCompanionClassSet.SetLeaderIcon(characterClass, i, UIAbilityBarLeaderIcon.Mode.ClassPool);
						}
					}
				}
			}

			if (!characterClass.IsSpellcaster && characterClass.HasAccruedResource)
			{
				bool didFirstAccruedButtonSet = false;
				// Unlike the pool sets above, each level with accrued resource abilities gets a
				// set of its own; only the first of them gets the leader icon.
				for (int i = 0; i <= maxLevel; i++)
				{
					Predicate<GenericAbility> isClassAccruedText = UIAbilityBarButtonSet.GetIsClassAccruedResourcePredicate(characterClass, i);
					if (abilities.HasAbility(isClassAccruedText))
					{
						UIAbilityBarButtonSet classSet = this.ActivateSet();
						classSet.AddAbilityButtons(isClassAccruedText, false, null, AbilityBarButtonType.CastAbility);
						if (!didFirstAccruedButtonSet)
						{
							didFirstAccruedButtonSet = true;
							classSet.SetLeaderIcon(characterClass, i, UIAbilityBarLeaderIcon.Mode.Accrued);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows up to five frequently used abilities that have no hotkey yet, plus a separate set
		/// for the last used ability when it is not already among them.
		/// </summary>
		public void AddFrequentlyUsedAbilitiesSet()
		{
			//Early out if this option is false
			if (!GameState.Option.GetOption(GameOption.BoolOption.SHOW_FREQUENTLY_USED_SPELLS))
			{
				return;
			}

			List<Guid> abilityHistory = ParentSelector.SelectedObject.GetFrequentlyUsedAbilities();
			Guid lastUsedAbility = ParentSelector.SelectedObject.GetLastUsedAbility();

			//Early out if there are no frequently used abilities
			if (abilityHistory.Count <= 0)
			{
				return;
			}

			//Get already bound abilities to filter out of the set
			CharacterHotkeyBindings bindings = ComponentUtils.GetComponent<CharacterHotkeyBindings>(this.ParentSelector.SelectedObject);
			// True only when the character has at least one ability hotkey; the same value later
			// sets the display set's divider.
			bool setHasDivider = (bindings != null && !bindings.AbilityHotkeys.IsNullOrEmpty());

			if (setHasDivider)
			{
				foreach (Guid hotkey in bindings.AbilityHotkeys.Values)
				{
					abilityHistory.Remove(hotkey);
					//If this ability is also our most recently used ability, block it from re-display as well
					if (lastUsedAbility == hotkey)
					{
						lastUsedAbility = Guid.Empty;
					}
				}
			}

			//Early out if there are no frequently used abilities left
			if (abilityHistory.Count <= 0)
			{
				return;
			}

			//Display the five highest-metric abilities that haven't already been hotkeyed
			if (abilityHistory.Count > 5)
			{
				// Example: 8 entries with 2 hotkeyed leave 6, which are cut to the first 5. A last
				// used ability that was 6th survives this cut.
				abilityHistory.RemoveRange(5, abilityHistory.Count - 5);
			}

			//Potentially remove our most recently used spell as well, if it didn't make the cut
			if (abilityHistory.Contains(lastUsedAbility))
			{
				lastUsedAbility = Guid.Empty;
			}

			//If there are at least some frequently used abilities, display them in their own set
			UIAbilityBarButtonSet displaySet = this.ActivateSet();
			displaySet.SetDividerVisible(setHasDivider);
			displaySet.AddAbilityButtons(i => abilityHistory.Contains(i.GetUniqueID()), false, null, AbilityBarButtonType.CastAbility);

			//Add the extra button
			this.AddLastUsedAbility(lastUsedAbility);
		}

		/// <summary>
		/// Guid.Empty means no separate set; otherwise one set with a divider holds only the
		/// ability whose unique ID matches.
		/// </summary>
		private void AddLastUsedAbility(Guid ability)
		{
			//Explicit early out in case the bar ended up being empty
			if (ability == Guid.Empty)
			{
				return;
			}

			UIAbilityBarButtonSet displaySet = this.ActivateSet();
			displaySet.SetDividerVisible(true);
			displaySet.AddAbilityButtons(i => i.GetUniqueID() == ability, false, null, AbilityBarButtonType.CastAbility);
		}

		/// <summary>
		/// Adds a set with no buttons, only a class pool leader icon for the highest level this
		/// class has among the selected character's abilities, or level 0 if it has none.
		/// </summary>
		public void AddLinkedClassPoolSet(CharacterClassGameData characterClass)
		{
			int maxLevel = 0;

			AbilityList abilities = ParentSelector.SelectedObject.AbilityList;
			List<GenericAbility> levels = abilities.Abilities;
			foreach (GenericAbility ability in levels)
			{
				if (ability.AbilityClass == characterClass)
				{
					maxLevel = Mathf.Max(maxLevel, ability.AbilityLevel);
				}
			}

			UIAbilityBarButtonSet linkSet = ActivateSet();
			linkSet.SetFrameBackgroundVisible(false);
			linkSet.SetLeaderIcon(characterClass, maxLevel, UIAbilityBarLeaderIcon.Mode.ClassPool);
		}

		/// <summary>
		/// classSpellText starts with the first valid class's plural spell name. Each later class
		/// whose plural differs wraps the text so far through the string table formats. Names that
		/// match leave it as it is.
		/// </summary>
		public void AddClassSpellSets(int spellLevel, out string classSpellText)
		{
			AbilityList abilities = this.ParentSelector.SelectedObject.AbilityList;

			classSpellText = string.Empty;
			List<CharacterClassGameData> classesToDisplay = this.ParentSelector.SelectedObject.GetClasses();
			foreach (CharacterClassGameData characterClass in classesToDisplay)
			{
				if (DataObject.IsNullOrEmpty(characterClass))
				{
					continue;
				}

				if (string.IsNullOrEmpty(classSpellText))
				{
					classSpellText = characterClass.GetSpellIdentifierStringPlural();
				}
				else if (!classSpellText.Equals(characterClass.GetSpellIdentifierStringPlural()))
				{
					classSpellText = GuiStringTable.Format(characterClass.SpellIdentifierStringPlural, GuiStringTable.Format(4489, classSpellText));
				}

				// One spell set per class that has spells of this level, followed for caster
				// classes with an accrued resource by a set for that resource at the same level.
				Predicate<GenericAbility> isSpell = UIAbilityBarButtonSet.GetIsSpell(characterClass, spellLevel);
				if (abilities.HasAbility(isSpell))
				{
					UIAbilityBarButtonSet spellButton = this.ActivateSet();
					spellButton.AddAbilityButtons(isSpell, true, null, AbilityBarButtonType.CastAbility);
					spellButton.SetLeaderIcon(characterClass, spellLevel, UIAbilityBarLeaderIcon.Mode.Spellcasts);
				}

				if (characterClass.IsSpellcaster && characterClass.HasAccruedResource)
				{
					Predicate<GenericAbility> isClassAccruedText = UIAbilityBarButtonSet.GetIsClassAccruedResourcePredicate(characterClass, spellLevel);
					if (abilities.HasAbility(isClassAccruedText))
					{
						UIAbilityBarButtonSet classSet = this.ActivateSet();
						classSet.AddAbilityButtons(isClassAccruedText, true, null, AbilityBarButtonType.CastAbility);
						classSet.SetLeaderIcon(characterClass, spellLevel, UIAbilityBarLeaderIcon.Mode.Accrued);
					}
				}
			}
		}

		public void AddHotkeySet()
		{
			UIAbilityBarButtonSet hotkeyDisplaySet = this.ActivateSet();
			hotkeyDisplaySet.AddHotkeyButtons();
		}

		public void AddAIToggleSet()
		{
			UIAbilityBarButtonSet aiToggleSet = this.ActivateSet();
			aiToggleSet.AddAIToggles();
			aiToggleSet.HideLeaderIcon();
		}

		public void AddModalSet(ModalGroupGameData group)
		{
			UIAbilityBarButtonSet modalSet = this.ActivateSet();
			modalSet.AddAbilityButtons(UIAbilityBarButtonSet.GetIsModalAbilityPredicate(group), false, null, AbilityBarButtonType.CastAbility);
			modalSet.HideLeaderIcon();
		}

		public void AddChantsSet()
		{
			UIAbilityBarButtonSet chantSet = this.ActivateSet();
			chantSet.AddChantButtons();
			chantSet.AddEditChantsButton();
		}

		public void AddChantPopoutButtonSet()
		{
			if (this.ParentSelector.SelectedObject.AbilityList.HasAbilityOfType<ChanterTrait>())
			{
				UIAbilityBarButtonSet chantButton = this.ActivateSet();
				chantButton.AddChantsPopoutButton();
			}
		}

		/// <summary>
		/// Slots at or past the equipment's WeaponSetCount count as empty. Only the first empty
		/// slot is shown. Example: MaxWeaponSets 4 with sets [A, empty, B] shows slots 0, 1 and 2
		/// and skips 3.
		/// </summary>
		public void AddWeaponSetSets()
		{
			CharacterStats character = this.ParentSelector.SelectedObject;
			Equipment equipment = ComponentUtils.GetComponent<Equipment>(character);
			if (equipment)
			{
				bool addedEmptySet = false;
				for(int i = 0; i < character.MaxWeaponSets; i++)
				{
					WeaponSet weaponSet = i < equipment.WeaponSetCount ? equipment.GetWeaponSet(i) : null;
					bool isEmpty = WeaponSet.IsNullOrEmpty(weaponSet);

					if(isEmpty && addedEmptySet)
					{
						continue;
					}

					if (isEmpty)
						addedEmptySet = true;

					UIAbilityBarButtonSet weaponSetButton = this.ActivateSet();
					// The button set receives the slot index, not a count of the sets shown, so
					// skipped slots leave gaps in the numbering.
					weaponSetButton.AddWeaponSetButtons(i);
				};
			}
		}

		public void AddItemSets()
		{
			AbilityList abilities = this.ParentSelector.SelectedObject.AbilityList;

			QuickbarInventory quickbar = ComponentUtils.GetComponent<QuickbarInventory>(this.ParentSelector.SelectedObject);
			// Consumables go to a quickbar set, then item-granted abilities go to an equipment
			// set, then a grimoire set follows if any class uses grimoires.
			if (quickbar.Contains(UIAbilityBarButtonSet.GetIsConsumableItem))
			{
				UIAbilityBarButtonSet quickbarSet = this.ActivateSet();
				quickbarSet.AddQuickItemButtons(UIAbilityBarButtonSet.GetIsConsumableItem, AbilityBarButtonType.QuickItem);
			}
			if (abilities != null && abilities.HasAbility(UIAbilityBarButtonSet.GetIsEquipmentAbility))
			{
				UIAbilityBarButtonSet equipmentSet = this.ActivateSet();
				equipmentSet.AddAbilityButtons(UIAbilityBarButtonSet.GetIsEquipmentAbility, false, null, AbilityBarButtonType.CastAbility);
			}
			//Only show grimoire set if at least one of our classes uses a grimoire
			if(IHasCharacterClassesUtility.HasClass(this.ParentSelector.SelectedObject, CharacterClassGameData.UsesGrimoiresLambda))
			{
				UIAbilityBarButtonSet grimoireSet = this.ActivateSet();
				grimoireSet.AddGrimoireButtons();
				grimoireSet.AddEditGrimoireButton();
			}
		}

		public static bool HasItemSets(CharacterStats character)
		{
			// True exactly when Grimoire.Find locates a grimoire for the character's object; the
			// quickbar and equipment abilities play no part here.
			if (Grimoire.Find(character.gameObject) != null)
			{
				return true;
			}
			return false;
		}

		public void SetIdentification(string text)
		{
			// A null or empty text hides the tab and clears the label text.
			if (string.IsNullOrEmpty(text))
			{
				this.LabelTab.SetActive(false);
				this.Label.text = string.Empty;
			}
			else
			{
				this.LabelTab.SetActive(true);
				this.Label.text = text;
			}
		}

		private UIAbilityBarButtonSet ActivateSet()
		{
			UIAbilityBarButtonSet instance = this.ActivateClone<UIAbilityBarButtonSet>();
			instance.Owner = this;
			return instance;
		}

		public void RefreshHotkeys()
		{
			// Skips the null padding entries that ActivateClone may leave in Sets.
			for (int i = 0; i < this.Sets.Count; i++)
			{
				if (this.Sets[i] != null)
				{
					this.Sets[i].RefreshHotkeys();
				}
			}
		}
	}
}
