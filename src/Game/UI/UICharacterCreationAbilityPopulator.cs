/*
 * Acts as a populator that another component fills with ability rows, using its category and
 * filter flags to decide which abilities qualify. Setting CharacterClass also retitles an optional
 * label from the class progression table's category name. If the table has no valid name, the
 * label falls back to a fixed Gui string.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilityPopulator : UIPopulator
	{
		[SerializeField]
		TMPro.TextMeshPro m_label = default(TMPro.TextMeshPro);

		/// <summary>
		/// ProgressionCategory can hold several flags. RefreshLabel checks Custom1 before General,
		/// so a value carrying both shows the Custom1 name.
		/// </summary>
		[Header("Options")]
		[EnumFlags]
		public ProgressionCategoryFlag ProgressionCategory;
		public bool AutoGrantsOnly;
		public bool SubclassAbilitiesOnly;
		public bool IgnoreVisibility;
		/// <summary>
		/// The three Exclude flags default to on, so a new populator hides auto-grants, passives
		/// and subclass abilities during validation unless they are cleared.
		/// </summary>
		public bool ExcludeAutoGrants = true;
		public bool ExcludePassives = true;
		public bool ExcludeSubclassAbilities = true;

		private CharacterClassGameData m_characterClass = CharacterClassGameData.Empty;

		public CharacterClassGameData CharacterClass
		{
			get { return m_characterClass; }
			set
			{
				m_characterClass = value;
				// The label is refreshed on every assignment, even when the same class is set
				// again.
				RefreshLabel();
			}
		}

		/// <summary>
		/// Does nothing unless the label is bound, has a DatabaseStringLabel, and the category
		/// includes Custom1 or General.
		/// </summary>
		private void RefreshLabel()
		{
			ClassProgressionTableGameData table = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(CharacterClass);

			// Hacky override to allow specific case names to sometimes be displayed
			if (ProgressionCategory.Has(ProgressionCategoryFlag.Custom1) && m_label)
			{
				DatabaseStringLabel dsl = m_label.GetComponent<DatabaseStringLabel>();
				if (dsl != null)
				{
					DatabaseString name = table.GetCategoryNameId(ProgressionCategoryFlag.Custom1);
					if (name.IsValidString)
					{
						dsl.DatabaseString = name;
						dsl.RefreshText();
					}
					else
					{
						// Default to General
						dsl.DatabaseString.StringTable = StringTableType.Gui;
						dsl.DatabaseString.StringID = 365;
						dsl.RefreshText();
					}
				}
			}
			// Handle further specific cases ahead of time
			else if (ProgressionCategory.Has(ProgressionCategoryFlag.General) && m_label)
			{
				DatabaseStringLabel dsl = m_label.GetComponent<DatabaseStringLabel>();
				if (dsl != null)
				{
					DatabaseString name = table.GetCategoryNameId(ProgressionCategoryFlag.General);
					if (name.IsValidString)
					{
						dsl.DatabaseString = name;
						dsl.RefreshText();
					}
					else
					{
						// Default to General
						dsl.DatabaseString.StringTable = StringTableType.Gui;
						dsl.DatabaseString.StringID = 365;
						dsl.RefreshText();
					}
				}
			}
		}
	}
}
