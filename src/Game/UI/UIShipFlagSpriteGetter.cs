/*
 * Shows the flag of the selected ship configuration in the sibling UISprite, choosing the combat,
 * large or small icon by m_flagType. A flag upgrade in the Flag slot takes precedence over the
 * ship's faction flag. With no selection, or with no upgrade and no faction, the sprite is hidden
 * by zero alpha.
 */
using System;
using UnityEngine;
using Game.GameData;
namespace Game.UI
{
  [RequireComponent(typeof(UISprite))]
  public class UIShipFlagSpriteGetter : UIParentSelectorListener<ShipConfiguration>
  {
    /// <summary>
    /// Selects which of the three icons to show; any other value throws NotImplementedException
    /// when a selection arrives.
    /// </summary>
    [SerializeField]
    private ShipFlagSpriteType m_flagType = ShipFlagSpriteType.Combat;
    private UISprite m_sprite = null;

    protected override void OnyxAwake()
    {
      base.OnyxAwake();

      m_sprite = GetComponent<UISprite>();
    }

    protected override void NotifySelectionChanged(ShipConfiguration selection)
    {
      base.NotifySelectionChanged(selection);
      if(selection == null)
      {
        m_sprite.alpha = 0.0f;
        return;
      }

      ShipUpgradeItem flagUpgradeItem = selection.GetUpgradeInSlot(new ShipUpgradeSlotKey(ShipUpgradeSlotType.Flag));
      if(flagUpgradeItem == null)
      {
        if(!Onyx.DataObject.IsNullOrEmpty(selection.GetFaction()))
        {
          switch (m_flagType)
          {
            case (ShipFlagSpriteType.Combat):
              // Sprite names are icon paths without folders or extension; for example,
              // Flags/red.png becomes red.
              m_sprite.spriteName = System.IO.Path.GetFileNameWithoutExtension(selection.GetFaction().FlagIconCombat);
              break;
            case (ShipFlagSpriteType.Large):
              m_sprite.spriteName = System.IO.Path.GetFileNameWithoutExtension(selection.GetFaction().FlagIcon);
              break;
            case (ShipFlagSpriteType.Small):
              m_sprite.spriteName = System.IO.Path.GetFileNameWithoutExtension(selection.GetFaction().FlagIconSmall);
              break;
            default: throw new NotImplementedException();
          }
          // An empty icon path leaves an empty sprite name, which hides the sprite instead of
          // drawing a blank one.
          m_sprite.alpha = string.IsNullOrEmpty(m_sprite.spriteName) ? 0.0f : 1.0f;
        }
        else
        {
          // The sprite name is left as it was; only the alpha hides it.
          m_sprite.alpha = 0.0f;
        }
      }
      else
      {
        switch (m_flagType)
        {
          case (ShipFlagSpriteType.Combat):
            m_sprite.spriteName = System.IO.Path.GetFileNameWithoutExtension(flagUpgradeItem.ShipUpgradeData.FlagIconCombat);
            break;
          case (ShipFlagSpriteType.Large):
            m_sprite.spriteName = System.IO.Path.GetFileNameWithoutExtension(flagUpgradeItem.ShipUpgradeData.FlagIcon);
            break;
          case (ShipFlagSpriteType.Small):
            m_sprite.spriteName = System.IO.Path.GetFileNameWithoutExtension(flagUpgradeItem.ShipUpgradeData.FlagIconSmall);
            break;
          default: throw new NotImplementedException();
        }
        m_sprite.alpha = string.IsNullOrEmpty(m_sprite.spriteName) ? 0.0f : 1.0f;
      }
    }
  }
}
