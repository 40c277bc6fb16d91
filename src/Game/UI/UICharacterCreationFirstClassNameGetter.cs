/*
 * Sets the sibling TextMeshPro label to the first selected class's display name when enabled,
 * optionally appending that class's subclass and prefixing a tinted class icon; with no first
 * class selected, the label is emptied.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	[ClassTooltip("Fills the attached Label with the name of the selected character's first class.")]
	[RequireComponent(typeof(TMPro.TextMeshPro))]
	public class UICharacterCreationFirstClassNameGetter : UICharacterCreationElement
	{
		private TMPro.TextMeshPro m_tmProlabel;
		/// <summary>
		/// Looks up the component on first use and caches it.
		/// </summary>
		private TMPro.TextMeshPro m_label
		{
			get
			{
				if (!m_tmProlabel)
					m_tmProlabel = GetComponent<TMPro.TextMeshPro>();
				return m_tmProlabel;
			}
		}
		public bool IncludeIcon;
		public bool IncludeSubclass;
		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			if (m_character.ClassSelections.Length > 0 && !m_character.ClassSelections[0].IsNullOrEmpty())
			{
				m_label.text = m_character.ClassSelections[0].GetDisplayName();
				if (IncludeSubclass)
				{
					// Only the first subclass whose ForClass matches the first class is appended,
					// and only through the formatted string-table entry.
					for (int i = 0; i < m_character.SubclassSelections.Count; i++)
					{
						if (m_character.SubclassSelections[i].ForClass.Equals(m_character.ClassSelections[0]))
						{
							m_label.text += GuiStringTable.Format(1731, m_character.SubclassSelections[i].GetDisplayName());
							break;
						}
					}
				}
				// Runs after the subclass step, so the icon tag leads the whole text.
				if (IncludeIcon)
					m_label.text = TextTagging.CreateTintedSpriteTag(m_character.ClassSelections[0].GetSpriteIcon().SpriteName) + m_label.text;
			}
			else
				m_label.text = string.Empty;
		}
	}
}
