/*
 * Rebuilds the ability picker's list each time it is enabled. It creates three category sections
 * for abilities, consumables and weapon actions, filling each from the behavior editor's lists for
 * the reference character or from a fixed weapon action list. It then applies each section's
 * expansion state.
 */
using Game.GameData;
using System.Collections.Generic;
using System.Linq;
using Tuple = System.Tuple;

namespace Game.UI
{
  public class UIBehaviorAbilityListItemTable : UIPopulator
  {
    private enum AbilityCategory
    {
      Abilities,
      Consumables,
      Weapons
    }

    /// <summary>
    /// Fixed entries for the Weapons section, offered whatever character is selected.
    /// </summary>
    private List<GameData.CustomAIActionType> weaponActions = new List<CustomAIActionType>() { CustomAIActionType.Attack, CustomAIActionType.SwapToWeaponSetOne, CustomAIActionType.SwapToWeaponSetTwo, CustomAIActionType.SwapToWeaponSetThree, CustomAIActionType.SwapToWeaponSetFour };
    private List<UIBehaviorAbilityListGridCategory> m_categories = new List<UIBehaviorAbilityListGridCategory>();

    protected override void OnyxEnable()
    {
      base.OnyxEnable();
      m_categories.Clear();
      this.Populate(0);

      var categories = new List<Tuple<string, AbilityCategory>>()
      {
        new Tuple<string, AbilityCategory>(GuiStringTable.GetText(365), AbilityCategory.Abilities),
        new Tuple<string, AbilityCategory>(GuiStringTable.GetText(1427), AbilityCategory.Consumables),
        new Tuple<string, AbilityCategory>(GuiStringTable.GetText(1429), AbilityCategory.Weapons)
      };

      // Sections are ordered by their localized names, so their order can differ between
      // languages.
      categories = categories.OrderBy(a => a.First).ToList();

      for (int i = 0; i < categories.Count; ++i)
      {
        var categoryItem = this.ActivateClone<UIBehaviorAbilityListGridCategory>();

        switch (categories[i].Second)
        {
          case AbilityCategory.Abilities:
            // Only abilities start expanded; the editor's lists are read now, so they hold
            // whatever the editor's last character selection filled in.
            categoryItem.Initialize<GenericAbilityGameData>(categories[i].First, UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter, true);
            break;
          case AbilityCategory.Consumables:
            categoryItem.Initialize<ConsumableGameData>(categories[i].First, UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidConsumablesToSelectFromReferenceCharacter, false);
            break;
          case AbilityCategory.Weapons:
            categoryItem.Initialize<CustomAIActionType>(categories[i].First, weaponActions, false);
            break;
        }
        
        m_categories.Add(categoryItem);
      }

      // Needed because each category set Expanded before creating its items, so the items only get
      // their shown or hidden state here.
      RefreshCategoryChildren();
    }

    private void RefreshCategoryChildren()
    {
      for (int i = 0; i < m_categories.Count; ++i)
      {
        m_categories[i].RefreshChildren();
      }
    }
  }
}
