/*
 * Shows the ability tooltip for its content while the pointer rests on this object (the UI
 * camera's OnTooltip message), and hides it when the pointer leaves or the object is disabled.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UITooltipContentTrigger : OnyxBehavior
	{
		[Tooltip("The widget the tooltip opens beside; defaults to a widget on this object.")]
		public UIWidget Anchor;

		private bool m_showing;

		public IAbilityTooltipContent Tooltippable { get; private set; }

		public void SetTooltipContent(IAbilityTooltipContent content)
		{
			Tooltippable = content;
			if (m_showing)
				Show();
		}

		private void Show()
		{
			UIWidget anchor = Anchor ? Anchor : GetComponent<UIWidget>();
			if (Tooltippable == null)
				return;
			m_showing = true;
			if (anchor)
				UIAbilityTooltip.GlobalShow(anchor, Tooltippable);
			else
				UIAbilityTooltip.GlobalShow(gameObject, Tooltippable);
		}

		private void OnTooltip(bool show)
		{
			if (show)
				Show();
			else if (m_showing)
			{
				m_showing = false;
				UIAbilityTooltip.GlobalHide();
			}
		}

		protected override void OnyxDisable()
		{
			OnTooltip(false);
			base.OnyxDisable();
		}
	}
}
