/*
 * Puts a button on an equippable's inventory slot that starts a ghost drag of the slot's item. Its
 * sprite shows whether that item is currently ghosted. Hovering the button, hovering the parent
 * slot, the global drag state changing and the slot reloading all feed the same UpdateVisibility
 * step. The button listens to the global inventory's drag event while enabled. It listens to the
 * parent slot's hover event from each parent lookup onward.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryGridItemCloneWeaponButton : UIInventoryGridItemDependentBehavior
	{
		[SerializeField]
		private SpriteKey m_notLinked = default(SpriteKey);

		[SerializeField]
		private SpriteKey m_isLinked = default(SpriteKey);

		/// <summary>
		/// ReadOnly stops the hover reveal, but a ghosted item's linked sprite still shows.
		/// </summary>
		public bool ReadOnly;

		private UIImageButtonRevised m_button;

		private UISprite m_sprite;

		private bool m_isSelfHovered;

		private bool m_isSlotHovered;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			ResourceManager.GetOrAddComponent<UIDisableButtonWhileItemHeld>(base.gameObject);
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			SingletonBehavior<UIGlobalInventory>.Instance.OnDraggingChanged += OnItemDragChange;
			UpdateVisibility();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			// The Unity bool check skips the unsubscribe when the global inventory object no
			// longer exists.
			if ((bool)SingletonBehavior<UIGlobalInventory>.Instance)
			{
				SingletonBehavior<UIGlobalInventory>.Instance.OnDraggingChanged -= OnItemDragChange;
			}
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			UpdateVisibility();
		}

		public override void FindParent()
		{
			// Detach from the old slot before the base class replaces ParentGridItem, so a
			// re-parented button stops reacting to that slot's hover. The base lookup also
			// triggers Reload and so a visibility update.
			if (ParentGridItem != null)
			{
				ParentGridItem.OnHovered.Unsubscribe(OnParentHover);
			}
			base.FindParent();
			if (ParentGridItem != null)
			{
				ParentGridItem.OnHovered.Subscribe(OnParentHover);
			}
		}

		private void OnHover(bool over)
		{
			m_isSelfHovered = over;
			UpdateVisibility();
		}

		private void OnParentHover(UIInventoryBaseGridItem sender, bool over)
		{
			m_isSlotHovered = over;
			UpdateVisibility();
		}

		private void OnClick()
		{
			// Clicks during an existing drag are ignored, so no second drag starts on top of it.
			if (SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingItem)
			{
				return;
			}
			UIInventoryGridItem inventoryItem = ParentGridItem as UIInventoryGridItem;
			if (inventoryItem != null)
			{
				SingletonBehavior<UIGlobalInventory>.Instance.BeginDragGhost(ParentGridItem, false);
			}
		}

		private void OnTooltip(bool over)
		{
			if (over)
			{
				UIActionBarTooltip.GlobalShow(m_sprite, GuiStringTable.GetText(3373));
			}
			else
			{
				UIBaseTooltip.GlobalHide();
			}
		}

		private void OnItemDragChange(bool dragging)
		{
			UpdateVisibility();
		}

		protected override void Reload(UIInventoryBaseGridItem gridItem)
		{
			base.Reload(gridItem);
			UpdateVisibility();
		}

		private void UpdateVisibility()
		{
			// The components are fetched on demand because the base class can reach this method
			// through Reload during awake, before OnyxStart.
			if (m_button == null)
			{
				m_button = GetComponent<UIImageButtonRevised>();
			}
			if (m_sprite == null)
			{
				m_sprite = GetComponent<UISprite>();
			}
			UIInventoryGridItem inventoryItem = ParentGridItem as UIInventoryGridItem;
			Equippable equippable = ((inventoryItem != null) ? (inventoryItem.Item as Equippable) : null);
			if (equippable != null)
			{
				bool isItemGhosted = inventoryItem.IsItemGhosted;
				bool isHovered = m_isSelfHovered || m_isSlotHovered;
				// The button is visible when hovered, not ReadOnly and nothing is being dragged;
				// otherwise it is visible only if the item is ghosted. For example, a ghosted item
				// with ReadOnly set stays visible with the linked sprite.
				bool isVisible = ((isHovered && !ReadOnly && !SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingItem) ? true : isItemGhosted);
				m_sprite.alpha = (isVisible ? 1f : 0f);
				m_sprite.spriteName = (isItemGhosted ? m_isLinked.SpriteName : m_notLinked.SpriteName);
			}
			else
			{
				m_sprite.alpha = 0f;
			}
		}
	}
}
