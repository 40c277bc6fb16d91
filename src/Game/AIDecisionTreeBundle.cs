using Game.AI;
using OEIFormats.FlowCharts.AI;
using Onyx;
using System.Collections.Generic;

namespace Game
{
	namespace AI
	{
		/// <summary>
		/// AI bundle that holds all the AI Decision Trees
		/// </summary>
		public class AIDecisionTreeBundle : DataBundle<AIDecisionTreeData>
		{
			/// <summary>
			/// Loads the decision tree bundle from disk
			/// </summary>
			/// <param name="filename"></param>
			/// <returns></returns>
			static public new AIDecisionTreeBundle LoadJson(string filename)
			{
				return LoadJson<AIDecisionTreeBundle>(filename);
			}

			/// <summary>
			/// Exposes a general list whenever needed
			/// </summary>
			public override List<AIDecisionTreeData> DataObjects
			{
				get
				{
					return AIDecisionTrees;
				}
			}

			/// <summary>
			/// Holds the decision trees we will return on load
			/// </summary>
			List<AIDecisionTreeData>	AIDecisionTrees = new List<AIDecisionTreeData>();
		}
	}
}
