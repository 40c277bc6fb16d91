/*
 * One entry of a UIDropdownMenu's open list: it shows its content object's text and, when clicked,
 * makes it the menu's selection. Subclasses react to the content (NotifyContentChanged) or to
 * hovering it.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIDropdownItem : OnyxBehavior
	{
		public TMP_Text Label;

		protected object m_content;

		public UIDropdownMenu Owner { get; set; }

		public void SetContent(object content, string text)
		{
			m_content = content;
			if (Label == null)
				Label = GetComponentInChildren<TMP_Text>(true);
			if (Label)
				Label.text = text;
			NotifyContentChanged();
		}

		public virtual void NotifyContentChanged()
		{
		}

		private void OnClick()
		{
			if (Owner)
				Owner.Select(m_content);
		}
	}
}
