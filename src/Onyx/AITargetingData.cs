/*
 * Extends the flowchart targeting node with a game data component, whose type name prefixes the
 * node's text when one is set.
 */
namespace Onyx
{
    public class AITargetingData : OEIFormats.FlowCharts.AI.AITargetingNode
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
