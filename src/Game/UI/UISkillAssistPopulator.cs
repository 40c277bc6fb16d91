/*
 * Lists the assisting party members for an AssistBreakdown, one clone per character that has the
 * skill. Each clone gets the character, is set to show that skill, and has its border colored.
 */
using UnityEngine;

namespace Game.UI
{
	public class UISkillAssistPopulator : UIPopulator
	{
		public void Set(AssistBreakdown breakdown, Color borderColor)
		{
			// Populate(0) is called before any clone is activated for this breakdown.
			this.Populate(0);

			int childIndex = 0;
			for (int i = 0; i < breakdown.AssistingCharacters.Count; i++)
			{
				var assistData = breakdown.AssistingCharacters[i];
				if (assistData.Character != null)
				{
					var character = assistData.Character.GetComponent<CharacterStats>();
					// Characters with no CharacterStats or with zero skill are skipped. childIndex
					// only advances for characters that are shown, so the activated clones stay
					// contiguous from 0.
					if (character && character.CalculateSkill(breakdown.Skill) > 0)
					{
						var selection = this.ActivateClone(childIndex++).GetComponent<UISelectionParent>();
						selection.SelectedObject = character;

						var getter = selection.GetComponentInChildren<UICharacterStatGetter>();
						getter.Stat = UICharacterStatGetter.Style.Skill;
						getter.Skill.Assign(breakdown.Skill);

						// The border is the child named "Border" and is optional; clones without
						// one keep their color.
						var border = ComponentUtils.GetComponent<UIWidget>(selection.transform.Find("Border"));
						if (border)
						{
							border.color = borderColor;
						}
					}
				}
			}
		}
	}
}
