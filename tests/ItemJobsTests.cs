using System;
using System.Linq;
using Game;
using Game.GameData;
using Game.UI;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Items, loot, stores, inns, crafting and enchanting: the party's items counted once, a killed creature's loot list in its body,
	// a weapon equipped, the sample vendor's store opened by the sample conversation's answer and settled, its inn room rented, the
	// sample recipe crafted and the sample enchantment put on the sword, through the windows the start builds.
	[Collection("Engine")]
	public class ItemJobsTests : IDisposable
	{
		private const string Sword = "9a0b1c2d-3e4f-4a5b-8c6d-000000000701", Armor = "9a0b1c2d-3e4f-4a5b-8c6d-000000000702";
		private const string Potion = "9a0b1c2d-3e4f-4a5b-8c6d-000000000703", Rations = "9a0b1c2d-3e4f-4a5b-8c6d-000000000704";

		private readonly GameObject m_player, m_globals;
		private GameObject m_vendor;

		// The player in the party, and the global variables that the start keeps on GameState's object.
		public ItemJobsTests()
		{
			ScriptManager.LoadScripts();
			TestEnvironment.Managers();
			m_globals = new GameObject("t-items globals");
			m_globals.AddComponent<GlobalVariables>();
			m_player = TestEnvironment.Character("player");
			// Joined on the roster, then made active: the active-party handling reads the running game's state.
			PartyManager.Instance.AddToParty(m_player, PartyMemberType.Primary, PartyMemberStatus.InactiveAvailable, PartyManager.AddToPartyFlags.None);
			PartyManager.Instance.SetPartyMemberStatus(m_player, PartyMemberStatus.Active);
		}

		public void Dispose()
		{
			UIWindowManager.Instance.CloseAllWindows();
			// The rest's time line waits for the next conversation window's results; none opens here to fetch it.
			Game.Console.Instance.ClearDialogueMessages();
			PartyManager.Instance.RemoveFromParty(m_player);
			UnityEngine.Object.DestroyImmediate(m_player);
			UnityEngine.Object.DestroyImmediate(m_globals);
			if (m_vendor) UnityEngine.Object.DestroyImmediate(m_vendor);
		}

		private static ItemGameData Data(string id) { return ResourceManager.GetGameDataObject<ItemGameData>(new Guid(id)); }
		private PlayerInventory Inventory { get { return m_player.GetComponent<PlayerInventory>(); } }
		private int Count(string id) { return Inventory.GetItemCount(Data(id)).Value; }

		[Fact]
		public void RemovingOneOfTwoItemsLeavesOneAndAKilledCreaturesBodyHoldsItsLootList()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:Loaded Scenes:",
					"GiveItem " + Sword, "GiveItem " + Potion, "GiveItem " + Potion, "RemoveItem " + Potion,
					"Eval \"IsItemCount " + Potion + " EqualTo 1\"", "ClearStash", "Eval \"IsItemCount " + Sword + " EqualTo 0\"",
					"SpawnPrefabAtPoint creature_hostile 1 0 1", "FindObject creature", "Damage {creature_hostile} 10000", "BatchRealDelay 3",
					"Eval \"ObjectHasItemCount {creature_hostile} " + Potion + " EqualTo 2\"");
				Assert.Contains("IsItemCount " + Potion + " EqualTo 1 = True", output);
				Assert.Contains("IsItemCount " + Sword + " EqualTo 0 = True", output);
				Assert.Matches("ObjectHasItemCount \\S+ " + Potion + " EqualTo 2 = True", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// The loot window opened on a creature's pockets (OpenInventory), filled from its loot list, hands all of it to the party.
		[Fact]
		public void TheLootWindowsTakeAllMovesACreaturesLootToTheParty()
		{
			GameObject creature = TestEnvironment.Character("creature_hostile");
			try
			{
				creature.GetComponent<Loot>().PopulateInventory();
				CommandLine.OpenInventory(InstanceID.GetObjectID(creature));
				UISingletonHudWindow<UILootManager>.Instance.TakeAllButton.NotifyClick(null);
				Assert.Equal(2, Count(Potion));
				Assert.Equal(3, Count(Rations));
				Assert.True(creature.GetComponent<Inventory>().IsEmpty());
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(creature);
			}
		}

		[Fact]
		public void ASwordInThePrimaryWeaponSlotCountsAsEquippedUntilTakenOff()
		{
			Equipment equipment = m_player.GetComponent<Equipment>();
			Equippable sword = ItemManager.AllocateEquippable((EquippableGameData)Data(Sword), false, null);
			Guid player = InstanceID.GetObjectID(m_player);

			Assert.Null(equipment.Equip(sword, EquipmentSlot.PrimaryWeapon, 0, EquipFlags.None));
			Assert.True(Conditionals.IsItemEquipped(player, new Guid(Sword)));
			Assert.Same(sword, equipment.UnEquip(EquipmentSlot.PrimaryWeapon));
			Assert.False(Conditionals.IsItemEquipped(player, new Guid(Sword)));
		}

		// A talking item taken off its wearer stops listening to the wearer's kills.
		[Fact]
		public void ATalkingItemTakenOffLetsGoOfItsWearersKills()
		{
			GameObject talking = new GameObject("t-items talking item"), wearer = new GameObject("t-items wearer");
			CharacterStats stats = wearer.AddComponent<CharacterStats>();
			try
			{
				talking.AddComponent<TalkingItem>().NotifyEquipped(wearer);
				Assert.True(stats.OnKill.IsUsed);
				talking.GetComponent<TalkingItem>().NotifyUnequipped(wearer);
				Assert.False(stats.OnKill.IsUsed);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(talking);
				UnityEngine.Object.DestroyImmediate(wearer);
			}
		}

		// A sword equipped while the paperdoll is rebuilt queues a second rebuild, which stops when the paperdoll is destroyed.
		[Fact]
		public void DestroyingThePaperdollStopsTheRebuildQueuedByAnEquipmentChange()
		{
			GameObject game = new GameObject("t-paperdoll game");
			game.AddComponent<GameState>();
			string failure = null;
			Application.LogCallback hear = (text, trace, type) => { if ((text + trace).Contains("PaperdollCharacter")) failure = text; };
			Application.logMessageReceivedThreaded += hear;
			try
			{
				PaperdollCharacter doll = Paperdoll.CreatePaperdollCharacter(m_player);
				doll.gameObject.SetActive(true);
				doll.RegenerateAppearance(PaperdollCharacter.AllRegenerateFlags, true);
				m_player.GetComponent<Equipment>().Equip(ItemManager.AllocateEquippable((EquippableGameData)Data(Sword), false, null), EquipmentSlot.PrimaryWeapon, 0, EquipFlags.None);
				// The first build ends by switching the paperdoll off; the queued one starts then.
				for (int i = 0; i < 200 && doll.gameObject.activeSelf; ++i)
					PlayerLoop.RunFrame(0.1f);
				UnityEngine.Object.DestroyImmediate(doll.gameObject);
				for (int i = 0; i < 20; ++i)
					PlayerLoop.RunFrame(0.1f);
				Assert.Null(failure);
			}
			finally
			{
				Application.logMessageReceivedThreaded -= hear;
				UnityEngine.Object.DestroyImmediate(game);
			}
		}

		// The conversation's answer opens the vendor's store; accepting pays the store's prices both ways and moves the items,
		// too little money is refused, and cancelling puts everything back.
		[Fact]
		public void TheVendorsAnswerOpensItsStoreWhoseBasketSettlesAtItsPrices()
		{
			m_vendor = TestEnvironment.Character("vendor");
			FlowChartPlayer talk = ConversationManager.Instance.StartConversation(new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a1001"), m_vendor);
			((Conversation)talk.CurrentFlowChart).MoveToNode(5, talk);
			ConversationManager.Instance.EndConversation(talk);
			UIStoreManager store = UISingletonHudWindow<UIStoreManager>.Instance;
			Assert.True(store.IsVisible);
			Assert.Same(m_vendor.GetComponent<Store>(), store.Store);
			BaseInventory stock = store.Store.GetStoreInventory();
			Item potion = stock.First(i => i.ItemData == Data(Potion));
			Assert.Equal(23, potion.GetSingleItemBuyValue(store.Store).Value);

			Inventory.Money = 30;
			store.StorePage.ToBuyGrid.AddItem(stock.RemoveItem(potion, 1));
			Inventory.AddItemsDiscardLeftovers(Data(Sword), 1, false);
			store.StorePage.ToSellGrid.AddItem(Inventory.RemoveItems(Data(Sword), 1));
			store.AcceptButton.NotifyClick(null);
			Assert.Equal(30 - 23 + 6, Inventory.Money.Value);
			Assert.Equal(1, Count(Potion));
			Assert.Equal(0, Count(Sword));
			Assert.Contains(stock, i => i.ItemData == Data(Sword));

			store.StorePage.ToBuyGrid.AddItem(stock.RemoveItem(stock.First(i => i.ItemData == Data(Armor)), 1));
			Assert.False(store.AcceptTransaction());
			Assert.Equal(13, Inventory.Money.Value);
			store.CancelTransaction();
			Assert.Contains(stock, i => i.ItemData == Data(Armor));
			Assert.Equal(0, Count(Armor));
		}

		[Fact]
		public void RentingTheInnRoomTakesItsCostAndPassesTheRestTime()
		{
			m_vendor = TestEnvironment.Character("vendor");
			UIStoreManager store = UISingletonHudWindow<UIStoreManager>.Instance;
			store.ShowWindow(m_vendor.GetComponent<Store>());
			UIStoreInnRow row = store.InnPage.GetComponentsInChildren<UIStoreInnRow>(true).First(r => r.Room != null);
			Inventory.Money = 100;
			int before = WorldTime.Instance.CurrentTime.TotalSeconds;

			row.RentButton.NotifyClick(null);
			Assert.Equal(75, Inventory.Money.Value);
			Assert.True(WorldTime.Instance.CurrentTime.TotalSeconds > before);
		}

		[Fact]
		public void CraftingTakesTheIngredientsOnceAndIsRefusedWithoutThem()
		{
			UICraftingManager crafting = UISingletonHudWindow<UICraftingManager>.Instance;
			crafting.SelectedObject = ResourceManager.GetGameDataObject<RecipeData>(new Guid("9a0b1c2d-3e4f-4a5b-8c6d-000000000906"));
			Inventory.AddItemsDiscardLeftovers(Data(Rations), 3, false);

			crafting.CraftButton.NotifyClick(null);
			Assert.Equal(1, Count(Rations));
			Assert.Equal(1, Count(Potion));
			crafting.CraftButton.NotifyClick(null);
			Assert.Equal(1, Count(Rations));
			Assert.Equal(1, Count(Potion));
		}

		[Fact]
		public void EnchantingTheSwordAttachesTheModAndTakesItsCostOnce()
		{
			Inventory.AddItemsDiscardLeftovers(Data(Sword), 1, false);
			Inventory.Money = 80;
			Equippable sword = (Equippable)Inventory.First(i => i.ItemData == Data(Sword));
			UIEnchantingManager enchanting = UISingletonHudWindow<UIEnchantingManager>.Instance;
			enchanting.ShowWindow(sword);
			enchanting.SelectedObject = ResourceManager.GetGameDataObject<RecipeData>(new Guid("9a0b1c2d-3e4f-4a5b-8c6d-000000000908"));

			enchanting.CraftButton.NotifyClick(null);
			Assert.Equal(new[] { "ItemMod_Fine" }, sword.AttachedItemMods.Select(m => m.ItemModData.DebugName));
			Assert.Equal(30, Inventory.Money.Value);
		}
	}
}
