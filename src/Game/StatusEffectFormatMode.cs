/*
 * Contexts for formatting effect text, with Default as the zero value.
 */
namespace Game
{
	public enum StatusEffectFormatMode
	{
		Default,
		CharacterSheet,
		TalentModification,
		InspectWindow,
		CombatLog,
		PartyBar,
		RestWindow,
		Tooltip,
		Table,
		StringEffect
	}
}
