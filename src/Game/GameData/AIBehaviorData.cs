/*
 * One AI behaviour as read from the AI behaviour bundles: a chart whose nodes are the behaviour's
 * states (AIStateData) and whose component (AIBehaviorDataComponent) holds its settings. The
 * resource manager copies those settings (name, priority, queueing and cancelling rules) onto the
 * behaviour when the bundle loads, with the chart's behaviour script node.
 */
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using Onyx;

namespace Game.GameData
{
    public class AIBehaviorData : FlowChartData
    {
        public GameDataComponent Component;

        public string DebugName { get; set; }
        public int Priority { get; set; }
        public bool CanBeCancelledByUser { get; set; }
        public bool AllowsQueueing { get; set; }
        public bool CanBeQueuedIfLowerPriority { get; set; }
        public bool StopMovementOnEnter { get; set; }

        /// <summary>The node (-200) whose scripts run for the whole behaviour.</summary>
        public ScriptNode BehaviorScriptNode { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DebugName) ? base.ToString() : DebugName;
        }
    }
}
