// Stands in for the maker's OEIFormats.FlowCharts.Chatter, .Verbs and .AI: chatter files, chatter lines and decision-tree nodes.
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts.Conversations;

namespace OEIFormats.FlowCharts.Chatter
{
	/// <summary>The start of a chatter chain, fired by a game event; the game's subclass holds the event.</summary>
	public class ChatterEventNode : DialogueNode
	{
	}

	public class ChatterLink : FlowChartLink
	{
		public int RandomWeight { get; set; } = 1;
	}

	public class ChatterData : FlowChartData
	{
		/// <summary>Node ID to the line's audio index ("ch_prefix_index").</summary>
		public Dictionary<int, string> AudioLookup { get; set; } = new Dictionary<int, string>();
		/// <summary>String tables of the lines: node N's text is entry N % 10000 of table N / 10000.</summary>
		public List<string> StringTableFilenames { get; set; } = new List<string>();

		public static ChatterData Load(string filename)
		{
			return FormatJson.Load<ChatterData>(filename);
		}
	}

	/// <summary>Lists the recorded variants of chatter lines: "name" plays as name, name_v1, name_v2, ...</summary>
	public class ChatterVariantManifestData
	{
		public class Entry
		{
			public string Filename { get; set; } = string.Empty;
			public List<int> VariantIDs { get; set; } = new List<int>();

			public List<int> GetVariantIDs()
			{
				return new List<int>(VariantIDs);
			}
		}

		public List<Entry> Entries { get; set; } = new List<Entry>();

		public static ChatterVariantManifestData LoadJson(string filename)
		{
			return FormatJson.Load<ChatterVariantManifestData>(filename) ?? new ChatterVariantManifestData();
		}
	}
}

namespace OEIFormats.FlowCharts.Verbs
{
	/// <summary>A chatter line said by the chatter's speaker.</summary>
	public class ChatterNode : DialogueNode
	{
	}
}

namespace OEIFormats.FlowCharts.AI
{
	public enum DecisionTreePlayType
	{
		First,
		Random
	}

	/// <summary>A decision-tree branch: when its conditionals pass, one of its links is followed (the first valid, or a weighted random one).</summary>
	public class AIConditionalNode : FlowChartNode
	{
		public DecisionTreePlayType PlayType { get; set; }
	}

	/// <summary>A decision-tree leaf choosing targets; the game's subclass holds the targeting settings.</summary>
	public class AITargetingNode : FlowChartNode
	{
		/// <summary>The scripts that rank the candidate targets, in order.</summary>
		public List<ScriptCall> TargetingPreferences { get; set; } = new List<ScriptCall>();
	}

	public class TargetingNodeInfo
	{
	}

	public class AIDecisionTreeLink : FlowChartLink
	{
		public int RandomWeight { get; set; } = 1;

		public AIDecisionTreeLink()
		{
		}

		public AIDecisionTreeLink(int fromNodeID, int toNodeID) : base(fromNodeID, toNodeID)
		{
		}
	}
}
