namespace Game.UI {
  using Game.GameData;
  using Onyx;

  /// <summary>
  /// Window for editing custom AI behaviors
  /// </summary>
  public class UIAIBehaviorEditor : UISingletonHudWindow<UIAIBehaviorEditor>, ISelectAnObjectMutable<CharacterStats>, ISelectAnObjectMutable<CharacterClassGameData>
  {
    // Assigned in inspector
    public UIBehaviorsItemGrid CustomBehaviorsGrid;
    public UIBehaviorConditionalActionSetItemGrid ConditionalActionSetGrid;
    public UIBehaviorConditionalScriptPickerWindow ScriptPickerWindow;
    public UIBehaviorAbilityListPickerWindow AbilityListPickerWindow;
    public UIBehaviorTargetTypePickerWindow TargetFilterPickerWindow;
    public UIBehaviorTargetPreferencePickerWindow TargetPreferencePickerWindow;
    public UIBehaviorEditorRenameWindow RenameWindow;
    public UIMultiSpriteImageButton ButtonSave;
    public UIMultiSpriteImageButton ButtonCancel;

    private System.Collections.Generic.List<CustomAIBehavior> Behaviors;
    private CustomAIBehavior m_currentBehavior;
    private CharacterClassGameData m_currentClassFilter;
    private CharacterClassGameData m_currentClassFilter2;
    [System.NonSerialized] public CharacterStats CurrentCharacterReference;
    private OnyxEvent m_onSelectedCharacterChanged = new OnyxEvent();
    private OnyxEvent m_onSelectedClassChanged = new OnyxEvent();

    public TMPro.TextMeshPro BehaviorsLabel;
    public TMPro.TextMeshPro CurrentBehaviorNameLabel;
    public UIMultiSpriteImageButton RenameBehaviorButton;

    public System.Collections.Generic.List<GenericAbilityGameData> ValidAbilitiesToSelectFromReferenceCharacter = new System.Collections.Generic.List<GenericAbilityGameData>();
    public System.Collections.Generic.List<ConsumableGameData> ValidConsumablesToSelectFromReferenceCharacter = new System.Collections.Generic.List<ConsumableGameData>();

    OnyxEvent ISelectAnObject<CharacterStats>.OnSelectedObjectChanged { get { return m_onSelectedCharacterChanged; } }
    OnyxEvent ISelectAnObject<CharacterClassGameData>.OnSelectedObjectChanged { get { return m_onSelectedClassChanged; } }

    CharacterStats ISelectAnObject<CharacterStats>.SelectedObject { get { return CurrentCharacterReference; } }
    CharacterStats ISelectAnObjectMutable<CharacterStats>.SelectedObject {
        get {
            return CurrentCharacterReference;
        }
        set {
          CurrentCharacterReference = value;
          // set default categories if we have a character setup
          if (CurrentCharacterReference != null)
          {
            // get the current character classes
            var firstClass = CharacterClassGameData.Empty;
            var secondClass = CharacterClassGameData.Empty;
            foreach (var characterClass in CurrentCharacterReference.GetClasses())
            {
              if (firstClass.IsNullOrEmpty())
                firstClass = characterClass;
              else if (secondClass.IsNullOrEmpty())
              {
                secondClass = characterClass;
                break;
              }
            }

            // set the classes based on the selection
            SetClassFilter(firstClass, secondClass);

            // get all the ability prefabs int the reference character so we can choose
            ValidAbilitiesToSelectFromReferenceCharacter.Clear();
            for (int i = 0; i < CurrentCharacterReference.AbilityList.Abilities.Count; i++)
            {
              // ignore hidden spells from UI, and ignore passive
              if (CurrentCharacterReference.AbilityList.Abilities[i].GenericAbilityData.HideFromUI
                || CurrentCharacterReference.AbilityList.Abilities[i].GenericAbilityData.IsPassive)
                continue;

              ValidAbilitiesToSelectFromReferenceCharacter.Add(CurrentCharacterReference.AbilityList.Abilities[i].GenericAbilityData);
            }

            // Get all the consumables in their inventory and add them as valid selectable items
            ValidConsumablesToSelectFromReferenceCharacter.Clear();
            QuickbarInventory quickbarInventory = CurrentCharacterReference.GetComponent<QuickbarInventory>();
            if ((bool)quickbarInventory)
            {
              for (int i = 0; i < quickbarInventory.ItemList.Count; ++i)
              {
                // if it's empty, continue
                if (quickbarInventory.ItemList[i] == null || quickbarInventory.ItemList[i].ItemData.IsNullOrEmpty())
                  continue;
                // check for grimoire as a special case, a grimoire counts as an action that a character can learn
                var equippable = quickbarInventory.ItemList[i] as Equippable;
                if (equippable != null && equippable.IsGrimoire)
                {
                  // switching a spell does NOT generate a new instance, so we don't remove spells, otherwise we're only going to show 1 of each
                  // learned spell to select from rather than all the spells
                  equippable.Grimoire.FindNewSpells(ValidAbilitiesToSelectFromReferenceCharacter, CurrentCharacterReference.AbilityList, GlobalGameSettingsGameData.Instance.MaxSpellLevel);
                }
                // add non-grimoires as consumables
                else
                {
                    ValidConsumablesToSelectFromReferenceCharacter.Add(quickbarInventory.ItemList[i].ItemData as ConsumableGameData);
                }
              }
            }

            // Trigger the delegates so ai node editor can refresh
            m_onSelectedCharacterChanged.Trigger();
          }
        }
    }

    CharacterClassGameData ISelectAnObject<CharacterClassGameData>.SelectedObject { get { return m_currentClassFilter; } }
    CharacterClassGameData ISelectAnObjectMutable<CharacterClassGameData>.SelectedObject
    {
      get
      {
        return m_currentClassFilter;
      }
      set
      {
        SetClassFilter(value, CharacterClassGameData.Empty);
      }
    }

