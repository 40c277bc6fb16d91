/*
 * Hides the attached widget and disables its button when the parent slot holds something or is
 * blocked; Invert flips this. For example, an empty, unblocked slot with Invert set is hidden.
 */
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Hides the attached widget when the parent inventory griditem is occupied.")]
	public class UIInventoryGridItemHideWhenOccupied : UIInventoryGridItemDependentBehavior
	{
		public bool Invert;

		private IUIWidget m_widget;

		private UIIsButton m_button;

		private float m_baseAlpha;

		protected override void Reload(UIInventoryBaseGridItem item)
		{
			if (item == null)
			{
				return;
			}
			if (m_widget == null)
			{
				m_widget = GetComponent<IUIWidget>();
				m_button = GetComponent<UIIsButton>();
				m_baseAlpha = m_widget.alpha;
				if (m_baseAlpha == 0f)
				{
					// A starting alpha of zero is stored as 1, so the widget can still reappear.
					m_baseAlpha = 1f;
				}
			}
			bool hidden = !item.IsEmpty || item.Blocked;
			if (Invert)
			{
				hidden = !hidden;
			}
			if ((bool)m_button)
			{
				m_button.SetEnabled(!hidden);
			}
			m_widget.alpha = (hidden ? 0f : m_baseAlpha);
		}
	}
}
