/*
 * A parent selector listener that also sits on (or under) an inventory grid item: it finds the
 * nearest UIInventoryBaseGridItem and hands each reload of that item to Reload, so a change of the
 * slot's contents reaches the selected object.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIParentSelectorGridItemListener<T> : UIParentSelectorListener<T>
	{
		private UIInventoryBaseGridItem m_parentGridItem;

		protected UIInventoryBaseGridItem ParentGridItem
		{
			get
			{
				if (m_parentGridItem == null)
				{
					m_parentGridItem = GetComponentInParent<UIInventoryBaseGridItem>();
					if (m_parentGridItem != null)
						m_parentGridItem.OnItemReload.Subscribe(Reload);
				}
				return m_parentGridItem;
			}
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			UIInventoryBaseGridItem item = ParentGridItem;
		}

		protected override void OnyxDestroy()
		{
			if (m_parentGridItem != null)
				m_parentGridItem.OnItemReload.UnsubscribeSafe(Reload);
			base.OnyxDestroy();
		}

		protected virtual void Reload(UIInventoryBaseGridItem gridItem)
		{
		}
	}
}
