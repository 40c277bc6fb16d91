/*
 * A dropdown of the AI scripts (decision trees) a party member can follow; each entry names its
 * tree and describes it when hovered.
 */
using Onyx;
using Game.GameData;

namespace Game.UI
{
	public class UICharacterAiScriptDropdown : OnyxBehavior
	{
		public class AIDecisionTreeDropdownItem
		{
			public readonly AIDecisionTreeData DecisionTree;

			public AIDecisionTreeDropdownItem(AIDecisionTreeData decisionTree)
			{
				DecisionTree = decisionTree;
			}

			private AIDecisionTreeDataComponent Component
			{
				get { return DecisionTree != null ? DecisionTree.Component as AIDecisionTreeDataComponent : null; }
			}

			public string GetDisplayDescription()
			{
				return Component != null ? Component.GetDisplayDescription() : string.Empty;
			}

			public override string ToString()
			{
				return Component != null ? Component.GetDisplayName() : string.Empty;
			}
		}
	}
}
