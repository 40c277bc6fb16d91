/*
 * Shows one pickable entry in the ability picker. Exactly one of the three setters loads an
 * ability, a consumable or a plain weapon action into the public fields, label, icon and tooltip,
 * and a click hands the item to the picker window. The picker checks Ability first, then
 * Consumable, then ActionType, so each setter clears the fields it does not use.
 */
using UnityEngine;

namespace Game.UI
{
  using Game.GameData;

  public class UIBehaviorAbilityListGridItem : MonoBehaviour
  {
    public UIMultiSpriteImageButton Button;
    public UISprite ActionIcon;
    public GameData.CustomAIActionType ActionType;
    public GameData.GenericAbilityGameData Ability;
    public ConsumableGameData Consumable;

    /// <summary>
    /// Start runs once per component, so a single click handler stays attached for the item's
    /// lifetime.
    /// </summary>
    private void Start()
    {
      this.Button.onClick += OnButtonClicked;
    }

    /// <summary>
    /// Handle the ability data
    /// </summary>
    public void SetAbility(GameData.GenericAbilityGameData genericAbilityData)
    {
      // UseAbility marks the entry, but the picker branches on the non-empty Ability rather than
      // on this value.
      this.ActionType = CustomAIActionType.UseAbility;
      this.Ability = genericAbilityData;
      this.Consumable = null;

      // The editor's reference character is used without a null check, so one must be selected
      // before abilities are listed; a per-character OverrideName, when present, wins over the
      // data's display name.
      var abilityInstance = UISingletonHudWindow<UIAIBehaviorEditor>.Instance.CurrentCharacterReference.FindAbilityInstance(genericAbilityData);
      if (abilityInstance != null && !string.IsNullOrEmpty(abilityInstance.OverrideName))
        this.Button.TextLabel.text = abilityInstance.OverrideName;
      else
        this.Button.TextLabel.text = genericAbilityData.GetDisplayName();

      genericAbilityData.GetSpriteIcon().CopyDataToSprite(this.ActionIcon);

      // allow tooltips
        UITooltipContentTrigger contentTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(this.Button.gameObject);
        // The tooltip is bound to the ability data, not to the character's instance.
        contentTrigger.SetTooltipContent(this.Ability);
    }

    /// <summary>
    /// Handle the consumable data
    /// </summary>
    public void SetConsumable(GameData.ConsumableGameData consumableGameData)
    {
      this.ActionType = CustomAIActionType.UseItem;
      this.Ability = null;
      this.Consumable = consumableGameData;

      this.Button.TextLabel.text = this.Consumable.GetDisplayName();
      this.Consumable.GetSpriteIcon().CopyDataToSprite(this.ActionIcon);

      // allow tooltips
      UITooltipContentTrigger contentTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(this.Button.gameObject);
      contentTrigger.SetTooltipContent(this.Consumable);
    }

    public void SetActionType(GameData.CustomAIActionType actionType)
    {
      this.ActionType = actionType;
      this.Ability = null;
      this.Consumable = null;

      // Action types without a case below keep this default key and whatever text the label
      // already had.
      SpriteKey iconSpriteKey = new SpriteKey();
      switch(ActionType)
      {
        case CustomAIActionType.SwapToWeaponSetOne:
          // Text 305 takes the weapon set number as its placeholder; for example,
          // SwapToWeaponSetThree formats it with 3.
          this.Button.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 1);
          iconSpriteKey = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
          break;
        case CustomAIActionType.SwapToWeaponSetTwo:
          this.Button.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 2);
          iconSpriteKey = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
          break;
        case CustomAIActionType.SwapToWeaponSetThree:
          this.Button.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 3);
          iconSpriteKey = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
          break;
        case CustomAIActionType.SwapToWeaponSetFour:
          this.Button.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 4);
          iconSpriteKey = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
          break;
        case CustomAIActionType.Attack:
          this.Button.TextLabel.text = StringTableManager.GetText(StringTableType.CustomAI, 306);
          iconSpriteKey = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_attack");
          break;
      }

      iconSpriteKey.CopyDataToSprite(this.ActionIcon);
      // disable tooltips
      UITooltipContentTrigger contentTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(this.Button.gameObject);
      contentTrigger.SetTooltipContent(null);
    }

    /// <summary>
    /// Callback for when one of the ability buttons is clicked
    /// </summary>
    public void OnButtonClicked(GameObject go)
    {
      // The picker sets the matching slot on its source action set item and then closes itself.
      UIBehaviorAbilityListPickerWindow.Instance.OnAbilitySelected(this);
    }
  }
}
