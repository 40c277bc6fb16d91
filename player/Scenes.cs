// The game's own scenes, which the code loads by name, hold its managers; scenes have no files here, so when the game loads one
// the start builds the manager objects that the code looks up in it (through Instance or FindObjectOfType), with no art and
// nothing placed in a level, and wakes them as the engine wakes a loaded scene. A level scene (one that a map's data names) gets
// only what the code requires of every level: its root object with a RootObjectContainer, the LevelInfo, and the PartySpawner
// start point whose party setup is the DebugPartySetup in data/. Which scene holds which manager the code does not say; the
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

	// The main menu's managers (the menu itself, its news feed and the package popup).
	public static GameObject MainMenu()
	{
		return Make("MainMenu", typeof(UIMainMenuManager), typeof(UINewsManager), typeof(UIPackagePopup));
	}

	// The global managers that outlive a scene change: with the first scene they sit on GameState's object.
	public static readonly Type[] Global =
	{
		typeof(Persistence), typeof(InstanceID), typeof(ExperienceTable), typeof(AchievementTracker), typeof(PromotionalUnlockTracker),
		typeof(NewGameBonusManager), typeof(GameInput), typeof(GameCursor), typeof(GlobalAudioManager), typeof(GameAudioManager),
		typeof(GameMusicManager), typeof(RichPresenceManager), typeof(ConversationManager),
		typeof(GlobalMusicManager),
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
		// Nothing reads its attributes step, whose blank placeholder would wake a chain of blank steps: it is left out.
		UICharacterCreationManager creation = Make("UICharacterCreationManager", typeof(UICharacterCreationManager)).GetComponent<UICharacterCreationManager>();
		creation.NewCompanionPrefabString = "prefabs/characters/player";
		UnityEngine.Object.DestroyImmediate(creation.AttributesController.gameObject);
		Child(root, creation.gameObject);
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
		// Its results' text types itself out.
		Placeholders(scripted.Results.GetComponentInChildren<TMPro.TMP_Text>(true).gameObject.AddComponent<TypewriterText>());
		// Its contents wake when the window first shows, its portraits with the party members they show.
		interaction.transform.SetParent(scripted.Window.transform, false);
		foreach (ScriptedInteractionTextStyle style in Enum.GetValues(typeof(ScriptedInteractionTextStyle)).Cast<ScriptedInteractionTextStyle>().Where(style => style != ScriptedInteractionTextStyle.Count))
			Child(interaction.gameObject, Make(style.ToString(), typeof(UIContainer), typeof(UIScriptedInteractionTextLocation))).GetComponent<UIScriptedInteractionTextLocation>().Style = style;
		GameState.PersistAcrossSceneLoadsUntracked(root);
		return root;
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
		UIConversationResponses responses = window.ResponseBox.Responses;
		responses.transform.SetParent(window.ResponseBox.DragPanel.transform, false);
		responses.gameObject.AddComponent<UITable>();
		Placeholders(responses.ContinueButton);
		Placeholders(responses.RootPopulatedObject.AddComponent<UIConversationResponse>());
		TMPro.TextMeshPro label = responses.RootPopulatedObject.GetComponent<UIConversationResponse>().Label;
		Placeholders(label.gameObject.AddComponent<UIImageButtonRevised>());
		Placeholders(label.gameObject.AddComponent<UIGlossaryEnabledLabel>());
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
