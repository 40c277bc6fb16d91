// The game's own scenes, which the code loads by name, hold its managers; scenes have no files here, so when the game loads one
// the start builds the manager objects that the code looks up in it (through Instance or FindObjectOfType), with no art and
// nothing placed in a level, and wakes them as the engine wakes a loaded scene. A level scene (one that a map's data names) gets
// only what the code requires of every level: its root object with a RootObjectContainer, the LevelInfo, and the PartySpawner
// start point whose party setup is the DebugPartySetup in data/, and its fog of war drawing. Which scene holds which manager the code does not say; the
// start chooses: the main menu's own managers in "MainMenu"; the global ones on GameState's object of the first scene, which
// "Global" holds when the game loads it; the HUD and window managers in "MasterUI"; the scene-wide design behaviours in
// "DesignGlobal"; the in-game managers in the in-game global prefab (GameUtilities.CreateInGameGlobalPrefabObject).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Scenes
{
	public static void Hook()
	{
		SceneManager.sceneLoaded += (scene, mode) => Build(scene);
	}

	static void Build(Scene scene)
	{
		switch (scene.name)
		{
			case "MainMenu": Wake(scene, MainMenu()); break;
			case "Global": Wake(scene, Make("Global", Global)); break;
			case "MasterUI": Wake(scene, MasterUI()); break;
			case "DesignGlobal": Wake(scene, Make("DesignGlobal", typeof(ConditionalToggleManager))); break;
			default:
				MapGameData map = WorldMap.GetMapData(scene.name);
				if (map != null) Wake(scene, map.IsWorldMap() ? WorldMapScene(scene.name) : Level(scene.name));
				break;
		}
	}

	// The main menu's managers (the menu itself, its news feed and the package popup) and the new-game challenge window that its
	// new-game button shows.
	public static GameObject MainMenu()
	{
		GameObject menu = Make("MainMenu", typeof(UIMainMenuManager), typeof(UINewsManager), typeof(UIPackagePopup));
		Child(menu, Make("UIChallengesManager", typeof(UIChallengesManager)));
		return menu;
	}

	// The global managers that outlive a scene change: with the first scene they sit on GameState's object.
	public static readonly Type[] Global =
	{
		typeof(Persistence), typeof(InstanceID), typeof(ExperienceTable), typeof(AchievementTracker), typeof(PromotionalUnlockTracker),
		typeof(NewGameBonusManager), typeof(GameInput), typeof(GameCursor), typeof(GlobalAudioManager), typeof(GameAudioManager),
		typeof(GameMusicManager), typeof(RichPresenceManager), typeof(ConversationManager),
		typeof(GlobalMusicManager), typeof(IMGUIHelper),
	};

	public static void AddGlobal(GameObject go)
	{
		foreach (Type t in Global) if (!go.GetComponent(t)) Placeholders(go.AddComponent(t));
		Persistence persistence = go.GetComponent<Persistence>();
		persistence.IsGlobalObject = true;
		persistence.IsNativeSceneObject = false;
		// The audio and music managers' serialized settings reference, which the scene file holds: the AudioManagerSettings in data/.
		go.GetComponent<GameAudioManager>().settingsData.ID = new Guid("5b0e2d61-7a3c-4f19-9c2e-1d4a6b8c0e10");
		go.GetComponent<GlobalMusicManager>().settingsData.ID = go.GetComponent<GameAudioManager>().settingsData.ID;
	}

	// The HUD: a UI root holding the in-game UI managers and the windows that commands open. It is kept across scene loads, as
	// InGameUIManager.EnsureHUDIsLoaded keeps the root it finds.
	static GameObject MasterUI()
	{
		GameObject root = Make("MasterUI", typeof(UIRoot), typeof(InGameUIManager), typeof(InGameUILayout), typeof(UIWindowManager),
			typeof(InGameHUD), typeof(UILoadingScreen), typeof(FadeManager), typeof(UIAtlasManager), typeof(UIGlobalColor));
		foreach (Type window in new[] { typeof(UITutorialBox), typeof(UIPartyManager) })
			Child(root, Make(window.Name, window));
		// The HUD's marker prefabs carry the marker that each party member looks up on its copy.
		root.GetComponent<InGameHUD>().DestinationCircle.AddComponent<DestinationCircle>();
		root.GetComponent<InGameHUD>().TargetCircle.AddComponent<TargetCircle>();
		// The party screen's two columns clone a portrait icon, a button, which their template objects carry.
		UIPartyManager party = root.GetComponentInChildren<UIPartyManager>(true);
		foreach (UIPopulator column in new UIPopulator[] { party.Party, party.Roster })
		{
			Placeholders(column.RootPopulatedObject.AddComponent<UIMultiSpriteImageButton>());
			Placeholders(column.RootPopulatedObject.AddComponent<UIPartyManagementIcon>());
			column.RootPopulatedObject.GetComponent<UIPartyManagementIcon>().isRoster = column == party.Roster;
		}
		// The windows and pop-ups that the inventory, crafting, store, achievement, ship duel (whose flee chance reads the sea chase
		// window's visibility), lock (using a locked lock without its key), death and rest jobs reach by Instance.
		foreach (Type window in new[] { typeof(UIInventoryManager), typeof(UILootManager), typeof(UICharacterSheetManager), typeof(UICraftingManager),
			typeof(UIEnchantingManager), typeof(UIStoreManager), typeof(UISaveLoadManager), typeof(UIOptionsManager), typeof(UIAchievementNotification),
			typeof(UIShipPursuitManager), typeof(UILockpickingManager), typeof(UIDeathManager), typeof(UIRestManager), typeof(UIScriptedInteractionManager),
			typeof(UIMovieManager) })
			Child(root, Make(window.Name, window));
		// The ship duel's status window: its accept button's label shows a string, and each of its modes (in ShipStatusMode's order)
		// shows its own contents, the fire and report modes labelling the accept button; and the duel's results window.
		UIShipStatusManager status = Make("UIShipStatusManager", typeof(UIShipStatusManager)).GetComponent<UIShipStatusManager>();
		var accept = (UIMultiSpriteImageButton)typeof(UIShipStatusManager).GetField("m_acceptButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(status);
		Placeholders(accept.TextLabel.gameObject.AddComponent<DatabaseStringLabel>());
		typeof(UIShipStatusManager).GetField("m_modes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(status, Enum.GetValues(typeof(UIShipStatusManager.ShipStatusMode)).Cast<UIShipStatusManager.ShipStatusMode>()
			.Select(mode => new UIShipStatusManager.ModeData { ContentParents = new[] { Child(status.gameObject, new GameObject(mode.ToString())) }, ButtonLabel = new GUIDatabaseString(mode == UIShipStatusManager.ShipStatusMode.ViewStatus ? -1 : 27) }).ToArray());
		Child(root, status.gameObject);
		Child(root, Make("UIShipDuelResultsManager", typeof(UIShipDuelResultsManager)));
		// The tutorial notification panel lays out by the anchor on its object; its grid clones a row that carries the row's part.
		UITutorialNotificationManager tutorials = Child(root, Make("UITutorialNotificationManager", typeof(UIAnchor), typeof(UITutorialNotificationManager))).GetComponent<UITutorialNotificationManager>();
		Placeholders(tutorials.TutorialGrid.RootPopulatedObject.AddComponent<UITutorialNotificationGridItem>());
		// The character creation window: a companion made in it, or a player exported as one, takes the player's placeholder prefab.
		UICharacterCreationManager creation = Make("UICharacterCreationManager", typeof(UICharacterCreationManager)).GetComponent<UICharacterCreationManager>();
		creation.NewCompanionPrefabString = "prefabs/characters/player";
		CharacterCreation(creation);
		Child(root, creation.gameObject);
		// The level-up's ability selection window: its ability tree shows inside its window object; the tree's row populator clones a
		// background row, whose new-level marker carries its tooltip.
		UIAbilitySelectionManager abilities = Make("UIAbilitySelectionManager", typeof(UIAbilitySelectionManager)).GetComponent<UIAbilitySelectionManager>();
		abilities.AbilityTree.transform.SetParent(abilities.Window.transform, false);
		GameObject row = abilities.AbilityTree.GetComponentInChildren<UICharacterCreationAbilityTreeRowPopulator>(true).RootPopulatedObject;
		Placeholders(row.AddComponent<UICharacterCreationAbilityTreeBackgroundRow>());
		Placeholders(row.transform.Find("m_newPowerLevel").gameObject.AddComponent<UIActionBarTooltipTrigger>());
		Child(root, abilities.gameObject);
		// The HUD's party portraits, one for each member the party fields, each with its level-up button.
		UIPartyPortraitBar portraits = Child(root, Make("UIPartyPortraitBar", typeof(UIPartyPortraitBar))).GetComponent<UIPartyPortraitBar>();
		for (int i = 0; i < PartyManager.MaxEffectivePrimaryPartyMembers; ++i)
			portraits.Portraits.Add(Child(portraits.gameObject, Make("UIPartyPortrait" + i, typeof(UIPartyPortrait))).GetComponent<UIPartyPortrait>());
		// The conversation window, the bark strings and the UI camera that the conversation's response list reads.
		Conversations(root);
		// The store window's grids of the pending purchase and sale, and its inn page's row template, a row with its rent button.
		UIStoreManager store = root.GetComponentInChildren<UIStoreManager>(true);
		store.StorePage.ToBuyGrid = Child(store.gameObject, Make("ToBuyGrid", typeof(UIInventoryItemGrid))).GetComponent<UIInventoryItemGrid>();
		store.StorePage.ToSellGrid = Child(store.gameObject, Make("ToSellGrid", typeof(UIInventoryItemGrid))).GetComponent<UIInventoryItemGrid>();
		Placeholders(store.InnPage.RootPopulatedObject.AddComponent<UIStoreInnRow>());
		// The rest window's sort headers carry the keys it sorts on.
		UIColumnSortGroup restSort = root.GetComponentInChildren<UIRestManager>(true).SortHeaders;
		restSort.DefaultSortHeader.Key = "Name";
		Child(restSort.gameObject, Make("Value", typeof(UIColumnSortHeader))).GetComponent<UIColumnSortHeader>().Key = "Value";
		// The scripted interaction's picture and cross-fader are driven by a tween on their own objects.
		UIInteractionManager interaction = root.GetComponentInChildren<UIScriptedInteractionManager>(true).InteractionManager;
		foreach (Component tweened in new Component[] { interaction.InteractionIllustration, interaction.CrossFader }) tweened.gameObject.AddComponent<TweenValue>();
		// Its answers are listed as the conversation window's are, its picture laid out by a stretch and an anchor and its text by a stretch, its party selection
		// lists portraits, and its text is placed by a text location for each layout.
		UIScriptedInteractionManager scripted = root.GetComponentInChildren<UIScriptedInteractionManager>(true);
		Answers(scripted.Responses, Child(scripted.gameObject, Make("DragPanel", typeof(UIDraggablePanel))));
		foreach (Type layout in new[] { typeof(UIStretch), typeof(UIAnchor) }) Placeholders(interaction.InteractionIllustration.gameObject.AddComponent(layout));
		Placeholders(interaction.ContentSize.gameObject.AddComponent<UIStretch>());
		UIScriptedInteractionPartyPortrait portrait = interaction.SelectionPopulator.RootPopulatedObject.AddComponent<UIScriptedInteractionPartyPortrait>();
		Placeholders(portrait);
		Placeholders(portrait.Frame.gameObject.AddComponent<UIImageButtonRevised>());
		foreach (Type part in new[] { typeof(UISprite), typeof(UIActionBarTooltipTrigger) }) Placeholders(portrait.StatusIcon.gameObject.AddComponent(part));
		portrait.Portrait.material = new Material((Shader)null);
		// Its ability selector lists the member's abilities as icons.
		Placeholders(portrait.AbilitySelector.RootPopulatedObject.AddComponent<UIIconDisplay>());
		// Its results' text types itself out.
		Placeholders(scripted.Results.GetComponentInChildren<TMPro.TMP_Text>(true).gameObject.AddComponent<TypewriterText>());
		// Its contents wake when the window first shows, its portraits with the party members they show; the portraits sit in the
		// party selection row, hidden until the window's style shows it (a standard interaction, not a ship duel).
		interaction.SelectionPopulator.ParentObject.transform.SetParent(interaction.PartySelectionParent.transform, false);
		interaction.PartySelectionParent.SetActive(false);
		interaction.transform.SetParent(scripted.Window.transform, false);
		foreach (ScriptedInteractionTextStyle style in Enum.GetValues(typeof(ScriptedInteractionTextStyle)).Cast<ScriptedInteractionTextStyle>().Where(style => style != ScriptedInteractionTextStyle.Count))
			Child(interaction.gameObject, Make(style.ToString(), typeof(UIContainer), typeof(UIScriptedInteractionTextLocation))).GetComponent<UIScriptedInteractionTextLocation>().Style = style;
		// The HUD's managers that the game hands work to: combat tooltips, popcorn text over characters (a text with its label is
		// the pool's template), retargeting markers (a template marker), the narrator's barks, the watched conversation's borders,
		// the layout pass, a check's result in a scripted interaction, ship resource notices (a grid of notices), and the casting aids
		// on the ground that the markers and the player's aiming draw.
		foreach (Type manager in new[] { typeof(UICombatTooltipManager), typeof(UIPopcornTextManager), typeof(UIRetargetingManager), typeof(UIDisembodiedBark),
			typeof(UIConversationWatcherMovie), typeof(UILayoutManager), typeof(UIScriptedInteractionSuccessNotification), typeof(UIShipResourceNotificationManager),
			typeof(GUICastingManager) })
			Child(root, Make(manager.Name, manager));
		Placeholders(root.GetComponentInChildren<UIPopcornTextManager>(true).HealthStringPrefab.AddComponent<UIPopcornText>());
		// The template marker's icon, which shows the targeted ability.
		UIRetargetingElement marker = root.GetComponentInChildren<UIRetargetingElement>(true);
		typeof(UIRetargetingElement).GetField("m_iconSprites", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(marker, new[] { Child(marker.gameObject, Make("Icon", typeof(UISprite))).GetComponent<UISprite>() });
		UIShipResourceNotificationManager shipNotices = root.GetComponentInChildren<UIShipResourceNotificationManager>(true);
		shipNotices.ParentObject.AddComponent<UIGrid>();
		Placeholders(shipNotices.RootPopulatedObject.AddComponent<UIShipResourceNotification>());
		shipNotices.RootPopulatedObject.AddComponent<TweenValue>();
		ActionBar(root);
		AbilityBar(root);
		GameState.PersistAcrossSceneLoadsUntracked(root);
		return root;
	}

	// The HUD's action bar: a button (UIActionBarOnClick on a multi-sprite button, whose sprite the alerts flash) for each action,
	// its hotkey the control of that action; the speed and stealth keys are read by the time controller and the player, so those
	// buttons only name theirs. Beside it the windows that its buttons open (the journal's rows carry the quest indicators), the
	// formation row (closed), the keeper of the dragged item that the rest window's crafting button reads, the area map's button
	// that loads the world map, and the world map's overview with its world map (the one in data/) and the fog texture's layout.
	// A window closes by its own key through its close button, which the key triggers while the window takes the input.
	static void ActionBar(GameObject root)
	{
		foreach (Type window in new[] { typeof(UIFormationSet), typeof(UIGlobalInventory), typeof(UIAreaMapManager), typeof(UIWorldMapOverviewManager),
			typeof(UIShipManagementManager), typeof(UIWaitManager), typeof(UIJournalManager) })
			Child(root, Make(window.Name, window));
		root.GetComponentInChildren<UIFormationSet>(true).Content.SetActive(false);
		Placeholders(root.GetComponentInChildren<UIJournalManager>(true).TreeList.ItemPrefab.gameObject.AddComponent<UITreeListQuestGetter>());
		Child(root.GetComponentInChildren<UIAreaMapManager>(true).Window, Make("LoadWorldMapButton", typeof(UIMultiSpriteImageButton), typeof(UILoadWorldMapButton)));
		UIWorldMapOverviewManager overview = root.GetComponentInChildren<UIWorldMapOverviewManager>(true);
		((Onyx.DataReference)typeof(UIWorldMapOverviewManager).GetField("m_worldMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(overview)).Assign(ResourceManager.GetFirstGameDataObject<WorldMapGameData>());
		GameObject fog = ((UITexture)typeof(UIWorldMapOverviewManager).GetField("m_fogTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(overview)).gameObject;
		foreach (Type t in new[] { typeof(UIClippedTexture), typeof(UIStretch), typeof(UIAnchor) }) Placeholders(fog.AddComponent(t));
		overview.Legend.Toggles = new UIWorldMapOverviewLegendToggle[0];
		// The wait window's slider moves its puck; the overview's, the wait window's and the journal's parts show with their content.
		UIWaitManager wait = root.GetComponentInChildren<UIWaitManager>(true);
		Placeholders(wait.GetComponentInChildren<UIWaitTimeSlider>(true).gameObject.AddComponent<UILinearPuckSlider>());
		foreach (UIHudWindow window in new UIHudWindow[] { overview, wait, root.GetComponentInChildren<UIJournalManager>(true) })
			foreach (Transform part in window.transform.Cast<Transform>().Where(t => t.gameObject != window.Window).ToList())
				part.SetParent(window.Window.transform, false);
		var closeKeys = new Dictionary<Type, MappedControl>
		{
			{ typeof(UIInventoryManager), MappedControl.INVENTORY }, { typeof(UIJournalManager), MappedControl.JOURNAL }, { typeof(UIAreaMapManager), MappedControl.AREAMAP },
			{ typeof(UICharacterSheetManager), MappedControl.CHARACTER_SHEET }, { typeof(UIPartyManager), MappedControl.PARTY_MANAGER },
			{ typeof(UIOptionsManager), MappedControl.OPTIONS }, { typeof(UIShipManagementManager), MappedControl.STRONGHOLD },
		};
		foreach (KeyValuePair<Type, MappedControl> close in closeKeys)
		{
			// Its window is the one above it, which it finds itself.
			var button = new GameObject(close.Value + " CloseButton");
			button.SetActive(false);
			button.AddComponent<UIHideWindowButton>();
			button.AddComponent<UITriggerButtonByHotkey>().MappedControl = close.Value;
			Child(((UIHudWindow)root.GetComponentInChildren(close.Key, true)).Window, button);
		}
		var hotkeys = new Dictionary<UIActionBarOnClick.ActionType, MappedControl>
		{
			{ UIActionBarOnClick.ActionType.Attack, MappedControl.ATTACK_CURSOR }, { UIActionBarOnClick.ActionType.Cancel, MappedControl.CANCEL_ACTION },
			{ UIActionBarOnClick.ActionType.Stealth, MappedControl.STEALTH_TOGGLE }, { UIActionBarOnClick.ActionType.Formation, MappedControl.FORMATIONS },
			{ UIActionBarOnClick.ActionType.SelectAll, MappedControl.SELECT_ALL }, { UIActionBarOnClick.ActionType.Inventory, MappedControl.INVENTORY },
			{ UIActionBarOnClick.ActionType.Journal, MappedControl.JOURNAL }, { UIActionBarOnClick.ActionType.Map, MappedControl.AREAMAP },
			{ UIActionBarOnClick.ActionType.Pause, MappedControl.PAUSE }, { UIActionBarOnClick.ActionType.Options, MappedControl.OPTIONS },
			{ UIActionBarOnClick.ActionType.Character, MappedControl.CHARACTER_SHEET }, { UIActionBarOnClick.ActionType.ResetCamera, MappedControl.RESET_ZOOM },
			{ UIActionBarOnClick.ActionType.ShipManagement, MappedControl.STRONGHOLD }, { UIActionBarOnClick.ActionType.SlowMo, MappedControl.SLOW_TOGGLE },
			{ UIActionBarOnClick.ActionType.RestOrWait, MappedControl.REST_OR_WAIT }, { UIActionBarOnClick.ActionType.FastMo, MappedControl.FAST_TOGGLE },
			{ UIActionBarOnClick.ActionType.Party, MappedControl.PARTY_MANAGER },
		};
		GameObject bar = Child(root, new GameObject("ActionBar"));
		foreach (KeyValuePair<UIActionBarOnClick.ActionType, MappedControl> hotkey in hotkeys)
		{
			GameObject button = Make(hotkey.Key.ToString(), typeof(UIMultiSpriteImageButton), typeof(UIActionBarOnClick));
			UIActionBarOnClick onClick = button.GetComponent<UIActionBarOnClick>();
			typeof(UIActionBarOnClick).GetField("m_action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(onClick, hotkey.Key);
			onClick.Hotkey = hotkey.Value;
			onClick.TriggerByHotkey = hotkey.Value != MappedControl.SLOW_TOGGLE && hotkey.Value != MappedControl.FAST_TOGGLE && hotkey.Value != MappedControl.STEALTH_TOGGLE;
			onClick.AlertTarget.AddComponent<UISprite>();
			Child(bar, button);
		}
	}

	// The HUD's ability bar, the selector of the selected member that its rows show: its main row and the rows that open above it
	// (closed), in a grid; each row clones a button set, whose leader icon carries its tooltip, and the bar clones its buttons (a
	// button, or a submenu button, each with its button part) from templates that stay off. Beside it the action bar's formation
	// row gets its buttons, one for each of the formation manager's five formations, and the formations window that a right click
	// on one opens.
	static void AbilityBar(GameObject root)
	{
		UIAbilityBar bar = Make("UIAbilityBar", typeof(UIAbilityBar)).GetComponent<UIAbilityBar>();
		GameObject grid = Child(bar.gameObject, Make("Rows", typeof(UIGrid)));
		bar.Rows = Enumerable.Range(0, 3).Select(level => Child(grid, Make("Row" + level, typeof(UIAbilityBarRow))).GetComponent<UIAbilityBarRow>()).ToArray();
		foreach (UIAbilityBarRow row in bar.Rows)
		{
			UIAbilityBarButtonSet set = row.RootPopulatedObject.AddComponent<UIAbilityBarButtonSet>();
			Placeholders(set);
			Placeholders(set.LeaderIcon.Background.gameObject.AddComponent<UIActionBarTooltipTrigger>());
			row.gameObject.SetActive(row == bar.Rows[0]);
		}
		foreach (UIAbilityBarButton button in new[] { bar.ButtonPrefab, bar.SubmenuButtonPrefab })
		{
			Placeholders(button.gameObject.AddComponent<UIImageButtonRevised>());
			button.gameObject.SetActive(false);
		}
		Child(root, bar.gameObject);
		GameObject formations = root.GetComponentInChildren<UIFormationSet>(true).Content;
		for (int i = 0; i < 5; ++i)
			Child(formations, Make("UIFormationButton" + i, typeof(UIFormationButton)));
		Child(root, Make("UIFormationsManager", typeof(UIFormationsManager)));
	}

	// Character creation's steps (its stage controllers), off inside its window object until the window walks to them: a root step
	// for each kind of creation (new player, new companion, level-up), which the window starts from. A new character's steps follow
	// the root: race and subrace (the races valid for creation and their subraces, cloned by their populators), gender (a button for
	// each gender in data), culture (one for each culture), background (the culture's, cloned), class (each class, cloned), the
	// attributes (a score for each) and the name (an input field). A level-up's step shows the ability tree. Each step's description
	// panel and each element get blank widgets; the serialized arrays that the window reads are empty.
	static void CharacterCreation(UICharacterCreationManager creation)
	{
		creation.StartsDisabled = new GameObject[0];
		creation.ControllerSubtitles = new TMPro.TextMeshPro[0];
		// A second character to apply the choices to is set only by its opener.
		UnityEngine.Object.DestroyImmediate(creation.AdditionalTargetCharacter);
		creation.AdditionalTargetCharacter = null;
		// The attributes step's blank placeholder would wake a chain of blank steps: it is built below with the others.
		UnityEngine.Object.DestroyImmediate(creation.AttributesController.gameObject);
		Func<string, int, UICharacterCreationController> step = (name, stage) =>
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(creation.Window.transform, false);
			UICharacterCreationController controller = go.AddComponent<UICharacterCreationController>();
			controller.StageIndex = stage;
			controller.DescriptionWindow = Child(go, Make("DescriptionWindow", typeof(UICharacterCreationDescriptionWindow))).GetComponent<UICharacterCreationDescriptionWindow>();
			return controller;
		};
		Func<UICharacterCreationController, string, Type[], GameObject> element = (controller, name, types) => Child(controller.gameObject, Make(name, types));
		// A populator whose template carries the setter that it clones.
		Action<UICharacterCreationController, Type, Type> populator = (controller, type, setter) =>
			Placeholders(element(controller, type.Name, new[] { type }).GetComponent<UIPopulator>().RootPopulatedObject.AddComponent(setter));
		UICharacterCreationController newPlayer = step("NewPlayer", 0), race = step("Race", 0), gender = step("Gender", 1), culture = step("Culture", 2),
			background = step("Background", 3), characterClass = step("Class", 4), attributes = step("Attributes", 5), name = step("Name", 6);
		creation.RootControllers = new[] { newPlayer, step("NewCompanion", 0), step("LevelUp", 0) };
		creation.AttributesController = attributes;
		newPlayer.SucceededBy = race; race.SucceededBy = gender; gender.SucceededBy = culture; culture.SucceededBy = background;
		background.SucceededBy = characterClass; characterClass.SucceededBy = attributes; attributes.SucceededBy = name;
		creation.RootControllers[1].SucceededBy = race;
		populator(race, typeof(UICharacterCreationRacePopulator), typeof(UICharacterCreationRaceSetter));
		populator(race, typeof(UICharacterCreationSubracePopulator), typeof(UICharacterCreationSubraceSetter));
		// A button (an enum setter) for each gender and each culture in data.
		Func<UICharacterCreationController, string, UICharacterCreationEnumSetter.EnumType, UICharacterCreationEnumSetter> enumSetter = (controller, setterName, type) =>
		{
			UICharacterCreationEnumSetter setter = element(controller, setterName, new[] { typeof(UICharacterCreationEnumSetter) }).GetComponent<UICharacterCreationEnumSetter>();
			setter.SetType = type;
			return setter;
		};
		var genders = new List<GenderGameData>();
		ResourceManager.GetGameDataObjects(genders);
		foreach (GenderGameData g in genders) enumSetter(gender, g.DebugName, UICharacterCreationEnumSetter.EnumType.Gender).Gender = g;
		var cultures = new List<CultureGameData>();
		ResourceManager.GetGameDataObjects(cultures);
		foreach (CultureGameData c in cultures) enumSetter(culture, c.DebugName, UICharacterCreationEnumSetter.EnumType.Culture).Culture = c;
		populator(background, typeof(UICharacterCreationBackgroundPopulator), typeof(UICharacterCreationBackgroundSetter));
		populator(characterClass, typeof(UIClassesPopulator), typeof(UICharacterCreationClassSetter));
		foreach (AttributeType attribute in new[] { AttributeType.Might, AttributeType.Constitution, AttributeType.Dexterity, AttributeType.Perception, AttributeType.Intellect, AttributeType.Resolve })
			element(attributes, attribute.ToString(), new[] { typeof(TMPro.TextMeshPro), typeof(UICharacterCreationAttributeGetter) }).GetComponent<UICharacterCreationAttributeGetter>().DataSource = attribute;
		element(name, "Name", new[] { typeof(TMPro.TMP_InputField), typeof(UICharacterCreationNameSetter) });
		UICharacterCreationController levelUp = step("Abilities", 0);
		creation.RootControllers[2].SucceededBy = levelUp;
		element(levelUp, "AbilityTree", new[] { typeof(UICharacterCreationShowAbilityTree) });
	}

	// The conversation window as its code reads it: its response lists (a UITable inside the box's drag panel, each answer a
	// UIConversationResponse whose label carries the button and the glossary label, the continue button with its label), its
	// history (entries are conversation boxes) and its serialized arrays empty, as the engine leaves an empty array; the bark
	// strings' manager, whose template bark stays off; the UI camera.
	static void Conversations(GameObject root)
	{
		Child(root, Make("UICamera", typeof(Camera), typeof(UICamera)));
		UIConversationManager window = Child(root, Make("UIConversationManager", typeof(UIConversationManager))).GetComponent<UIConversationManager>();
		// The speaker's box shows the line (a box with no response list); the response box lists the answers.
		UnityEngine.Object.DestroyImmediate(window.SpeakerBox.Responses.gameObject);
		window.SpeakerBox.Responses = null;
		Answers(window.ResponseBox.Responses, window.ResponseBox.DragPanel.gameObject);
		// The results' text types itself out.
		Placeholders(window.Results.GetComponentInChildren<TMPro.TMP_Text>(true).gameObject.AddComponent<TypewriterText>());
		Placeholders(window.HistoryPanel.ContentList.RootPopulatedObject.AddComponent<UIConversationBox>());
		foreach (MonoBehaviour part in window.GetComponentsInChildren<MonoBehaviour>(true))
			for (Type t = part.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (f.FieldType.IsArray && f.GetValue(part) == null && (f.IsPublic ? !f.IsNotSerialized : f.IsDefined(typeof(SerializeField))))
						f.SetValue(part, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		UIBarkstringManager barks = Child(root, Make("UIBarkstringManager", typeof(UIBarkstringManager))).GetComponent<UIBarkstringManager>();
		barks.BarkPrefab.gameObject.SetActive(false);
	}

	// A window's answer list in its drag panel, as the conversation window's: a table, each answer a UIConversationResponse whose
	// label carries the button and the glossary label, and the continue button.
	static void Answers(UIConversationResponses responses, GameObject dragPanel)
	{
		responses.transform.SetParent(dragPanel.transform, false);
		responses.gameObject.AddComponent<UITable>();
		Placeholders(responses.ContinueButton);
		Placeholders(responses.RootPopulatedObject.AddComponent<UIConversationResponse>());
		TMPro.TextMeshPro label = responses.RootPopulatedObject.GetComponent<UIConversationResponse>().Label;
		Placeholders(label.gameObject.AddComponent<UIImageButtonRevised>());
		Placeholders(label.gameObject.AddComponent<UIGlossaryEnabledLabel>());
	}

	// A level's root object, with its LevelInfo and the PartySpawner start point set to the DebugPartySetup in data/.
	static GameObject Level(string sceneName)
	{
		GameObject root = LevelRoot(sceneName);
		// The start point carries only its party setup: its override slots stay empty, as a committed scene leaves them.
		var start = new GameObject("PartySpawner");
		start.SetActive(false);
		start.AddComponent<PartySpawner>();
		Child(root, start);
		var setups = new List<DebugPartySetupGameData>();
		ResourceManager.GetGameDataObjects(setups);
		// The serialized party setup is a private field, which the engine fills from the scene file; here it is set the same way.
		var reference = (DebugPartySetupGameDataReference)typeof(PartySpawner).GetField("m_partySetup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(start.GetComponent<PartySpawner>());
		if (setups.Count > 0) reference.ID = setups[0].ID;
		// The level's fog of war drawing, whose object's active state turns the fog on and off.
		Child(root, Make("FogOfWarRender", typeof(FogOfWarRender)));
		return root;
	}

	// The world map's scene: its root (a level's, with no party start point), the controller with the player's marker (its agent,
	// its land and sea figures), the fog, the multi-zone encounter list and the camera's tracking that the code looks up, a scene icon for each map
	// that the world map shows, placed in a row, and a sea encounter trigger, a box off the start (no icon inside), holding the world-map
	// encounters in data/.
	static GameObject WorldMapScene(string sceneName)
	{
		GameObject root = LevelRoot(sceneName, typeof(WorldMapFogOfWar), typeof(MultiZoneEncounterManager), typeof(SmartCamera), typeof(WorldMapController));
		WorldMapController controller = root.GetComponent<WorldMapController>();
		WorldMapGameData worldMap = ResourceManager.GetFirstGameDataObject<WorldMapGameData>();
		controller.WorldMapData.Assign(worldMap);
		controller.Bounds = worldMap.TotalBounds;
		controller.FogRevealMask = new Texture2D(1, 1);
		controller.Player.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
		controller.Player.gameObject.AddComponent<InstanceID>();
		controller.Player.gameObject.AddComponent<SphereCollider>();
		controller.Player.gameObject.AddComponent<Rigidbody>();
		controller.Player.LandVisualChild.AddComponent<TweenAlpha>();
		// The sea figure is the ship's world-map token.
		controller.Player.WaterVisualChild.AddComponent<ShipAppearance>().LOD = ShipAppearance.LodType.Token;
		int x = 0;
		foreach (MapGameData map in WorldMap.GetAllMapDatas().OrderBy(m => m.DebugName))
		{
			if (map.IsWorldMap() || map.StartingVisibility == MapVisibilityType.Hidden) continue;
			GameObject icon = Child(root, Make(map.SceneName, typeof(WorldMapSceneIcon)));
			icon.GetComponent<WorldMapSceneIcon>().Location.Assign(map);
			icon.GetComponent<WorldMapSceneIcon>().ShowDifficultyIcon = false;
			// Arrival places the party at the map's start point, the one that Level() names.
			icon.GetComponent<WorldMapSceneIcon>().TransitionToSceneStartPoint = new StartPointID("PartySpawner");
			icon.transform.position = new Vector3(x += 3, 0f, 0f);
			Child(icon, new GameObject("Content"));
		}
		// The world map's render settings, with the settings asset's own values, and the marker at a travel click's destination,
		// whose panel starts hidden and fades in and out by the two alpha tweens on it.
		Child(root, Make("WorldMapRender", typeof(WorldMapRender))).GetComponent<WorldMapRender>().RenderSettings = ScriptableObject.CreateInstance<WorldMapRenderSettings>();
		UIWorldMapPlayerDestinationNugget nugget = Child(root, Make("UIWorldMapPlayerDestinationNugget", typeof(UIWorldMapPlayerDestinationNugget))).GetComponent<UIWorldMapPlayerDestinationNugget>();
		Func<string, FieldInfo> field = name => typeof(UIWorldMapPlayerDestinationNugget).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		UIPanel panel = (UIPanel)field("m_parentPanel").GetValue(nugget);
		panel.alpha = 0f;
		foreach (var (name, from) in new[] { ("m_panelFadeInTweener", 0f), ("m_panelFadeOutTweener", 1f) })
		{
			UnityEngine.Object.DestroyImmediate(((Component)field(name).GetValue(nugget)).gameObject);
			TweenAlpha fade = panel.gameObject.AddComponent<TweenAlpha>();
			fade.from = from;
			fade.to = 1f - from;
			fade.enabled = false;
			field(name).SetValue(nugget, fade);
		}
		var encounters = new List<WorldMapEncounterGameData>();
		ResourceManager.GetGameDataObjects(encounters);
		GameObject trigger = Child(root, Make("EncounterTrigger", typeof(BoxCollider), typeof(WorldMapEncounterTrigger)));
		trigger.transform.position = new Vector3(0f, 0f, 10f);
		trigger.GetComponent<BoxCollider>().isTrigger = true;
		trigger.GetComponent<BoxCollider>().size = new Vector3(10f, 2f, 10f);
		trigger.GetComponent<WorldMapEncounterTrigger>().MinTimeToEncounter = 0.5f;
		trigger.GetComponent<WorldMapEncounterTrigger>().MaxTimeToEncounter = 1f;
		trigger.GetComponent<WorldMapEncounterTrigger>().Encounters = encounters.Select(e => { var r = new RandomEncounterData(); r.GameData.Assign(e); return r; }).ToArray();
		return root;
	}

	// A level scene's root object: its RootObjectContainer, named after the scene, its LevelInfo and the components given.
	static GameObject LevelRoot(string sceneName, params Type[] components)
	{
		GameObject root = Make(sceneName, new[] { typeof(RootObjectContainer), typeof(LevelInfo) }.Concat(components).ToArray());
		RootObjectContainer container = root.GetComponent<RootObjectContainer>();
		container.Type = RootObjectContainer.ContainerType.LocalScene;
		container.SceneName = sceneName;
		return root;
	}

	static GameObject Make(string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components) Placeholders(go.AddComponent(t));
		return go;
	}

	// A manager's serialized references to its own objects and widgets, which the scene file would fill, each point at a blank
	// child object (with the component the field names): no art, no text. A child that is one of the game's own parts (Game, Game.UI) gets its
	// own references the same way, two levels down at most.
	static void Placeholders(Component c, int depth = 0)
	{
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				bool serialized = f.IsPublic ? !f.IsNotSerialized : f.IsDefined(typeof(SerializeField));
				Type ft = f.FieldType;
				// A field of an abstract widget type (UIWidget) gets the first concrete widget of its library by name.
				if (ft.IsAbstract && typeof(Component).IsAssignableFrom(ft))
					ft = ft.Assembly.GetTypes().Where(x => ft.IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters).OrderBy(x => x.Name).FirstOrDefault() ?? ft;
				if (!serialized || f.IsInitOnly || !(ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters)) || (UnityEngine.Object)f.GetValue(c)) continue;
				var child = new GameObject(f.Name);
				child.transform.SetParent(c.transform, false);
				f.SetValue(c, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : child.AddComponent(ft));
				// The movie widget plays through the video player that its object carries.
				if (ft == typeof(MiniMovieManager)) child.AddComponent<UnityEngine.Video.VideoPlayer>();
				if (depth < 2 && ft.Assembly == typeof(GameState).Assembly && (ft.Namespace == "Game.UI" || ft.Namespace == "Game")) Placeholders((Component)f.GetValue(c), depth + 1);
			}
	}

	// A child of a scene's root object, woken with the root.
	static GameObject Child(GameObject root, GameObject child)
	{
		child.transform.SetParent(root.transform, false);
		child.SetActive(true);
		return child;
	}

	static void Wake(Scene scene, GameObject root)
	{
		if (root.transform.parent == null && root.scene == SceneManager.GetActiveScene()) SceneManager.MoveGameObjectToScene(root, scene);
		PlayerLoop.ActivateAsScene(root);
	}
}
