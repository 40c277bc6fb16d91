/*
 * An action node of an AI decision tree: its component (an AIActionComponent) says which ability,
 * item or weapon switch to use; the targeting nodes linked from it choose the target.
 */
using OEIFormats.FlowCharts;

namespace Onyx
{
	public class AIActionData : FlowChartNode
	{
		public GameDataComponent Component;

		public override string ToString()
		{
			if (this.Component != null)
				return this.Component.GetType().ToString() + " " + base.ToString();
			else
				return base.ToString();
		}
	}
}
