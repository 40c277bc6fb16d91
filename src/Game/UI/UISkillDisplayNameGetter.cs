using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A wrapper component for an IDisplayNameString to modify the parent output 
	/// </summary>
	[ClassTooltip("Displays the Display Name of the selected Skill.")]
	[RequireComponent(typeof(DatabaseStringLabel))]
	public class UISkillDisplayNameGetter : UIParentSelectorListener<SkillGameData>
	{
		private DatabaseStringLabel m_label;

		/// <inheritdoc/>
		protected override void NotifySelectionChanged(SkillGameData selection)
		{
			base.NotifySelectionChanged(selection);

			if (m_label == null)
			{
				m_label = gameObject.GetOrAddComponent<DatabaseStringLabel>();
			}

			m_label.SetString(selection.SkillComponent.DisplayNameStringTable, selection.DisplayName);
		}
	}
}
