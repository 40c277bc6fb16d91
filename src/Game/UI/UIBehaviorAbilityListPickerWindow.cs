namespace Game.UI
{
  using Game.GameData;
  using Onyx;

  /// <summary>
  /// Window for selecting an ability to set in a behavior action set item data slot
  /// </summary>
  public class UIBehaviorAbilityListPickerWindow : SingletonBehavior<UIBehaviorAbilityListPickerWindow>
  {
    public UIMultiSpriteImageButton AcceptButton;
    public UIMultiSpriteImageButton CancelButton;

    public GameData.GenericAbilityGameData SelectedGenericAbility;
    private UIBehaviorActionSetGridItem m_sourceActionSetItem;
    private UIBehaviorAbilityListGridItem m_selectedAbility;
    private bool m_deleteActionSetOnCancel;

    /// <summary>
    /// Show and hide like window
    /// </summary>
    public void Show(UIBehaviorActionSetGridItem source, bool deleteActionSetOnCancel)
    {
      this.gameObject.SetActive(true);
      this.m_sourceActionSetItem = source;
      this.SelectedGenericAbility = null;
      m_selectedAbility = null;
      m_deleteActionSetOnCancel = deleteActionSetOnCancel;
    }

    public void Hide()
    {
      Hide(true);
    }
    private void Hide(bool fromCancel)
    {
      // if we deleted to create a new action, and we're cancelling, make sure they know that
      if (fromCancel && m_deleteActionSetOnCancel)
        m_sourceActionSetItem.Delete();

      m_deleteActionSetOnCancel = false;
      this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Do initial setup that only needs to be done once
    /// </summary>
    protected override void OnyxStart()
    {
      base.OnyxStart();
      this.AcceptButton.onClick += OnAcceptClicked;
      CancelButton.onClick += OnCancelClicked;
    }

    public void OnAbilitySelected(UIBehaviorAbilityListGridItem ability)
    {
      m_selectedAbility = ability;
      if (!ability.Ability.IsNullOrEmpty())
      {
        this.m_sourceActionSetItem.SetAbility(m_selectedAbility.Ability);
      }
      else if (!ability.Consumable.IsNullOrEmpty())
      {
        m_sourceActionSetItem.SetConsumable(m_selectedAbility.Consumable);
      }
      else if (ability.ActionType == CustomAIActionType.SwapToWeaponSetOne
        || ability.ActionType == CustomAIActionType.SwapToWeaponSetTwo
        || ability.ActionType == CustomAIActionType.SwapToWeaponSetThree
        || ability.ActionType == CustomAIActionType.SwapToWeaponSetFour
        || ability.ActionType == CustomAIActionType.Attack)
      {
        m_sourceActionSetItem.SetAction(ability.ActionType);
      }

      Hide(false);
    }

    private void OnAcceptClicked(UnityEngine.GameObject go)
    {
      if (m_selectedAbility == null)
        return;
      OnAbilitySelected(m_selectedAbility);
    }

    private void OnCancelClicked(UnityEngine.GameObject go)
    {
      Hide(true);
    }
  }
}
