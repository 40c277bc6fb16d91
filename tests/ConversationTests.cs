/*
 * Plays the sample conversation, quest and global script through the game's managers and
 * ScriptManager, with the global variable "sample_talked" as the state that each one reads or
 * sets. The constructor loads the scripts, builds the managers and adds a GlobalVariables
 * component on a root object that Dispose destroys. Each test first sets the variable to 0, then
 * checks how setting it to 1 changes what passes: a response hides, the quest's objective
 * completes, the global conditional turns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.FlowCharts.Quests;
using OEIFormats.GlobalScripts;
using Onyx;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Conversations, quests and global scripts: the sample data played through the game's managers and ScriptManager.
	[Collection("Engine")]
	public class ConversationTests : IDisposable
	{
		/// <summary>
		/// IDs of objects in the sample data; they must match that data or the lookups find
		/// nothing.
		/// </summary>
		private static readonly Guid SampleConversation = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a1001");
		private static readonly Guid SampleQuest = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a2001");
		private static readonly Guid SampleScript = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a4001");
		private static readonly Guid SampleExpression = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a4002");

		private readonly GameObject m_root;

		public ConversationTests()
		{
			ScriptManager.LoadScripts();
			// The quest manager of the in-game global prefab and the conversation manager among the global managers.
			TestEnvironment.Managers();
			// Holds the GlobalVariables component that the scripts and conditionals below read and
			// write.
			m_root = new GameObject("t-flow conversation");
			m_root.AddComponent<GlobalVariables>();
		}

		public void Dispose()
		{
			UnityEngine.Object.DestroyImmediate(m_root);
		}

		[Fact]
		public void SampleConversationOffersBothResponsesAndTheChosenOneSetsTheGlobal()
		{
			// At 0 the first response's conditional passes; choosing it sets the variable to 1,
			// after which the same response fails.
			Scripts.SetGlobalValue("sample_talked", 0);
			FlowChartPlayer player = ConversationManager.Instance.StartConversation(SampleConversation, m_root);
			Conversation conversation = Assert.IsType<Conversation>(player.CurrentFlowChart);
			Assert.IsType<TalkNode>(conversation.GetActiveNode(player));
			List<PlayerResponseNode> responses = conversation.GetResponseNodes(player);
			// The sample conversation offers three responses, with node IDs 2, 3 and 5.
			Assert.Equal(new[] { 2, 3, 5 }, responses.Select(node => node.NodeID));
			Assert.True(conversation.PassesConditionalsEx(responses[0], player));

			conversation.MoveToNode(responses[0].NodeID, player);
			Assert.Equal(1, GlobalVariables.Instance.GetVariable("sample_talked"));
			Assert.False(conversation.PassesConditionalsEx(responses[0], player));
			Assert.True(ConversationManager.Instance.HasConversationNodeBeenPlayed(SampleConversation, 2));

			ConversationManager.Instance.EndConversation(player);
			Assert.True(player.Completed);
			Assert.False(ConversationManager.Instance.IsConversationOrSIRunning());
		}

		[Fact]
		public void SampleQuestStartsAndItsObjectiveCompletesOnceTheGlobalIsSet()
		{
			// No quest begun yet (the sample conversation starts this one), as a save with no quests leaves the manager.
			QuestManager.Instance.Load(new System.IO.BinaryReader(new System.IO.MemoryStream(new byte[4])), QuestManager.Instance.GetSaveVersion());
			var reached = new List<int>();
			// Records each node the quest reaches. The repeated advance while the variable is
			// still 0 adds nothing, so the list ends as 1, 2.
			QuestManager.Instance.OnQuestUpdated += (quest, node) => reached.Add(node.NodeID);
			Scripts.SetGlobalValue("sample_talked", 0);

			// The first advance starts the quest on node 1, and it stays there until the variable
			// is 1.
			QuestManager.Instance.AdvanceQuest(SampleQuest);
			Assert.True(Conditionals.HasQuestStarted(SampleQuest));
			Assert.True(Conditionals.IsQuestOnNode(SampleQuest, 1));
			QuestManager.Instance.AdvanceQuest(SampleQuest);
			Assert.True(Conditionals.IsQuestOnNode(SampleQuest, 1));
			Assert.False(Conditionals.IsQuestCompleted(SampleQuest));

			Scripts.SetGlobalValue("sample_talked", 1);
			QuestManager.Instance.AdvanceQuest(SampleQuest);
			Assert.True(Conditionals.IsQuestOnNode(SampleQuest, 2));
			Assert.True(Conditionals.IsQuestCompleted(SampleQuest));
			Assert.Equal(new[] { 1, 2 }, reached);
		}

		[Fact]
		public void GlobalScriptRunsAndGlobalConditionalEvaluatesThroughScriptManager()
		{
			// Loads the bundle that GetGlobalScriptData and the global conditional look the script
			// up in.
			ResourceManager.LoadGlobalScriptBundle();
			Scripts.SetGlobalValue("sample_talked", 0);
			Assert.False(Conditionals.CallGlobalConditional(SampleExpression));

			GlobalScriptData script = ResourceManager.GlobalScriptDataManager.GetGlobalScriptData(SampleScript);
			// Runs each of the script's calls directly, catching errors rather than throwing them.
			foreach (ScriptCall call in script.ScriptCalls)
				ScriptManager.ExecuteScript(call, ExceptionMode.Catch);
			Assert.Equal(1, GlobalVariables.Instance.GetVariable("sample_talked"));
			Assert.True(Conditionals.CallGlobalConditional(SampleExpression));
			// A Guid with no global conditional behind it answers false.
			Assert.False(Conditionals.CallGlobalConditional(Guid.NewGuid()));
		}
	}
}
