/*
 * Named IDs of entries in the GUI string table (game\gui), for GuiStringTable.GetText/Format and
 * StatBreakdown. The callers name these entries under several names (GuiDataStringIds,
 * GuiDisplayString, GuiTextMsgId, GuiString, StaticString, StringTableId, Gui, GuiStringTable.GUI,
 * .GuiString, .Entry, .ConsoleMessageTable); they all point here. Each comment gives what the caller
 * fills into the entry's {n} slots. "None" is the table's own entry 343 (see GuiStringTable); the
 * other entries sit in a block of their own from 10000 on.
 */
namespace Game
{
	public static class GuiStrings
	{
		// character sheet and stat breakdowns
		public const int Damage = 10000;
		public const int Accuracy = 10001;
		public const int Penetration = 10002;
		public const int Health = 10003;
		public const int Initiative = 10004;
		public const int RadiusMeters = 10005;
		public const int BackStabRange = 10006;
		public const int Action_Assist_Check = 10007;
		public const int GuiNone = 343;
		public const int GuiChantModifiers = 10008;
		public const int ChantDelay = 10009; // {0} delay
		public const int GuiCharacterClassType = 10010;
		public const int MulticlassDisableSkillsDescription = 10011;
		public const int SBDuration = 10012; // {0} time left

		// ability mods
		public const int TargetStatButtonAbilityAdditionalUseTraitBonus = 10020; // {0} bonus
		public const int StatDetailsAccuracyBonusToCharAccuracy = 10021; // {0} bonus
		public const int StatDetailsAbilityWoundThresholdAdjustment = 10022; // {0} bonus
		public const int TooltipStatusMinimizeDamageCaused = 10023; // {0} percent
		public const int PercentDamageSuffix = 10024; // {0} bonus
		public const int TargetStatButtonAbilityAttackSpeedBonusFlavor = 10025; // {0} percent

		// status effect attack filters
		public const int ABILITY = 10030;
		public const int ABILITY_FILTER_CHECK_DISTANCE_FORMAT = 10031; // {0} operator, {1} distance
		public const int ABILITY_FILTER_CHECK_HEALTH_FORMAT = 10032; // {0} operator, {1} percent
		public const int ANY_ATTACK = 10033;
		public const int ATTACK_ON_TARGET_SPACED = 10034; // {0} target, {1} keywords
		public const int CHECK_ON_TARGET_NAME_OF_FORMAT = 10035; // {0} target description
		public const int DISENGAGEMENT = 10036;
		public const int EMPOWERED = 10037;
		public const int KITH = 10038;
		public const int MELEE = 10039;
		public const int NONPROFICIENT_WEAPON = 10040;
		public const int PREREQUISITE_BY = 10041; // {0} attack, {1} defense
		public const int PROFICIENT_WEAPON = 10042;
		public const int RANGED = 10043;
		public const int SPELL = 10044;
		public const int STATUS_EFFECT_ATTACK_FILTER_1 = 10045; // "or" joiner: {0}, {1}
		public const int STATUS_EFFECT_ATTACK_FILTER_2 = 10046; // "and" joiner: {0}, {1}
		public const int TWO_HANDED_WEAPON = 10047;
		public const int WEAPON = 10048;

		// soulbound items
		public const int SoulbindUnbindRequest = 10060; // {0} bound character, {1} item
		public const int SoulbindRestrictedToPlayer = 10061;
		public const int SoulbindInvalidTarget = 10062; // {0} item, {1} character
		public const int SoulbindNotSupportAnyClass = 10063; // {0} bindable classes
		public const int SoulbindDefaultHeader = 10064;
		public const int SoulbindSelectClassPrompt = 10065; // {0} item, {1} character
		public const int SoulbindConfirmation = 10066; // {0} item, {1} character, {2} class
		public const int SoulboundProgress = 10067; // {0} progress
		public const int ProgressXofY = 10068; // {0} remaining, {1} target
		public const int SoulboundKeywordDamage = 10069;
		public const int SoulboundRequirementsPrefix = 10070; // {0} requirement
		public const int SoulboundRequirementsInitial = 10071;
		public const int SoulboundRequirementsFinal = 10072;
		public const int SoulboundRequirementREffect = 10073; // {0} requirement
		public const int SoulboundRequirementRevive = 10074; // {0} count
		public const int SoulboundRequirementEnemyWith = 10075; // {0} count, {1} keyword, {2} item
		public const int SoulboundRequirementDamageWith = 10076; // {0} amount, {1} keyword, {2} item
		public const int SoulboundRequirementDamageToTargetsWith = 10077; // {0} amount, {1} keyword, {2} item
		public const int SoulboundRequirementDamageOfTypeBy = 10078; // {0} amount, {1} keyword, {2} damage type, {3} item
		public const int SoulboundRequirementDamageOfTypeToTargetsBy = 10079; // as DamageOfTypeBy
		public const int SoulboundRequirementDamageFrom = 10080; // {0} amount, {1} keyword
		public const int SoulboundRequirementDamageOfTypeFrom = 10081; // {0} amount, {1} keyword, {2} damage type

		// party class selection
		public const int ListSeperator = 10090; // {0} name
		public const int Character_Limited = 10091; // {0} "required", {1} names
		public const int Kw_Required = 10092;
		public const int CombinedClassTitle = 10093; // {0} class nouns
		public const int UseTwoNouns = 10094; // {0}, {1} class names

		// ship duels
		public const int ACCURACY = 10100;
		public const int DEFENSE = 10101;
		public const int SHIP_DUEL_ACTION_BASE = 10102; // {0} action effect
		public const int BRACE_FOR_IMPACT_ACTION_TOOLTIP = 10103; // {0} percent
		public const int RAKING_FIRE_BRACKET = 10104;
		public const int SHIP_DAMAGE_GENERIC = 10105; // {0} amount, {1} damage type
		public const int SHIP_ACTION_ON_EVENT_TICK = 10106; // {0} event
		public const int SHIP_ACTION_ON_EVENT_RESOLUTION = 10107; // {0} event

		// combat messages
		public const int CONSOLE_ENGAGEMENT = 10110; // {0} character, {1} enemy
		public const int NOTICE_CHARACTER_BROKE_ENGAGEMENT = 10111;
		public const int Major_SpellFumblesStrings = 10112; // {0} caster, {1} ability

		// shared characters
		public const int CHARACTER_SHEET_SHARE = 10120;
		public const int CHARACTER_SHEET_SHARE_CONFIRM_UPDATE = 10121;
		public const int CHARACTER_SHEET_SHARE_CONFIRM_CREATE = 10122;
		public const int CHARACTER_SHEET_SHARE_FORM = 10123; // {0} level and class
		public const int CHARACTER_SHEET_SHARE_LEVEL = 10124; // {0} ordinal level, {1} class

		// party records (RecordAggregator)
		public const int RecordLine = 10130; // {0} record name, {1} value
		public const int RecordHeldBy = 10131; // {0} value, {1} companion
		public const int PartyRecordNames = 10140; // + RecordAggregator.PartyStat, 13 entries
		public const int PersonalRecordNames = 10160; // + RecordAggregator.PersonalStat, 10 entries
	}
}
