/*
 * On click, opens the colour picker window for the selected character, trying the creation
 * selector's character before the instance selector's. With neither selected, the click does
 * nothing.
 */
using UnityEngine;

namespace Game.UI
{
  [ClassTooltip("When this object is clicked, shows the Color Selection window for the selected character.")]
  public class UICharacterColorSelectionTrigger : UIParentCharacterSelectorListener
  {
    void OnClick()
    {
      if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
      {
        UISingletonHudWindow<UICharacterColorPickerManager>.Instance.ShowWindow(ParentCreationSelector.SelectedObject);
      }
      else if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
      {
        UISingletonHudWindow<UICharacterColorPickerManager>.Instance.ShowWindow(ParentInstanceSelector.SelectedObject);
      }
    }
  }
}
