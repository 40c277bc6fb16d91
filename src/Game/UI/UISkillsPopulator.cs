/*
 * Creates one clone per skill, filtered by active or passive kind. When m_omitIfZero is set, it
 * also keeps only the skills where the selected character has a nonzero value. The list is built
 * on start and rebuilt on selection changes only in that omit mode.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A populator that spawns a prefab for each skill.
	/// </summary>
	[ClassTooltip("Populates the specified child for each skill in the game.")]
	public class UISkillsPopulator : UIParentSelectorListenerPopulator<CharacterStats>
	{
		/// <summary>
		/// If set, only the skills that the selected character has will be included.
		/// </summary>
		[SerializeField]
		[Tooltip("If set, only skills that the selected character actually has will be included.")]
		private bool m_omitIfZero;

		[SerializeField]
		public bool m_includeActive = true;

		[SerializeField]
		public bool m_includePassive = true;

		/// <inheritdoc/>
		protected override void OnyxStart()
		{
			base.OnyxStart();
			Repopulate();
		}

		/// <inheritdoc/>
		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);

			if (m_omitIfZero)
			{
				// Without the omit filter the list does not depend on the character, so it is not
				// rebuilt.
				Repopulate();
			}
		}

		private void Repopulate()
		{
			var allSkills = CustomGameDataLookup.GetAllSkills();
			Populate(0);

			foreach (var skill in allSkills)
			{
				// Clearing both include flags produces no clones.
				if ((skill.ActiveSkill && m_includeActive)
					|| (!skill.ActiveSkill && m_includePassive))
				{
					// With no parent selector the omit filter is skipped, and every skill of the
					// included kinds appears.
					if (m_omitIfZero && ParentSelector != null)
					{
						// With no selected character, every skill is omitted.
						if (ParentSelector.SelectedObject == null || ParentSelector.SelectedObject.CalculateSkill(skill) == 0)
						{
							continue;
						}
					}

					var clone = ActivateClone<ISelectAnObjectMutable<SkillGameData>>();
					clone.SelectedObject = skill;
					clone.gameObject.name = clone.SelectedObject.GetDisplayName();
				}
			}
		}
	}
}
