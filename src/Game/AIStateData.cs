/*
 * One node of an AI behaviour's chart: a state of the behaviour. Its component says which state it
 * is (the AI manager makes the registered state class for that component type) and holds the
 * state's settings; the node's scripts run on entering, updating and leaving it.
 */
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
    public class AIStateData : FlowChartNode
    {
        public GameDataComponent Component;
    }
}
