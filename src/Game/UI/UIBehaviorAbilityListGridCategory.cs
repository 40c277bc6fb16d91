/*
 * Builds one collapsible section of the ability picker. Initialize<T> fills it with one item clone
 * per ability, consumable or weapon action, sorted by display name, and the header button toggles
 * whether those items are shown. Every change to Expanded goes through RefreshChildren, which sets
 * each item's active state, and enabling or disabling the section collapses it again.
 */
using System.Collections.Generic;
using System.Linq;
using Onyx;

namespace Game.UI
{
  public class UIBehaviorAbilityListGridCategory : UIPopulator
  {
    public UIMultiSpriteImageButton Button;

    private bool m_expanded = false;
    private List<UIBehaviorAbilityListGridItem> m_items = new List<UIBehaviorAbilityListGridItem>();

    /// <summary>
    /// Setting this re-applies visibility to every current item at once, so assign it rather than
    /// m_expanded.
    /// </summary>
    private bool Expanded
    {
      get { return m_expanded; }
      set { m_expanded = value; RefreshChildren(); }
    }

    /// <summary>
    /// Do initial setup once
    /// </summary>
    protected override void OnyxStart()
    {
      Button.onClick += OnCategoryClicked;
    }

    protected override void OnyxEnable()
    {
      base.OnyxEnable();
      Expanded = false;
    }

    protected override void OnyxDisable()
    {
      base.OnyxDisable();
      Expanded = false;
    }

    public void Initialize<T>(string categoryDisplayName, List<T> objects, bool defaultExpand)
    {
      Button.TextLabel.text = categoryDisplayName;
      m_items.Clear();
      // Items are only created below, after m_items was cleared, so this shows or hides nothing
      // yet; the owning table calls RefreshChildren once every category is built to apply
      // defaultExpand.
      Expanded = defaultExpand;

      // cast the objects to their proper type
      var abilities = objects as List<Game.GameData.GenericAbilityGameData>;
      var consumables = objects as List<Game.GameData.ConsumableGameData>;
      var actions = objects as List<Game.GameData.CustomAIActionType>;

      // sort by name
      if (abilities != null) abilities = abilities.OrderBy(a => a.GetDisplayName()).ToList();
      else if (consumables != null) consumables = consumables.OrderBy(a => a.GetDisplayName()).ToList();
      else if(actions != null) actions = actions.OrderBy(a => GetActionDisplayName(a)).ToList();

      if (abilities != null || consumables != null || actions != null )
      {
        // objects.Count matches the sorted copy's length, since OrderBy with ToList keeps every
        // element; the caller's own list keeps its original order.
        for (int i = 0; i < objects.Count; ++i)
        {
          var item = this.ActivateClone<UIBehaviorAbilityListGridItem>();

          if (abilities != null)
            item.SetAbility(abilities[i]);
          else if (consumables != null)
            item.SetConsumable(consumables[i]);
          else if(actions != null)
            item.SetActionType(actions[i]);

          m_items.Add(item);
        }
      }
    }

    /// <summary>
    /// show or hide the grid items depending on whether the category is expanded
    /// </summary>
    public void RefreshChildren()
    {
      if (m_items != null && m_items.Count > 0)
        for (int i = 0; i < m_items.Count; ++i)
          m_items[i].gameObject.SetActive(Expanded);
    }

    /// <summary>
    /// Gives the sort key for weapon actions, with each swap entry filling its set number 1 to 4
    /// into one shared text; any other action type sorts under an empty string.
    /// </summary>
    private string GetActionDisplayName(Game.GameData.CustomAIActionType actionType)
    {
      switch(actionType)
      {
        case Game.GameData.CustomAIActionType.SwapToWeaponSetOne:
          return StringUtility.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 1);
        case Game.GameData.CustomAIActionType.SwapToWeaponSetTwo:
          return StringUtility.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 2);
        case Game.GameData.CustomAIActionType.SwapToWeaponSetThree:
          return StringUtility.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 3);
        case Game.GameData.CustomAIActionType.SwapToWeaponSetFour:
          return StringUtility.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 4);
        case Game.GameData.CustomAIActionType.Attack:
          return StringTableManager.GetText(StringTableType.CustomAI, 306);
        default:
          return string.Empty;
      }
    }

    private void OnCategoryClicked(UnityEngine.GameObject go)
    {
      Expanded = !Expanded;
    }
  }
}
