/*
 * Shows an enchant indicator on an inventory grid slot and opens the enchanting window for the
 * slot's item when clicked. Each reload reads the slot's item and sets both the sprite and whether
 * the indicator can be clicked.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UISprite))]
	public class UIInventoryGridItemCanEnchantWidget : UIInventoryGridItemDependentBehavior
	{
		private UISprite m_sprite;
		private Collider m_collider;
		
		protected override void Reload(UIInventoryBaseGridItem gridItem)
		{
			base.Reload(gridItem);
			
			// The sprite and collider are fetched here rather than cached earlier, because the
			// base class calls Reload from its own awake and enable steps.
			if (m_sprite == null)
			{
				m_sprite = GetComponent<UISprite>();
				m_collider = GetComponent<Collider>();
			}
			
			UIInventoryGridItem inventoryItem = gridItem as UIInventoryGridItem;
			if (inventoryItem && inventoryItem.Item != null)
			{
				bool hasEnchantAvailable = inventoryItem.Item.HasEnchantAvailable() && !GameState.InCombat;
				Equippable equippable = inventoryItem.Item as Equippable;
				bool isItemDamaged = equippable != null && equippable.GetModDurabilityDamageValue() > 0.0f;
				bool isJunk = inventoryItem.Item.ItemData.IsJunk;

				// The indicator is clickable only when an enchant is available outside combat, or
				// when an equippable has durability damage.
				m_collider.enabled = hasEnchantAvailable || isItemDamaged;
				// A junk item keeps the sprite visible even though it cannot be clicked.
				m_sprite.alpha = m_collider.enabled || isJunk ? 1.0f : 0.0f;
				// Junk wins over damaged, and damaged wins over ready, so a damaged junk item
				// shows the destroyed sprite.
				m_sprite.spriteName = isJunk ? "enchantNugget_Destroyed" : isItemDamaged ? "enchantNugget_Damaged" : "enchantNugget_Ready";
			}
			else
			{
				m_collider.enabled = false;
				m_sprite.alpha = 0.0f;
			}
		}
		
		private void OnClick()
		{
			UIInventoryGridItem inventoryItem = ParentGridItem as UIInventoryGridItem;
			if ((bool)inventoryItem && inventoryItem.Item != null)
			{
				SingletonBehavior<UIWindowManager>.Instance.SuspendFor(UISingletonHudWindow<UIEnchantingManager>.Instance);
				UISingletonHudWindow<UIEnchantingManager>.Instance.ShowWindow(inventoryItem.Item, CraftingLocation.None);
			}
		}
	}
}
