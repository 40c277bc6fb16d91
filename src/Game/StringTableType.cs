/*
 * The game's string tables. Each value names one table file under the localized text folder;
 * StringTableManager maps a value to Text/Game/<name in lower case>.stringtable.
 */
namespace Game
{
	public enum StringTableType
	{
		Gui,
		Abilities,
		Achievements,
		Afflictions,
		AreaNotifications,
		Backstory,
		Characters,
		CompanionReactions,
		CompanionTopics,
		CustomAI,
		Cyclopedia,
		Factions,
		Interactables,
		ItemMods,
		Items,
		LoadingTips,
		Maps,
		NewGameBonuses,
		PointsOfInterest,
		Recipes,
		ShipDuel,
		StatusEffects,
		Tooltips,
		Tutorial,
	}
}
