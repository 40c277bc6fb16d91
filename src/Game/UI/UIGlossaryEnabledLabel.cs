/*
 * Turns the glossary terms in the text of its label into links, coloured with LinkColors, except
 * IgnoreTerm (the term the text itself explains). It marks the text again whenever it changes.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIGlossaryEnabledLabel : OnyxBehavior
	{
		public UIGlobalColor.LinkColors LinkColors = new UIGlobalColor.LinkColors();
		public GlossaryEntryGameDataReference IgnoreTerm = new GlossaryEntryGameDataReference();

		private TMP_Text m_label;
		private string m_marked;

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			if (m_label == null)
				m_label = GetComponent<TMP_Text>();
			if (m_label == null || m_label.text == m_marked)
				return;
			m_marked = Glossary.AddUrlTags(m_label.text);
			m_label.text = m_marked;
		}
	}
}
