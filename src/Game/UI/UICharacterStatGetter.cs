/*
 * Shows one number of the selected character on the label of its object: a skill's value or the
 * armor rating against a damage type.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterStatGetter : UIParentSelectorListener<CharacterStats>
	{
		public enum Style
		{
			Skill,
			ArmorRating
		}

		public Style Stat = Style.Skill;
		public SkillGameDataReference Skill = new SkillGameDataReference();
		public DamageType Damage = DamageType.None;

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);
			Refresh(selection);
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			if (ParentSelector != null)
				Refresh(ParentSelector.SelectedObject);
		}

		private void Refresh(CharacterStats character)
		{
			TMP_Text label = GetComponent<TMP_Text>();
			if (label == null)
				return;
			if (character == null)
			{
				label.text = string.Empty;
				return;
			}
			label.text = Stat == Style.Skill
				? (Skill.Data != null ? character.CalculateSkill(Skill.Data).ToString() : string.Empty)
				: Mathf.RoundToInt(character.CalculateArmorRating(Damage)).ToString();
		}
	}
}
