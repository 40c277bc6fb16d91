/*
 * Shows a string-table entry on the text component of its object, in the given gender, and shows
 * it again when the game's language changes. A FormatString, when set, wraps the entry ({0}).
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class DatabaseStringLabel : OnyxBehavior
	{
		public DatabaseString DatabaseString = new DatabaseString();
		public Gender Gender = Gender.Neuter;
		[Tooltip("Wraps the entry's text; {0} stands for it. Empty shows the entry as it is.")]
		public string FormatString = string.Empty;

		private TMP_Text m_text;

		public TMP_Text Text
		{
			get
			{
				if (m_text == null)
					m_text = GetComponent<TMP_Text>();
				return m_text;
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			StringTableManager.OnLanguageChanged += OnLanguageChanged;
			RefreshText();
		}

		protected override void OnyxDisable()
		{
			StringTableManager.OnLanguageChanged -= OnLanguageChanged;
			base.OnyxDisable();
		}

		private void OnLanguageChanged(Language language)
		{
			RefreshText();
		}

		public void SetString(StringTableType table, int id)
		{
			SetString(table, id, Gender.Neuter);
		}

		public void SetString(StringTableType table, int id, Gender gender)
		{
			DatabaseString = new DatabaseString(table, id);
			Gender = gender;
			RefreshText();
		}

		public void SetString(DatabaseString databaseString, Gender gender)
		{
			DatabaseString = databaseString ?? new DatabaseString();
			Gender = gender;
			RefreshText();
		}

		/// Shows nothing until a string is set again.
		public void Clear()
		{
			DatabaseString = new DatabaseString();
			FormatString = string.Empty;
			RefreshText();
		}

		public void RefreshText()
		{
			if (Text == null)
				return;
			string text = DatabaseString != null ? DatabaseString.GetText(Gender) : string.Empty;
			Text.text = string.IsNullOrEmpty(FormatString) ? text : string.Format(FormatString, text);
		}
	}
}