    /// <summary>
    /// Do initial setup that only needs to be done once
    /// </summary>
    protected override void OnyxStart()
    {
      base.OnyxStart();
      ButtonSave.onClick += OnSave;
      ButtonCancel.onClick += OnCancel;
      RenameBehaviorButton.onClick += OnRenameClicked;
    }

    /// <summary>
    /// Callback for when the back button is clicked
    /// </summary>
    /// <param name="sender"></param>
    private void OnCancel(UnityEngine.GameObject sender)
    {
      this.HideWindow(false);
    }

    /// <summary>
    /// Callback for when the save button is clicked
    /// </summary>
    /// <param name="sender"></param>
    private void OnSave(UnityEngine.GameObject sender)
    {
      this.HideWindow(false);
    }

    /// <summary>
    /// OnShow, do initial UI setup
    /// </summary>
    protected override void Show()
    {
      base.Show();
      // load all the ai behaviors
      Behaviors = CustomAIBehaviorManager.CustomAIBehaviors;
      // default the class filter to the first one
      SetClassFilter(CustomGameDataLookup.GetAllClasses()[0], CharacterClassGameData.Empty);
    }

    /// <summary>
    /// Called on callbacks when the hide event fires
    /// </summary>
    protected override bool Hide(bool forced)
    {
      // regenerate our trees so the characters can play the new behaviors
      CustomAIBehaviorManager.RegenerateDecisionTrees();

      // save the ai behaviors
      CustomAIBehaviorManager.SaveAllCustomBehaviors();

      // forcefully hide window if we have sub windows open
      if (ScriptPickerWindow.gameObject.activeInHierarchy)
      {
        ScriptPickerWindow.Hide();
        if (!forced)
          return false;
      }
      else if (AbilityListPickerWindow.gameObject.activeInHierarchy)
      {
        AbilityListPickerWindow.Hide();
        if (!forced)
          return false;
      }
      else if (TargetFilterPickerWindow.gameObject.activeInHierarchy)
      {
        TargetFilterPickerWindow.Hide();
        if (!forced)
          return false;
      }
      else if (TargetPreferencePickerWindow.gameObject.activeInHierarchy)
      {
        TargetPreferencePickerWindow.Hide();
        if (!forced)
          return false;
      }
      else if (RenameWindow.gameObject.activeInHierarchy)
      {
        RenameWindow.Hide();
        if (!forced)
          return false;
      }

      // set the active reference character to null
      CurrentCharacterReference = null;

      // default hide
      bool succeed = base.Hide(forced);

      // go back
      UISingletonHudWindow<UIAiCustomizerManager>.Instance.ShowWindow();

      return succeed;
    }

    public CustomAIBehavior GetCurrentBehavior()
    {
      return m_currentBehavior;
    }

    private void OnRenameClicked(UnityEngine.GameObject sender)
    {
      UISingletonHudWindow<UIAIBehaviorEditor>.Instance.RenameWindow.OnRenameAccepted += this.OnRenameAccepted;
      UISingletonHudWindow<UIAIBehaviorEditor>.Instance.RenameWindow.Show(m_currentBehavior.Name);
    }

    private void OnRenameAccepted(string newName)
    {
      m_currentBehavior.Name = newName;
      CurrentBehaviorNameLabel.text = newName;

      // refresh the buttons
      var current = m_currentBehavior;
      CustomBehaviorsGrid.SetBehaviors(Behaviors, m_currentClassFilter, m_currentClassFilter2);
      SetCurrentBehavior(current);
    }

    public void SetCurrentBehavior(CustomAIBehavior behavior)
    {
      m_currentBehavior = behavior;
      ConditionalActionSetGrid.SetConditionalActionSets(behavior, behavior != null ? behavior.ConditionalActionSets : null);
      CurrentBehaviorNameLabel.text = behavior == null ? "tpSelect A Behavior" : behavior.Name;
      RenameBehaviorButton.gameObject.SetActive(behavior != null && behavior.CanEdit);
      CustomBehaviorsGrid.SetActiveBehavior(behavior);
    }

    public void RemoveBehavior(CustomAIBehavior behavior)
    {
      // remove it
      Behaviors.Remove(behavior);
      CustomBehaviorsGrid.SetBehaviors(Behaviors, m_currentClassFilter, m_currentClassFilter2);

      // go to the front
      if (behavior == m_currentBehavior)
      {
        if (Behaviors.Count > 0)
          SetCurrentBehavior(Behaviors[0]);
        else
          SetCurrentBehavior(null);
      }

      behavior.Delete();
    }

    public void CopyBehavior(CustomAIBehavior behavior)
    {
      var newBehavior = behavior.Duplicate();
      Behaviors.Add(newBehavior);
      CustomBehaviorsGrid.SetBehaviors(Behaviors, m_currentClassFilter, m_currentClassFilter2);
      SetCurrentBehavior(newBehavior);
    }

    public void SetClassFilter(CharacterClassGameData characterClass, CharacterClassGameData characterClass2)
    {
      m_currentClassFilter = characterClass;
      m_currentClassFilter2 = characterClass2;
      if (m_currentClassFilter != null)
        m_onSelectedClassChanged.Trigger();
      CustomBehaviorsGrid.SetBehaviors(Behaviors, characterClass, characterClass2);

      int titleID = m_currentClassFilter2.IsNullOrEmpty() ? m_currentClassFilter.DisplayName : CharacterProgressionGameData.Instance.GetHybridClassTitleID(characterClass, characterClass2);
      BehaviorsLabel.text = string.Format(GuiStringTable.GetText(3079), GuiStringTable.GetText(titleID));
    }
  }
}
