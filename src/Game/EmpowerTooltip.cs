/*
 * Builds the tooltip text for a character's empower resource. It reports the empower points left
 * for the encounter, read from the summoner when the character is a summon, marks an empty pool in
 * red, and adds a tactical-mode line. It then appends the shared empower glossary entry's own
 * tooltip. The name and icon come from that same glossary entry.
 */
using Onyx;
using Game.GameData;
using UnityEngine;
using System.Text;

namespace Game
{
	public struct EmpowerTooltip : IAbilityTooltipContent, IDisplayName, IIcon
	{
		/// <summary>
		/// The character the tooltip is about. GetTooltipContent may read points from this
		/// character's summoner instead.
		/// </summary>
		public readonly CharacterStats Character;

		public EmpowerTooltip(CharacterStats character)
		{
			Character = character;
		}

		/// <summary>
		/// IDisplayName
		/// </summary>
		public string GetName(Gender gender)
		{
			return GlobalReferencesGameData.Instance.EmpowerGlossaryEntry.GetName(gender);
		}

		/// <summary>
		/// IIcon
		/// </summary>
		public SpriteKey GetSpriteIcon()
		{
			return GlobalReferencesGameData.Instance.EmpowerGlossaryEntry.GetSpriteIcon();
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			StringBuilder text = new StringBuilder();

			// Summons draw on their summoner's empower pool. When no summoner's CharacterStats is
			// found, the fallback below reads Character itself.
			CharacterStats character = ComponentUtils.GetComponent<CharacterStats>(SummonedCharacter.FindSummoner(Character.gameObject));

			// Handle summoned characters.
			if (character == null)
			{
				character = Character;
			}

			string empowerPointsText;

			// The count is split into two cases. With 1 of 3 points left, both numbers go through
			// format 451. With 3 of 3 left, only the maximum, 3, is shown. The result of either
			// case is then wrapped by format 449.
			if (character.EmpowerPointsForEncounter < character.MaxEmpowerPointsPerEncounter)
			{
				empowerPointsText = GuiStringTable.Format(451, character.EmpowerPointsForEncounter, character.MaxEmpowerPointsPerEncounter);
			}
			else
			{
				empowerPointsText = character.MaxEmpowerPointsPerEncounter.ToStringObfuscate();
			}

			empowerPointsText = GuiStringTable.Format(449, empowerPointsText);

			// Colours the line red at zero points or fewer, so a spent pool stands out.
			if (character.EmpowerPointsForEncounter <= 0)
			{
				empowerPointsText = TextTagging.ColorizeText(empowerPointsText, Color.red);
			}

			text.AppendLine(empowerPointsText);

			// The extra property line appears only while tactical mode is on.
			if (TacticalModeManager.IsTacticalModeEnabled)
			{
				text.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(5174), StatBlockUtils.StringKeyColors.Default, GuiStringTable.GetText(5175)));
			}

			// The blank line separates the point summary from the glossary description that
			// follows.
			text.AppendLine();

			text.AppendLine(GlobalReferencesGameData.Instance.EmpowerGlossaryEntry.GetTooltipContent(owner, advancedMode));

			return text.ToString();
		}
	}
}
