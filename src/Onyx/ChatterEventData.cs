/*
 * Chatter event node that also carries a game data component.
 */
using OEIFormats.FlowCharts.Chatter;
using OEIFormats.FlowCharts;
using Game;

namespace Onyx
{
    public class ChatterEventData : ChatterEventNode
    {
        public GameDataComponent Component;
    }
}
