/*
 * Searches an AI decision tree for an action node whose AIActionComponent refers to a given
 * ability ID.
 */
using Game.GameData;
using OEIFormats.FlowCharts.AI;
using Onyx;
using System;

namespace Game
{
	public static class AIDecisionTreeUtils
	{
		/// <summary>
		/// Scans the nodes in order and returns on the first match. Nodes that are not action
		/// nodes, or whose component is not an AIActionComponent, are skipped; an empty tree gives
		/// false.
		/// </summary>
		public static bool DecisionTreeContainsAbility(AIDecisionTreeData decisionTree, Guid abilityID)
		{
			for(int nodeIndex = 0; nodeIndex < decisionTree.Nodes.Count; ++nodeIndex)
			{
				var node = decisionTree.Nodes[nodeIndex];
				var actionNode = node as AIActionData;

				if(actionNode != null)
				{
					var actionComponent = actionNode.Component as AIActionComponent;
					if(actionComponent != null && actionComponent.AbilityID == abilityID)
						return true;
				}
			}

			return false;
		}
	}
}
