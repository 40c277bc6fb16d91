/*
 * Disables the button on its object while the player drags an item, so a drop over it isn't
 * taken as a click.
 */
using Onyx;

namespace Game.UI
{
	public class UIDisableButtonWhileItemHeld : OnyxBehavior
	{
		private bool m_disabled;

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			UIIsButton button = GetComponent<UIIsButton>();
			bool dragging = UIGlobalInventory.Instance != null && UIGlobalInventory.Instance.IsDraggingItem;
			if (button == null || dragging == m_disabled)
				return;
			m_disabled = dragging;
			button.SetEnabled(!dragging);
		}
	}
}
