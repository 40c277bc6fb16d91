/*
 * Shows the loot and summary screen after a ship duel and lets the player hand out the loot. Show
 * fills one combined loot inventory and awards crew experience. After deck combat the sources are
 * every container's inventory; after a sinking they are items rolled from the opponent captain's
 * loot list. The loot grid is bound to that combined inventory once, while the party grid switches
 * between the chosen character's inventory and a temporary stash inventory through SelectedObject
 * and SelectStash. Hide asks for confirmation while loot remains, then moves the temporary stash
 * contents into the player's real stash and ends the encounter.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;

namespace Game.UI
{
  public class UIShipDuelResultsManager : UISingletonHudWindow<UIShipDuelResultsManager>, ISelectAnObjectMutable<CharacterStats>
  {
    [SerializeField]
    private GameObject m_portraitParent = null;

    [ResourcesImageProperty]
    [SerializeField]
    private string m_boardedImage = string.Empty;

    [ResourcesImageProperty]
    [SerializeField]
    private string m_sunkImage = string.Empty;

    [Tooltip("The main image texture to display for this screen.  Changes based on whether the victory was earned during deck combat or a ship duel.")]
    public UIDynamicLoadTexture MainImage;

    [Tooltip("The label that lists the different injuries, supply usage, etc during the fight.")]
    public TextMeshPro ResultSummary;

    [Tooltip("The panel that scrolls for the result summary")]
    public UIDraggablePanel ResultSummaryPanel;

    [Tooltip("Party selector for loot management")]
    public UILootPartySelector Selector;

    [Tooltip("Item grid for loot dropped from the encounter")]
    public UIInventoryItemGrid ItemGrid;

    [Tooltip("Item grid for party inventory and the stash")]
    public UIInventoryItemGrid PartyGrid;

    [Tooltip("Button that takes all and closes this screen.")]
    public UIMultiSpriteImageButton TakeAllAndContinueButton;

    [Tooltip("Button that closes the screen.")]
    public UIMultiSpriteImageButton ContinueButton;

    [SerializeField]
    private UIMultiSpriteImageButton m_shareCoinButton = null;

    private Action m_onCloseCallback = null;

    private bool m_closeConfirmed = false;

    /// <summary>
    /// Whether Take All and the party grid target the stash rather than a character.
    /// </summary>
    private bool m_isStashSelected = false;
    public bool IsStashSelected
    {
      get
      {
        return m_isStashSelected;
      }
      set
      {
        m_isStashSelected = value;
        // Clearing the character runs the null branch of SelectedObject, which hides the portrait,
        // refreshes the selector and raises OnSelectedObjectChanged.
        if (value)
        {
          SelectedObject = null;
        }
      }
    }

    private CharacterStats m_selectedObject = null;

    /// <summary>
    /// Inventory of the chosen character, or of the primary member it redirects to; Take All uses
    /// it when the stash is not selected.
    /// </summary>
    private BaseInventory m_selectedStorageInventory = null;
    /// <summary>
    /// Temporary target shown in the party grid while the stash is selected; its items reach the
    /// player's real stash only when the window hides.
    /// </summary>
    private BaseInventory m_toStashInventory = null;
    /// <summary>
    /// The inventory shown in the loot grid for the whole life of this window; Show clears and
    /// refills its list of source inventories.
    /// </summary>
    private CombinedInventory m_combinedLootInventory = null;
    /// <summary>
    /// Holds the items rolled for a sunk opponent; it is then added as one source of the combined
    /// inventory.
    /// </summary>
    private BaseInventory m_generatedLootInventory = null;

    public CharacterStats SelectedObject
    {
      get
      {
        return m_selectedObject;
      }
      set
      {
        if (value != null)
        {
          PartyMember partyMember = value.GetComponent<PartyMember>();
          if (partyMember != null && partyMember.IsSecondaryPartyMember())
          {
            // all non-primary party members refer back to the primary party member's inventory when it comes to looting.
            GameObject primaryPartyMember = SummonedCharacter.FindSummoner(partyMember.gameObject);
            if (primaryPartyMember != null)
            {
              partyMember = primaryPartyMember.GetComponent<PartyMember>();
            }
            else
            {
              partyMember = GameState.PlayerCharacter.GetComponent<PartyMember>();
            }
          }

          // The field is set directly so that choosing a character deselects the stash.
          m_isStashSelected = false;

          m_portraitParent.gameObject.SetActive(true);
          // partyMember may be the redirected primary member, so the grid shows that member's
          // inventory.
          m_selectedStorageInventory = partyMember.Inventory;
          PartyGrid.LoadInventory(m_selectedStorageInventory);
        }
        else
        {
          Selector.UpdateSelection();
          m_portraitParent.gameObject.SetActive(false);
        }

        // The value is stored as passed, not as redirected, and listeners are notified for null as
        // well.
        m_selectedObject = value;
        OnSelectedObjectChanged.Trigger();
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

    protected override void OnyxAwake()
    {
      base.OnyxAwake();

      // All three inventories are added as components on this object and last as long as the
      // window.
      m_toStashInventory = ResourceManager.AddComponent<BaseInventory>(gameObject);
      m_toStashInventory.OverrideRedirectToPlayer = true;

      m_generatedLootInventory = ResourceManager.AddComponent<BaseInventory>(gameObject);

      m_combinedLootInventory = ResourceManager.AddComponent<CombinedInventory>(gameObject);
      // Bound once here, so Show only changes what the combined inventory contains, not which
      // inventory the grid shows.
      ItemGrid.LoadInventory(m_combinedLootInventory);

      PartyManager.OnAnySelectionChanged.Subscribe(OnSelectionChanged);
    }

    protected override void OnyxDestroy()
    {
      PartyManager.OnAnySelectionChanged.Unsubscribe(OnSelectionChanged);

      base.OnyxDestroy();
    }

    protected override void OnyxStart()
    {
      base.OnyxStart();

      TakeAllAndContinueButton.onClick += OnTakeAllAndContinue;
      ContinueButton.onClick += OnContinue;
      m_shareCoinButton.onClick += OnShareCoins;
      Selector.OnSelectStash.Subscribe(OnSelectStash);

      UIEventListener.Get(Selector.StashButton).onDoubleClick += OnDoubleClickStash;
    }

    private void OnSelectStash()
    {
      SelectStash();
    }

    protected override void OnyxUpdate()
    {
      base.OnyxUpdate();

      // The Take All key does nothing while the window is hidden.
      if (!WindowActive())
      {
        return;
      }

      if (GameInput.GetControlUp(MappedControl.TAKE_ALL, true))
      {
        OnTakeAll(null);
      }
    }

    void OnSelectionChanged()
    {
      // Party selection is mirrored into SelectedObject only while the window is shown.
      if (WindowActive() == true)
      {
        SelectedObject = ComponentUtils.GetComponent<CharacterStats>(UIAbilityBar.GetSelectedForBars());
      }
    }

    public void SelectStash()
    {
      IsStashSelected = true;
      // Items placed in the stash now wait in m_toStashInventory until Hide moves them.
      PartyGrid.LoadInventory(m_toStashInventory);
      Selector.UpdateSelection();
    }

    private void OnDoubleClickStash(GameObject sender)
    {
      // A double click loots straight into the real stash and skips the temporary inventory.
      TakeAll(GameState.PlayerCharacter.Inventory.StashInventory);
    }

    private void OnShareCoins(GameObject sender)
    {
      Onyx.OnyxInt goldPurse = 0;
      List<Item> toDestroy = new List<Item>();
      // Currency items are gathered first and destroyed in a second loop, so the combined
      // inventory is not changed while it is being enumerated.
      foreach(Item item in m_combinedLootInventory)
      {
        if(item.ItemData.IsCurrency == true)
        {
          goldPurse += item.GetValue();
          toDestroy.Add(item);
        }
      }

      foreach(Item item in toDestroy)
      {
        m_combinedLootInventory.DestroyItem(item);
      }

      // The total coin value divided by the global rate becomes a morale change; for example, 300
      // coins at a rate of 100 give 3. The coins are destroyed and do not go to the party.
      ShipCrewManager.Instance.AdjustMorale(goldPurse / Game.GameData.GlobalShipSettingsGameData.Instance.ShipLootCoinToMoraleRate, string.Empty);

      // Disabled once the coins have been spent.
      m_shareCoinButton.SetEnabled(false);
    }

    private void OnContinue(GameObject sender)
    {
      HideWindow(false);
    }

    private void OnTakeAllAndContinue(GameObject sender)
    {
      OnTakeAll(sender);
      HideWindow(false);
    }

    private void OnTakeAll(GameObject sender)
    {
      // With the stash selected the target is the real stash, not the temporary one; with neither
      // the stash nor a character selected, nothing happens.
      if (IsStashSelected == true)
      {
        TakeAll(GameState.PlayerCharacter.Inventory.StashInventory);
      }
      else
      {
        if (SelectedObject == null)
        {
          return;
        }
        TakeAll(m_selectedStorageInventory);
      }
    }

    public void TakeAll(BaseInventory target)
    {
      ItemGrid.LootAll(target);
    }

    public void ShowWindow()
    {
      // The parameterless form always throws, so callers must choose the victory image through the
      // overload below.
      throw new InvalidOperationException("Use ShowWindow(ShipDuelVictoryType)");
    }

    /// <summary>
    /// Chooses the main image by victory type, with an empty path for any other type, then shows
    /// the window.
    /// </summary>
    public void ShowWindow(ShipDuelVictoryType victoryType)
    {
      switch (victoryType)
      {
        case ShipDuelVictoryType.Boarded:
          {
            MainImage.SetPath(m_boardedImage);
          }
          break;
        case ShipDuelVictoryType.Sunk:
          {
            MainImage.SetPath(m_sunkImage);
          }
          break;
        default:
          {
            MainImage.SetPath(string.Empty);
          }
          break;
      }

      base.ShowWindow();
    }

    private void OnConfirmClose(UIMessageBox.Result result, UIMessageBox sender)
    {
      if (result == UIMessageBox.Result.Affirmative)
      {
        m_closeConfirmed = true;
        HideWindow(false);
      }
    }

    protected override bool Hide(bool forced)
    {
      UIGlobalInventory.Instance.HideMessage();

      // A normal close with loot left opens a confirm box and returns false, so the window stays
      // open. A forced close, an empty loot inventory or an earlier confirmation skips the box.
      // OnConfirmClose sets m_closeConfirmed and calls HideWindow again to reach the code below.
      if (!forced && !m_combinedLootInventory.IsEmpty() && !m_closeConfirmed)
      {
        UIMessageBox messageBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.AcceptCancel, string.Empty, GuiStringTable.GetText(4140));
        messageBox.OnDialogEnd = OnConfirmClose;
        return false;
      }

      // Transfer everything left in the stash 
      foreach (Item item in m_toStashInventory)
      {
        // AddItem returns what did not fit; any remainder is logged and destroyed, so it is lost.
        Item leftoverItem = GameState.PlayerCharacter.Inventory.StashInventory.AddItem(item);

        if (leftoverItem != null)
        {
          Debug.LogError("Loot failed to put an item into the stash.");
          leftoverItem.Destroy();
          leftoverItem = null;
        }
      }
      // Emptied after the transfer so the next showing starts with no pending stash items.
      m_toStashInventory.ClearInventory(false);

      if (m_onCloseCallback != null)
      {
        m_onCloseCallback();
      }

      // Every hide that gets this far ends the encounter and broadcasts the close event before the
      // base hide runs.
      ShipDuelManager.Instance.EndCombatEncounter();
      ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnShipDuelResultsClosed);

      return base.Hide(forced);
    }

    protected override void Show()
    {
      // Each showing needs a fresh confirmation before the window can close with loot left.
      m_closeConfirmed = false;
      UIGlobalInventory.Instance.HideMessage();

      // Outside a combat encounter, the previous loot sources stay and no experience is awarded.
      if (ShipDuelManager.IsInCombatEncounter())
      {
        m_combinedLootInventory.ClearInventories();

        if (ShipDuelManager.IsInDeckToDeckCombat())
        {
          IList<Container> containers = Container.AllContainers;
          // Each container's Loot is populated first so that its Inventory holds the rolled items
          // before it becomes a loot source.
          foreach (Container container in Container.AllContainers)
          {
            Loot loot = container.GetComponent<Loot>();
            if (loot != null)
            {
              loot.PopulateInventory();
            }

            Inventory inventory = container.GetComponent<Inventory>();
            if (inventory != null)
            {
              m_combinedLootInventory.AddInventory(inventory);
            }
          }

          ShipCrewManager.Instance.GiveEncounterExperience(RandomEncounterManager.Instance.ActiveEncounter);
        }
        else
        {
          // Create a list of items from the sunk ship's list
          m_generatedLootInventory.ClearInventory(true);

          Game.GameData.LootListGameData lootList = ShipDuelManager.Instance.GetShipConfiguration(ShipDuelParticipant.Opponent).CaptainData.ShipSunkLootList;
          if(!Onyx.DataObject.IsNullOrEmpty(lootList))
          {
            // The roll seed is derived from the opponent captain's data.
            int roll = GameDataUtility.GetGenericRandomSeed(ShipDuelManager.Instance.GetShipConfiguration(ShipDuelParticipant.Opponent).CaptainData);
            List<Item> items = lootList.Evaluate(new List<Item>(), roll, true);
            foreach(Item item in items)
            {
              item.Original = true;
              m_generatedLootInventory.AddItem(item);
            }
          }
            
          // Add to the combined loot inventory
          m_combinedLootInventory.AddInventory(m_generatedLootInventory);

          // A sinking uses the duel settings' experience and tales multipliers in place of the
          // plain award given after deck combat.
          ShipCrewManager.Instance.GiveEncounterExperience( 
            RandomEncounterManager.Instance.ActiveEncounter,
            Game.GameData.ShipDuelSettingsGameData.Instance.ShipSunkExperienceMultiplier,
            Game.GameData.ShipDuelSettingsGameData.Instance.ShipSunkTalesMultiplier);
        }
      }

      // Share Coins is enabled only if some loot is currency.
      m_shareCoinButton.enabled = m_combinedLootInventory.Contains(Item.IsCurrency);

      // The stash is preselected on every showing.
      SelectStash();
      ResultSummary.text = ShipDuelManager.Instance.GetCombatSummaryString();
    }
  }
}
