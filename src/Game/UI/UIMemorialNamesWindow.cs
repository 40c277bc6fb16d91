/*
 * The list of names on a memorial; choosing a name shows its inscription.
 */
using System.Collections.Generic;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Keeps the memorial entries as name and description pairs in the order they were added.
	/// NamesLabel lists every name, one per line, and DescriptionLabel shows the selected entry's
	/// description. Clear empties the entries, the selection and both labels.
	/// </summary>
	public class UIMemorialNamesWindow : OnyxBehavior
	{
		public TMP_Text NamesLabel;
		public TMP_Text DescriptionLabel;

		private readonly List<KeyValuePair<string, string>> m_entries = new List<KeyValuePair<string, string>>();

		public int Selected { get; private set; } = -1;

		public void AddMemorialName(string name, string description)
		{
			m_entries.Add(new KeyValuePair<string, string>(name, description));
			if (NamesLabel)
				NamesLabel.text = string.Join("\n", m_entries.ConvertAll(e => e.Key));
		}

		public void SelectEntry(int index)
		{
			// Any index outside the list becomes -1 and blanks the description. For example,
			// SelectEntry(2) with two entries does this.
			Selected = index >= 0 && index < m_entries.Count ? index : -1;
			if (DescriptionLabel)
				DescriptionLabel.text = Selected >= 0 ? m_entries[Selected].Value : string.Empty;
		}

		public void Clear()
		{
			m_entries.Clear();
			Selected = -1;
			if (NamesLabel) NamesLabel.text = string.Empty;
			if (DescriptionLabel) DescriptionLabel.text = string.Empty;
		}
	}
}
