/*
 * The script functions that conversations, quests, AI and the console call by name ([Script]
 * methods; ScriptManager finds them by their signature), and the look-ups they share: an object,
 * one of its components or a game data object by its ID. The Get... forms report a missing
 * object; the TryGet... forms answer null quietly.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public static partial class Scripts
	{
		/// <summary>Which picker the script editor offers for a parameter.</summary>
		public enum BrowserType
		{
			/// <summary>
			/// None means no picker; each other member names the kind of ID or name the parameter
			/// holds. The ScriptParam attributes below pass these members.
			/// </summary>
			None,
			ObjectGuid,
			GameData,
			Quest,
			Conversation,
			GlobalVariable,
			GlobalConditional,
			GlobalPreference,
		}

		/// <summary>What a script's result is kept in step with.</summary>
		public enum ScriptSyncType
		{
			Variables,
			GlobalVariables,
			Write,
		}

		/// <summary>The colour of the console lines that scripts add (items received, crew changes, ...).</summary>
		public static readonly Color ConsoleNotifyColor = new Color(0.6f, 0.85f, 1f);

		#region Look-ups
		/// <summary>
		/// Most callers below check this result for null before using it.
		/// </summary>
		public static GameObject GetObjectByGuid(Guid id) { return InstanceID.GetObjectByID(id); }

		/// <summary>
		/// This is an extension on Guid, so it can be written as
		/// id.TryGetComponentByGuid&lt;T&gt;(). A miss returns null without logging.
		/// </summary>
		public static T TryGetComponentByGuid<T>(this Guid id) where T : class
		{
			return ComponentUtils.GetComponent<T>(GetObjectByGuid(id));
		}

		/// <summary>
		/// Same look-up as the Try form, but a miss logs a warning naming the component type and
		/// the ID. It still returns null, so callers must check.
		/// </summary>
		public static T GetComponentByGuid<T>(this Guid id) where T : class
		{
			T component = TryGetComponentByGuid<T>(id);
			if (component == null) Debug.LogWarning("Script: no " + typeof(T).Name + " found on object '" + id + "'.");
			return component;
		}

		/// <summary>
		/// The as cast gives null both when no object has the ID and when the object is of another
		/// type. A wrong-type ID therefore reads as missing.
		/// </summary>
		public static T TryGetGameDataByGuid<T>(this Guid id) where T : GameDataObject
		{
			return ResourceManager.GetGameDataObject(id) as T;
		}

		/// <summary>
		/// Same as the Try form, but it logs the wanted type and the ID when the result is null.
		/// </summary>
		public static T GetGameDataByGuid<T>(this Guid id) where T : GameDataObject
		{
			T data = TryGetGameDataByGuid<T>(id);
			if (data == null) Debug.LogWarning("Script: no " + typeof(T).Name + " found with ID '" + id + "'.");
			return data;
		}

		public static GameDataObject GetGameDataObject(this Guid id) { return ResourceManager.GetGameDataObject(id); }

		/// <summary>The parameters of the behaviour the character's AI is running now.</summary>
		public static AIParams GetCurrentAIParams(Guid objectGuid)
		{
			// A null at any link gives null rather than an exception: no AIController, no
			// behaviour stack, or no current behaviour.
			AIController ai = TryGetComponentByGuid<AIController>(objectGuid);
			AIBehavior behavior = ai != null && ai.BehaviorStack != null ? ai.BehaviorStack.CurrentBehavior : null;
			return behavior != null ? behavior.AIParams : null;
		}

		/// <summary>
		/// Also null when the current behaviour's params are not PatrolParams.
		/// </summary>
		public static PatrolParams GetPatrolParams(Guid objectGuid) { return GetCurrentAIParams(objectGuid) as PatrolParams; }
		#endregion

		#region Items
		/// <summary>Reports items the party received on the console.</summary>
		public static void LogItemGet(ItemGameData item, OnyxInt count, bool stashed)
		{
			// Nothing is reported for a null item or a count of zero or less. With a count of 3
			// the line reads as the name followed by " (3)"; with 1 it is the name alone.
			if (item == null || count <= 0) return;
			string name = item.GetDisplayName() + (count > 1 ? " (" + count.ToStringObfuscate() + ")" : string.Empty);
			Console.AddMessage(name, null, ConsoleNotifyColor, ConsoleState.Both);
		}

		/// <summary>
		/// The ScriptParam0, 1 and 2 attributes describe the parameters in order: a label, a
		/// description, a default and, where given, the picker.
		/// </summary>
		[Script("Give Items", @"Scripts\Items")]
		[ScriptParam0("Item", "The item to give the party.", "", BrowserType.GameData)]
		[ScriptParam1("Count", "How many.", 1)]
		public static void GiveItems(Guid itemGuid, int count)
		{
			// A missing item is logged by the look-up. A missing PartyManager is skipped without a
			// message.
			ItemGameData item = GetGameDataByGuid<ItemGameData>(itemGuid);
			if (item != null && PartyManager.Instance != null) PartyManager.Instance.PartyAddItemsAndDiscard(item, count);
		}

		[Script("Give Items To Object", @"Scripts\Items")]
		[ScriptParam0("Object", "The object whose inventory receives the items.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Item", "The item to give.", "", BrowserType.GameData)]
		[ScriptParam2("Count", "How many.", 1)]
		public static void GiveItemsToObject(Guid objectGuid, Guid itemGuid, int count)
		{
			// Both look-ups run before the check, so a bad object ID and a bad item ID are each
			// logged.
			BaseInventory inventory = GetComponentByGuid<BaseInventory>(objectGuid);
			ItemGameData item = GetGameDataByGuid<ItemGameData>(itemGuid);
			if (inventory != null && item != null) inventory.AddItemsDiscardLeftovers(item, count, false);
		}

		[Script("Remove Items", @"Scripts\Items")]
		[ScriptParam0("Item", "The item to take from the party.", "", BrowserType.GameData)]
		[ScriptParam1("Count", "How many.", 1)]
		public static void RemoveItems(Guid itemGuid, int count)
		{
			// Like GiveItems, a missing item is logged, while a missing PartyManager is skipped
			// silently.
			ItemGameData item = GetGameDataByGuid<ItemGameData>(itemGuid);
			if (item != null && PartyManager.Instance != null) PartyManager.Instance.PartyDestroyItems(item, count, false);
		}

		[Script("Remove Items From Object", @"Scripts\Items")]
		[ScriptParam0("Object", "The object whose inventory loses the items.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Item", "The item to take.", "", BrowserType.GameData)]
		[ScriptParam2("Count", "How many.", 1)]
		public static void RemoveItemsFromObject(Guid objectGuid, Guid itemGuid, int count)
		{
			// Both look-ups run before the check, so each bad ID gets its own warning.
			BaseInventory inventory = GetComponentByGuid<BaseInventory>(objectGuid);
			ItemGameData item = GetGameDataByGuid<ItemGameData>(itemGuid);
			if (inventory != null && item != null) inventory.DestroyItems(item, count);
		}

		[Script("Open Store", @"Scripts\Items")]
		[ScriptParam0("Object", "The object whose store opens (a vendor).", "", BrowserType.ObjectGuid)]
		public static void OpenStore(Guid objectGuid)
		{
			// A vendor object without a Store is logged and no window opens.
			Store store = GetComponentByGuid<Store>(objectGuid);
			if (store != null) UISingletonHudWindow<UIStoreManager>.Instance.ShowWindow(store);
		}

		[Script("Add Player Ship Upgrade", @"Scripts\Ship")]
		[ScriptParam0("Ship", "The ship to upgrade.", "", BrowserType.GameData)]
		[ScriptParam1("Upgrade", "The upgrade to add.", "", BrowserType.GameData)]
		public static void AddPlayerShipUpgrade(Guid shipGuid, Guid upgradeGuid)
		{
			ShipGameData shipData = SpecialGameDataID.GetGameDataObject<ShipGameData>(shipGuid);
			// Without a ShipManager, ship stays null and the script ends at the next check.
			ShipConfiguration ship = ShipManager.Instance != null ? ShipManager.Instance.GetPlayerShip(shipData) : null;
			ShipUpgradeGameData upgrade = GetGameDataByGuid<ShipUpgradeGameData>(upgradeGuid);
			if (ship == null || upgrade == null) return;
			// Into a free slot of its type, else over a placeholder; a ship with no room leaves it to the party.
			ShipUpgradeSlotKey slot = ship.GetFirstFreeSlot(upgrade.UpgradeType);
			// The loop only replaces a slot that is still invalid, so the first placeholder found
			// wins and later ones are ignored. Suppose no slot of that type is free and the second
			// placed upgrade is a placeholder: its slot is used.
			foreach (ShipUpgradeItem placed in ship.GetUpgradesOfType(upgrade.UpgradeType))
				if (slot.IsInvalid && placed.IsPlaceholder) slot = ship.GetSlotForUpgrade(placed);
			// GiveItems looks the same ID up again as ItemGameData and gives the party one of it.
			if (slot.IsInvalid) GiveItems(upgradeGuid, 1);
			else ship.EquipUpgrade(slot, (ShipUpgradeItem)ItemManager.Allocate(upgrade));
		}
		#endregion

		#region Objects and characters
		[Script("Activate Object", @"Scripts\General")]
		[ScriptParam0("Object", "The object to turn on or off.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Activate", "On or off.", true)]
		public static void ActivateObject(Guid objectGuid, bool activate)
		{
			GameObject obj = GetObjectByGuid(objectGuid);
			// Deactivating runs OnDisable on the object's components. For example, a ScriptEvent
			// on it leaves the list that BroadcastEvent walks.
			if (obj != null) obj.SetActive(activate);
		}

		[Script("Kill", @"Scripts\Characters")]
		[ScriptParam0("Character", "The character to kill.", "", BrowserType.ObjectGuid)]
		public static void Kill(Guid objectGuid)
		{
			// A character without Health is logged and nothing happens.
			Health health = GetComponentByGuid<Health>(objectGuid);
			if (health != null) health.Kill();
		}

		[Script("Specify Character", @"Scripts\Characters")]
		[ScriptParam0("Character", "The character that the Specified slot names.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Index", "Which Specified slot.", 0)]
		public static void SpecifyCharacter(Guid objectGuid, int index)
		{
			GameObject obj = GetObjectByGuid(objectGuid);
			// Index 0 gives Specified0; each higher index gives the enum value that many steps on.
			// No range check is made on index.
			if (obj != null) SpecialCharacterInstanceID.Add(obj, SpecialCharacterInstanceID.SpecialCharacterInstance.Specified0 + index);
		}

		[Script("AI Set Scripted Behavior", @"Scripts\AI")]
		[ScriptParam0("Character", "The character whose AI changes.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Behavior", "The scripted behaviour.", ScriptedBehaviorType.None)]
		public static void AISetScriptedBehavior(Guid objectGuid, ScriptedBehaviorType behavior)
		{
			// A character without an AIController is logged and left unchanged.
			AIController ai = GetComponentByGuid<AIController>(objectGuid);
			if (ai != null) ai.SetScriptedBehavior(behavior);
		}

		[Script("Emerge Start", @"Scripts\AI")]
		[ScriptParam0("Character", "The creature that emerges.", "", BrowserType.ObjectGuid)]
		public static void EmergeStart(Guid objectGuid)
		{
			// A missing EmergeController is logged and no emerge starts.
			EmergeController emerge = GetComponentByGuid<EmergeController>(objectGuid);
			if (emerge != null) emerge.EmergeStart(true);
		}

		[Script("Teleport Party To Location", @"Scripts\Party")]
		[ScriptParam0("Location", "The object to move the party to.", "", BrowserType.ObjectGuid)]
		public static void TeleportPartyToLocation(Guid locationGuid)
		{
			GameObject location = GetObjectByGuid(locationGuid);
			// A missing location or PartyManager ends the script before anyone moves.
			if (location == null || PartyManager.Instance == null) return;
			// Each member's formation spot comes from the location's position and rotation. Only
			// positions are set; the members' own rotations are left as they were.
			foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
				member.transform.position = PartyManager.Instance.CalculateFormationPositionFromRotation(member, location.transform.position, location.transform.rotation);
		}

		[Script("Launch Attack At Object With Caster", @"Scripts\Combat")]
		[ScriptParam0("Caster", "The object the attack comes from.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Target", "The object the attack hits.", "", BrowserType.ObjectGuid)]
		[ScriptParam2("Attack", "The attack.", "", BrowserType.GameData)]
		public static void LaunchAttackAtObjectWithCaster(Guid casterGuid, Guid targetGuid, Guid attackGuid)
		{
			// All three look-ups run before the check, so each miss is logged. The attack resolves
			// against the target object rather than a position, and no triggering ability is set
			// on it.
			GameObject caster = GetObjectByGuid(casterGuid), target = GetObjectByGuid(targetGuid);
			AttackBaseGameData attack = GetGameDataByGuid<AttackBaseGameData>(attackGuid);
			if (caster == null || target == null || attack == null) return;
			AttackBase instance = AttackManager.AllocateAttack(attack, caster);
			if (instance != null) instance.ResolveImmediately(target);
		}
		#endregion

		#region World, camera, music and conversations
		[Script("Set Global Value", @"Scripts\Globals")]
		[ScriptParam0("Name", "The global variable.", "", BrowserType.GlobalVariable)]
		[ScriptParam1("Value", "Its new value.", 0)]
		public static void SetGlobalValue(string name, int value)
		{
			// If there is no GlobalVariables instance, the value is dropped without a message.
			if (GlobalVariables.Instance != null) GlobalVariables.Instance.SetVariable(name, value);
		}

		[Script("Advance Time By Hours", @"Scripts\Time")]
		[ScriptParam0("Hours", "How many hours pass.", 1)]
		public static void AdvanceTimeByHours(int hours)
		{
			// The hours are passed through unchecked, with the default jump type.
			if (WorldTime.Instance != null) WorldTime.Instance.AdvanceTimeByHours(hours, WorldTimeJumpType.Default);
		}

		[Script("Focus Camera On Position", @"Scripts\Camera")]
		[ScriptParam0("Object", "The object to look at.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Time", "Seconds the pan takes.", 0f)]
		public static void FocusCameraOnPosition(Guid objectGuid, float time)
		{
			// A missing object is logged and the camera stays where it is.
			GameObject obj = GetObjectByGuid(objectGuid);
			if (obj != null && CameraControl.Instance != null) CameraControl.Instance.FocusOnObject(obj, time);
		}

		[Script("Fade To Black", @"Scripts\Camera")]
		[ScriptParam0("Time", "Seconds the fade takes.", 1f)]
		[ScriptParam1("Fade Music", "Fade the music too.", false)]
		[ScriptParam2("Fade Audio", "Fade the sound effects too.", false)]
		public static void FadeToBlack(float time, bool fadeMusic, bool fadeAudio)
		{
			// Fades started here are tagged with the Script fade type.
			if (FadeManager.Instance != null) FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, time, AudioMode(fadeMusic, fadeAudio));
		}

		[Script("Fade From Black", @"Scripts\Camera")]
		[ScriptParam0("Time", "Seconds the fade takes.", 1f)]
		[ScriptParam1("Fade Music", "Fade the music too.", false)]
		[ScriptParam2("Fade Audio", "Fade the sound effects too.", false)]
		public static void FadeFromBlack(float time, bool fadeMusic, bool fadeAudio)
		{
			if (FadeManager.Instance != null) FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, time, AudioMode(fadeMusic, fadeAudio));
		}

		static AudioFadeMode AudioMode(bool music, bool audio)
		{
			// Maps the two flags to a mode. Music only gives Music, sound effects only give Fx,
			// both give MusicAndFx, and neither gives None.
			return music ? (audio ? AudioFadeMode.MusicAndFx : AudioFadeMode.Music) : (audio ? AudioFadeMode.Fx : AudioFadeMode.None);
		}

		[Script("Push Scripted Music", @"Scripts\Audio")]
		[ScriptParam0("Music", "The music to play.", "")]
		[ScriptParam1("Fade Time", "Seconds of fade.", 0f)]
		public static void PushScriptedMusic(string music, float fadeTime)
		{
			if (GameMusicManager.Instance != null) GameMusicManager.Instance.PushScriptedMusic(music);
		}

		[Script("Pop Scripted Music", @"Scripts\Audio")]
		[ScriptParam0("Fade Time", "Seconds of fade.", 0f)]
		public static void PopScriptedMusic(float fadeTime)
		{
			if (GameMusicManager.Instance != null) GameMusicManager.Instance.PopScriptedMusic();
		}

		[Script("Start Conversation", @"Scripts\Conversation")]
		[ScriptParam0("Speaker", "The character who owns the conversation.", "", BrowserType.ObjectGuid)]
		[ScriptParam1("Conversation", "The conversation.", "", BrowserType.Conversation)]
		[ScriptParam2("Node", "The node to start at (0 for the start).", 0)]
		public static void StartConversation(Guid speakerGuid, Guid conversationGuid, int nodeID)
		{
			// The speaker is not checked here, so a missing one is passed on as null. A node of 0
			// starts the conversation at its start, as the parameter text says.
			GameObject speaker = GetObjectByGuid(speakerGuid);
			if (ConversationManager.Instance != null) ConversationManager.Instance.StartConversation(conversationGuid, nodeID, speaker);
		}
		#endregion
	}
}
