/*
 * Fills a text label by formatting the current character through the character format provider.
 * The format string comes from a database string or a hard-coded one. The label is refreshed on
 * enable and on every character reload, and it is cleared when there is no character.
 */
namespace Game.UI
{
	using UnityEngine;
	using TMPro;

	[ClassTooltip("Populates the attached label with text formatted by the specified format string.")]
	[RequireComponent(typeof(TextMeshPro))]
	public class UICharacterStringGetter : UIParentCharacterSelectorListener
	{
		TextMeshPro m_label;

		[Tooltip("Hard-coded string to use a format string.")]
		public string HardFormatString;

		[Tooltip("Database string to use as a format string. Overrides Hard Format String.")]
		public DatabaseString FormatString = new DatabaseString(StringTableType.Gui, -1);

		protected override void OnyxEnable()
		{
			// Reloading here refreshes the label each time the object becomes enabled, not only
			// when the character changes.
			base.OnyxEnable();
			ReloadCharacter();
		}

		protected override void ReloadCharacter()
		{
			base.ReloadCharacter();

			//look for attached label
			if(m_label == null)
			{
				m_label = GetComponent<TextMeshPro>();
			}

			if(CharacterObject == null)
			{
				m_label.text = string.Empty;
			}
			else
			{
				m_label.text = Onyx.StringUtility.Format(CharacterFormatProvider.Instance, GetFormatString(), CharacterObject);
			}
		}

		string GetFormatString()
		{
			// The database string takes precedence whenever it is valid; otherwise the hard-coded
			// string is used.
			return (FormatString.IsValidString) ? FormatString.GetText() : HardFormatString;
		}
	}
}
