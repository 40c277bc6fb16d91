using System;
using System.IO;
using System.Linq;
using Onyx;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.FlowCharts.Quests;
using OEIFormats.FlowCharts.Chatter;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The bundle readers of src/ filling the flow-chart model from the sample files under data/.
	public class DataBundleTests
	{
		private static string Design(string relativePath)
		{
			return Path.Combine(Application.dataPath, "exported", "design", relativePath);
		}

		[Fact]
		public void ConversationBundleReadsNodesLinksConditionalsAndScripts()
		{
			ConversationData conversation = Assert.Single(ConversationBundle.LoadJson(Design("conversations/test/sample.conversationbundle")).DataObjects);
			Assert.Equal(new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a1001"), conversation.ID);
			Assert.IsType<ScriptNode>(conversation.GetNodeByID(0));
			FlowChartNode talk = conversation.GetNodeByID(1);
			Assert.IsType<TalkNode>(talk);
			Assert.Equal(new[] { 2, 3 }, talk.Links.Select(link => link.ToNodeID));
			FlowChartNode response = conversation.GetNodeByID(2);
			ConditionalCall condition = Assert.IsType<ConditionalCall>(Assert.Single(response.Conditionals.Components));
			Assert.Equal(new[] { "sample_talked", "EqualTo", "0" }, condition.Data.Parameters);
			Assert.Equal("Void SetGlobalValue(String, Int32)", Assert.Single(response.OnEnterScripts).Data.FullName);
		}

		[Fact]
		public void ConversationDataManagerReadsTheManifestAndLoadsAConversationByItsGuid()
		{
			Guid id = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a1001");
			ConversationDataManager manager = new ConversationDataManager();
			manager.Init();
			Assert.Equal(id, manager.FindConversationIDByName("sample"));
			ConversationData conversation = manager.LoadConversationData(id);
			Assert.Equal(id, conversation.ID);
			Assert.Equal(4, conversation.Nodes.Count);
			Assert.Null(manager.LoadConversationData(Guid.NewGuid()));
		}

		[Fact]
		public void AMissingConversationFileGivesAnEmptyBundle()
		{
			Assert.Empty(ConversationBundle.LoadJson(Design("conversations/none.conversationbundle")).DataObjects ?? new System.Collections.Generic.List<ConversationData>());
		}

		[Fact]
		public void QuestBundleReadsObjectivesAndTheirExitConditions()
		{
			QuestData quest = Assert.Single(QuestBundle.LoadJson(Design("quests/sample.questbundle")).DataObjects);
			Assert.IsType<QuestNode>(quest.GetNodeByID(0));
			FlowChartLink exit = Assert.Single(quest.GetNodeByID(1).Links);
			Assert.Equal(2, exit.ToNodeID);
			Assert.True(((QuestLink)exit).RequiredToExitObjective);
			Assert.Single(exit.Conditionals.Components);
		}

		[Fact]
		public void ChatterBundleReadsItsEventNodeWithTheGamesComponent()
		{
			ChatterData chatter = Assert.Single(ChatterBundle.LoadJson(Design("chatter/sample.chatterbundle")).DataObjects);
			Assert.Equal(2, chatter.Nodes.Count);
			Assert.IsType<ChatterEventData>(chatter.GetNodeByID(0));
		}

		[Fact]
		public void GlobalScriptBundleReadsScriptsAndExpressions()
		{
			GlobalScriptBundle bundle = GlobalScriptBundle.LoadJson(Design("globalscripts/sample.globalscriptbundle"));
			Assert.Equal("Void SetGlobalValue(String, Int32)", Assert.Single(Assert.Single(bundle.GlobalScripts).ScriptCalls).Data.FullName);
			Assert.Single(Assert.Single(bundle.GlobalExpressions).Expression.Components);
		}
	}
}
