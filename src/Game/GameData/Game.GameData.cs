/*
 * Enumerations naming the game's UI windows, world map audio events, encounter sizes, transit
 * modes and zones. Multiword members carry a Description attribute with a spaced label, such as
 * "Area Map" for AreaMap. Single-word members have no attribute. No member sets an explicit value,
 * so each enum numbers its members from zero in declaration order.
 */
using System;
using System.ComponentModel;
namespace Game.GameData
{
	/// <summary>
	/// Values follow declaration order, so AreaMap is 0 and ChantEditor is 1. Inserting a member
	/// shifts every later number. Existing numbers stay the same only when new windows are appended
	/// after Enchanting.
	/// </summary>
	public enum WindowType
	{
		[Description("Area Map")]
		AreaMap,
		[Description("Chant Editor")]
		ChantEditor,
		[Description("Character Creation")]
		CharacterCreation,
		[Description("Character Sheet")]
		CharacterSheet,
		Conversation,
		Crafting,
		Death,
		[Description("End Game Slides")]
		EndGameSlides,
		Formations,
		Grimoire,
		Interstitial,
		Inventory,
		[Description("Items Popup")]
		ItemsPopup,
		Journal,
		Loot,
		Map,
		[Description("Memorial Manager")]
		MemorialManager,
		Options,
		[Description("Party Management")]
		PartyManagement,
		[Description("Rest Box")]
		RestBox,
		[Description("Save Load")]
		SaveLoad,
		Store,
		Stronghold,
		[Description("Stronghold Companion Picker")]
		StrongholdCompanionPicker,
		[Description("Stash Popup")]
		StashPopup,
		[Description("Character Customizer")]
		CharacterCustomizer,
		General,
		[Description("World Map")]
		WorldMap,
		[Description("World Map Overview")]
		WorldMapOverview,
		Lockpicking,
		[Description("City Map")]
		CityMap,
		[Description("AI Customizer")]
		AICustomizer,
		[Description("Scripted Interaction")]
		ScriptedInteraction,
		[Description("Ship Duel Results")]
		ShipDuelResults,
		[Description("Ship Status")]
		ShipStatus,
		[Description("Character Color Picker")]
		CharacterColorPicker,
		[Description("Message Box")]
		MessageBox,
		Wait,
		[Description("String Prompt Box")]
		StringPromptBox,
		[Description("Legacy History Window")]
		LegacyHistoryWindow,
		[Description("AI Behavior Editor")]
		AIBehaviorEditor,
		[Description("Ship Color Picker")]
		ShipColorPicker,
		[Description("Ability Selection")]
		AbilitySelection,
		[Description("Item Inspect Large")]
		ItemInspectLarge,
		[Description("Item Inspect")]
		ItemInspect,
		[Description("Text Roll")]
		TextRoll,
		Challenges,
		[Description("Arena Selection")]
		ArenaSelection,
		[Description("Arena Results")]
		ArenaResults,
		[Description("Import Adventurer Window")]
		ImportAdventurerWindow,
		Enchanting
	}
	/// <summary>
	/// Each event's Description spells its name out in words, for example "Transition Land To
	/// Water" for TransitionLandToWater.
	/// </summary>
	public enum WorldMapAudioEventType
	{
		[Description("Destination Selected")]
		DestinationSelected,
		[Description("Encounter Triggered General")]
		EncounterTriggeredGeneral,
		[Description("Encounter Triggered Scene Transition")]
		EncounterTriggeredSceneTransition,
		[Description("Encounter Triggered Scripted Interaction")]
		EncounterTriggeredScriptedInteraction,
		[Description("Transition Land To Water")]
		TransitionLandToWater,
		[Description("Transition Water To Land")]
		TransitionWaterToLand
	}
	/// <summary>
	/// Members are ordered by size, Minor = 0 through Major = 2, so numeric comparison between
	/// members follows that order.
	/// </summary>
	public enum WorldMapEncounterType
	{
		Minor,
		Moderate,
		Major
	}
	/// <summary>
	/// None is 0, the default of an unassigned field of this type, so an uninitialized mode reads
	/// as None rather than Walking.
	/// </summary>
	public enum WorldMapTransitMode
	{
		None,
		Walking,
		Sailing
	}
	/// <summary>
	/// Zones whose names join several words carry the spaced name in their Description. One-word
	/// zones such as Dyrford have no attribute.
	/// </summary>
	public enum ZoneType
	{
		Dyrford,
		Tikawara,
		[Description("Poko Kohara")]
		PokoKohara,
		[Description("Vailian District")]
		VailianDistrict,
		[Description("Slums District")]
		SlumsDistrict,
		[Description("Artisans District")]
		ArtisansDistrict,
		[Description("Rauatai District")]
		RauataiDistrict,
		[Description("Temple District")]
		TempleDistrict,
		[Description("Palace District")]
		PalaceDistrict,
		Hasongo,
		[Description("Port Maje")]
		PortMaje,
		[Description("Volcano Mountain")]
		VolcanoMountain,
		Ukaizo,
		[Description("Pirate Fort")]
		PirateFort,
		[Description("Slaver Port")]
		SlaverPort,
		[Description("Rauatai Port")]
		RauataiPort,
		[Description("Wahaki Island")]
		WahakiIsland,
		[Description("Principi Base")]
		PrincipiBase,
		[Description("Uncharted Naga Temple")]
		UnchartedNagaTemple,
		[Description("Uncharted Dungeon")]
		UnchartedDungeon,
		[Description("Ship Graveyard")]
		ShipGraveyard,
		Prologue,
		[Description("Huana Ruins")]
		HuanaRuins,
		[Description("The Beyond")]
		TheBeyond,
		[Description("Uncharted Islands")]
		UnchartedIslands,
		[Description("Iceburg Dungeon")]
		IceburgDungeon,
		[Description("Drowned Barrows")]
		DrownedBarrows,
		[Description("Pyramid Of Woedica")]
		PyramidOfWoedica,
		[Description("Maje_ Beach")]
		Maje_Beach,
		[Description("Engwithan_ Digsite")]
		Engwithan_Digsite
	}
}
