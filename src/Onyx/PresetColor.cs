/*
 * The named colours of the UI palette; UIGlobalColor answers the colour for each.
 */
namespace Onyx
{
	public enum PresetColor
	{
		White,
		Gray,
		Dark,
		DarkDisabled,
		DarkTextForDarkBg,
		Cream,
		Yellow,
		BrownNeutral,
		BrownInactive,
		ParchmentGreenFill,
		Link,
		NegativeText,
		MiscomponentText,
		ConsoleSystemMessage,
		SuppressedEffect,
		HostileEffect,
		HostileSuppressedEffect,
		SkillAssist,
		Concentration,
		Money,
		Currency,
		Debit,
		Rations,
		Water,
	}
}
