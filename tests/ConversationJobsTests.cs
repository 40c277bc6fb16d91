using System;
using System.Linq;
using Game;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Conversations, quests, chatter, reputation and relationships with the characters of the data's party setup (the player, and
	// the companion on the party's roster) and the windows that the program builds: the conversation clicked through its window,
	// a chatter line barked, a trigger zone entered; and in the start, a fallen companion mourned.
	[Collection("Engine")]
	public class ConversationJobsTests : IDisposable
	{
		private static readonly Guid SampleConversation = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a1001");
		private static readonly Guid SampleQuest = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a2001");
		private static readonly Guid Townsfolk = new Guid("8c2f4e6a-1b3d-4c5e-9f70-2a4b6c8d0e01");
		private static readonly Guid CompanionID = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a5004");

		private readonly GameObject m_player, m_companion, m_globals;

		public ConversationJobsTests()
		{
			ScriptManager.LoadScripts();
			TestEnvironment.Managers();
			m_globals = new GameObject("t-talk globals");
			m_globals.AddComponent<GlobalVariables>();
			m_player = Spawn("player");
			m_companion = Spawn("companion");
			GameState.PlayerCharacter = m_player.GetComponent<Player>();
			PartyManager.Instance.AddToParty(m_companion, PartyMemberType.Primary, PartyMemberStatus.InactiveAvailable, PartyManager.AddToPartyFlags.None);
		}

		public void Dispose()
		{
			PartyManager.Instance.RemoveFromParty(m_companion);
			UnityEngine.Object.DestroyImmediate(m_companion);
			UnityEngine.Object.DestroyImmediate(m_player);
			UnityEngine.Object.DestroyImmediate(m_globals);
		}

		private static GameObject Spawn(string prefab)
		{
			return ResourceManager.InstantiateObject<GameObject>(ResourceManager.LoadAsset(prefab, AssetBundleHint.Characters));
		}

		private static void Frames(int count)
		{
			for (int i = 0; i < count; i++) PlayerLoop.RunFrame(0.1f);
		}

		private static UIConversationResponse[] Answers()
		{
			return UIConversationManager.Instance.GetComponentsInChildren<UIConversationResponse>(false).Where(r => r.Node != null).ToArray();
		}

		// The answers' clicks play the conversation to its end: its scripts set the global, start and complete the quest, raise the
		// faction's reputation (whose new rank runs the faction's global script) and the companion's relationship with the player; a second run no longer shows the failing answer.
		[Fact]
		public void TheSampleConversationClickedThroughItsWindowRunsItsScriptsAndHidesTheAnswerThatNoLongerPasses()
		{
			Scripts.SetGlobalValue("sample_talked", 0);
			Scripts.SetGlobalValue("sample_townsfolk_liked", 0);
			QuestManager.Instance.Load(new System.IO.BinaryReader(new System.IO.MemoryStream(new byte[4])), QuestManager.Instance.GetSaveVersion());
			CompanionGameData companion = CompanionManager.GetCompanionData(CompanionID);
			ReputationManager.Instance.GetReputation(ResourceManager.GetGameDataObject<FactionGameData>(Townsfolk)).Positive = 0;
			Assert.True(Conditionals.IsReputation(Townsfolk, RankType.Default, 0, Operator.EqualTo));

			ConversationManager.Instance.StartConversation(SampleConversation, 0, m_player);
			Frames(3);
			Assert.True(UIConversationManager.Instance.IsVisible);
			Assert.Equal(new[] { "1. No. Let us talk.", "2. Farewell.", "3. Show me your wares." }, Answers().Select(a => a.Label.text));
			Answers()[0].gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
			Frames(3);
			Assert.Empty(Answers());
			UIConversationManager.Instance.ResponseBox.Responses.ContinueButton.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
			Frames(3);

			Assert.False(UIConversationManager.Instance.IsVisible);
			Assert.False(ConversationManager.Instance.IsConversationOrSIRunning());
			Assert.Equal(1, GlobalVariables.Instance.GetVariable("sample_talked"));
			Assert.True(Conditionals.HasConversationNodeBeenPlayed(SampleConversation, 4));
			Assert.False(Conditionals.HasConversationNodeBeenPlayed(SampleConversation, 3));
			Assert.True(Conditionals.IsQuestCompleted(SampleQuest));
			Assert.Equal("A Word with a Stranger", QuestManager.Instance.GetLoadedQuestList().Single().GetQuestTitle());
			// The journal, opened as its HUD button opens it, lists the quest by its title on its Quests screen.
			Assert.True(UISingletonHudWindow<UIJournalManager>.Instance.Toggle());
			Assert.Equal(new[] { "A Word with a Stranger" }, UIJournalManager.Instance.TreeList.RootItem.Children.Select(row => row.Text));
			UIJournalManager.Instance.HideWindow();
			Assert.True(Conditionals.IsReputation(Townsfolk, RankType.Good, 1, Operator.EqualTo));
			// The rank that the change reaches runs the faction's global script for it.
			Assert.Equal(1, GlobalVariables.Instance.GetVariable("sample_townsfolk_liked"));
			Assert.Equal(3, PartyManager.Instance.GetPlayerRelationshipValue(companion));

			ConversationManager.Instance.StartConversation(SampleConversation, 0, m_player);
			Frames(3);
			Assert.Equal(new[] { "1. Farewell.", "2. Show me your wares." }, Answers().Select(a => a.Label.text));
			Answers()[0].gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
			Frames(3);
			Assert.False(UIConversationManager.Instance.IsVisible);
		}

		// A conversation started while a hostile prepares to act holds it in its cinematic idle; once the conversation ends and its
		// window closes, the creature's fight is on top again.
		[Fact]
		public void AConversationBesideAHostileHoldsItIdleUntilItClosesAndItsFightGoesOn()
		{
			GameObject beast = TestEnvironment.Character("creature_hostile");
			try
			{
				Frames(2);
				AIController ai = beast.GetComponent<AIController>();
				ai.BehaviorStack.PushBehavior(AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(m_player, true), true);
				ConversationManager.Instance.StartConversation(SampleConversation, 0, m_player);
				Frames(3);
				Assert.Equal(AIBehaviorType.CinematicIdle, ai.GetCurrentBehaviorType());
				UIConversationManager.Instance.End();
				Frames(3);
				Assert.False(UIConversationManager.Instance.IsVisible);
				Assert.Equal(AIBehaviorType.PreparingToAct, ai.GetCurrentBehaviorType());
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(beast);
			}
		}

		[Fact]
		public void AChatterEventThatTheSpeakersFileHoldsIsBarkedWithItsLine()
		{
			ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.PartyAllyDeath, m_player);
			Frames(2);
			UIBarkString bark = Assert.Single(UIBarkstringManager.Instance.GetActiveBarks());
			Assert.Equal(m_player, bark.GetSpeaker());
			Assert.Equal("No! We have lost a friend!", bark.Label.text);
		}

		// In the start: the companion brought down makes the player speak, and the chatter's variable names the fallen companion.
		[Fact]
		public void AFallenCompanionIsTheOneTheChatterNames()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "FindObject companion", "FindObject player",
					"Eval \"ChatterIsPartyKnockOut {companion}\"", "Damage {companion} 10000", "Eval \"ChatterIsPartyKnockOut {companion}\"",
					"Eval \"ChatterIsPartyKnockOut {player}\"", "Eval \"ChatterIsPartyMemberDeath {companion}\"");
				// Brought to 0 health, a party member with injuries to spare is knocked out, not killed: the knock-out's variable names it.
				Assert.Matches(@"ChatterIsPartyKnockOut \S+ = False[\s\S]*ChatterIsPartyKnockOut \S+ = True[\s\S]*ChatterIsPartyKnockOut \S+ = False[\s\S]*ChatterIsPartyMemberDeath \S+ = False", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// A character, whose prefab carries the collider and the rigid body, fires a trigger zone once it walks into it.
		[Fact]
		public void ACharacterWalkingIntoATriggerZoneFiresIt()
		{
			Scripts.SetGlobalValue("sample_talked", 0);
			var zone = new GameObject("t-talk zone");
			zone.transform.position = new Vector3(20f, 0f, 0f);
			var box = zone.AddComponent<BoxCollider>();
			box.isTrigger = true;
			GameObject beast = TestEnvironment.Character("creature_hostile");
			var trigger = zone.AddComponent<TriggerGlobalVar>();
			trigger.GlobalVariable = "sample_talked";
			trigger.Value = 5;
			trigger.PartyMembersOnly = false;
			try
			{
				Frames(2);
				Assert.Equal(0, GlobalVariables.Instance.GetVariable("sample_talked"));
				beast.transform.position = zone.transform.position;
				Frames(2);
				Assert.Equal(5, GlobalVariables.Instance.GetVariable("sample_talked"));
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(zone);
				UnityEngine.Object.DestroyImmediate(beast);
			}
		}
	}
}
