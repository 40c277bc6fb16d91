/*
 * Reads the sample conversation and chatter files from the exported design folder and checks the
 * flow-chart model they fill. It covers lookup by name and by GUID, an unknown GUID, a missing
 * file, and the node type of a chatter event.
 */
using System;
using System.IO;
using Onyx;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.FlowCharts.Chatter;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The bundle readers of src/ filling the flow-chart model from the sample files under data/.
	[Collection("Engine")]
	public class DataBundleTests
	{
		private static string Design(string relativePath)
		{
			return Path.Combine(Application.dataPath, "exported", "design", relativePath);
		}

		[Fact]
		public void ConversationDataManagerReadsTheManifestAndLoadsAConversationByItsGuid()
		{
			Guid id = new Guid("6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a1001");
			ConversationDataManager manager = new ConversationDataManager();
			// Init runs before any lookup.
			manager.Init();
			Assert.Equal(id, manager.FindConversationIDByName("sample"));
			ConversationData conversation = manager.LoadConversationData(id);
			Assert.Equal(id, conversation.ID);
			Assert.Equal(6, conversation.Nodes.Count);
			// A GUID absent from the manifest gives null, not an exception.
			Assert.Null(manager.LoadConversationData(Guid.NewGuid()));
		}

		[Fact]
		public void AMissingConversationFileGivesABundleWithoutConversations()
		{
			// The file is absent; LoadJson still returns a bundle, with null DataObjects.
			ConversationBundle bundle = ConversationBundle.LoadJson(Design("conversations/none.conversationbundle"));
			Assert.NotNull(bundle);
			Assert.Null(bundle.DataObjects);
		}

		[Fact]
		public void ChatterBundleReadsItsEventNodeWithTheGamesComponent()
		{
			// Assert.Single returns the only object and fails on zero or several.
			ChatterData chatter = Assert.Single(ChatterBundle.LoadJson(Design("chatter/sample.chatterbundle")).DataObjects);
			Assert.Equal(5, chatter.Nodes.Count);
			Assert.IsType<ChatterEventData>(chatter.GetNodeByID(0));
		}
	}
}
