/*
 * Decision-tree selection orders, PriorityOrder at zero as default, each with a spaced label.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AIDecisionTreeSelectionType
	{
		[Description("Priority Order")]
		PriorityOrder,
		[Description("Random Order")]
		RandomOrder,
		[Description("Round Robin")]
		RoundRobin,
		[Description("Highest Power Level")]
		HighestPowerLevel
	}
}
