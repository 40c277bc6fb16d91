/*
 * Text that opens with a large capital letter (a drop cap): the first letter goes to CapitalLabel
 * and the rest to TextLabel, whose margin shaper flows the lines around the capital. LowerLabel
 * takes the capital's place when the text has no letter to raise. SetPreset sizes both parts.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICapitularLabel : OnyxBehavior
	{
		public TextMeshPro CapitalLabel;
		public TextMeshPro LowerLabel;
		public TextMeshPro TextLabel;

		private string m_text = string.Empty;

		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value ?? string.Empty;
				int first = 0;
				while (first < m_text.Length && char.IsWhiteSpace(m_text[first]))
					++first;
				bool capital = first < m_text.Length && char.IsLetter(m_text[first]) && CapitalLabel;
				if (CapitalLabel)
				{
					CapitalLabel.text = capital ? m_text.Substring(first, 1) : string.Empty;
					CapitalLabel.gameObject.SetActive(capital);
				}
				if (LowerLabel)
					LowerLabel.gameObject.SetActive(!capital);
				if (TextLabel)
					TextLabel.text = capital ? m_text.Substring(first + 1) : m_text;
			}
		}

		public void SetPreset(UIDynamicFontSize.FontPreset capitalPreset, UIDynamicFontSize.FontPreset textPreset)
		{
			SetPreset(CapitalLabel, capitalPreset);
			SetPreset(TextLabel, textPreset);
		}

		private static void SetPreset(Component label, UIDynamicFontSize.FontPreset preset)
		{
			if (label == null)
				return;
			label.gameObject.GetOrAddComponent<UIDynamicFontSize>().SetPreset(preset);
		}
	}
}
