/*
 * An AI decision tree: a chart of conditional, action and targeting nodes that the AI walks from
 * its root (node 0) to choose an action. Its component holds the tree's settings. Read from the
 * decision tree bundles, or generated from a custom behaviour; the tree being evaluated is kept
 * in s_CurrentDecisionTreeProcessing for the conditionals that ask about it. This is the one
 * decision tree class: callers that named the maker's format type now name this one.
 */
using System.IO;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Onyx
{
	public class AIDecisionTreeData : FlowChartData
	{
		public static AIDecisionTreeData s_CurrentDecisionTreeProcessing;

		public GameDataComponent Component;

		public string DebugName { get; set; }

		/// <summary>
		/// Reads one decision tree file; null when it can't be read.
		/// </summary>
		public static AIDecisionTreeData Load(string filename)
		{
			if (!File.Exists(filename))
			{
				return null;
			}
			using (StreamReader streamReader = new StreamReader(filename))
			{
				using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
				{
					return DataBundle<AIDecisionTreeData>.Serializer.Deserialize<AIDecisionTreeData>(jsonReader);
				}
			}
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(DebugName) ? base.ToString() : DebugName;
		}
	}
}
