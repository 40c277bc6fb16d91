/*
 * Shows the ability tooltip for its content (or, for other content, its text) while the pointer rests on this object (the UI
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

		public object Tooltippable { get; private set; }

		public void SetTooltipContent(object content)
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
			IAbilityTooltipContent content = Tooltippable as IAbilityTooltipContent;
			if (content == null)
				UIActionBarTooltip.GlobalShow(anchor, Tooltippable.ToString());
			else if (anchor)
				UIAbilityTooltip.GlobalShow(anchor, content);
			else
				UIAbilityTooltip.GlobalShow(gameObject, content);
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
