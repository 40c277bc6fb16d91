/*
 * Base for widgets that mirror a parent inventory grid slot. On awake and enable it finds the
 * nearest UIInventoryBaseGridItem above itself and ties Reload to that slot's reload event. It
 * then calls Reload at once, passing null when no slot is found.
 */
using Onyx;

namespace Game.UI
{
	public abstract class UIInventoryGridItemDependentBehavior : OnyxBehavior, IParentDependentBehaviour
	{
		public UIInventoryBaseGridItem ParentGridItem { get; protected set; }

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			FindParent();
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			FindParent();
		}

		protected override void OnyxDestroy()
		{
			if ((bool)ParentGridItem)
			{
				ParentGridItem.OnItemReload.Unsubscribe(Reload);
			}
			base.OnyxDestroy();
		}

		public virtual void FindParent()
		{
			// The old subscription is dropped first, so repeated lookups never stack handlers on
			// the same slot.
			if ((bool)ParentGridItem)
			{
				ParentGridItem.OnItemReload.Unsubscribe(Reload);
			}
			ParentGridItem = GetComponentInParent<UIInventoryBaseGridItem>();
			if ((bool)ParentGridItem)
			{
				ParentGridItem.OnItemReload.Subscribe(Reload);
			}
			Reload(ParentGridItem);
		}

		protected virtual void Reload(UIInventoryBaseGridItem gridItem)
		{
		}
	}
}
