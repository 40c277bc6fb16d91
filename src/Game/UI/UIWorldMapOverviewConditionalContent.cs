/*
 * Shows its GameObject only while the given world map matches ForMap and the given stage equals
 * ForStage, and hides it otherwise.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UIWorldMapOverviewConditionalContent : OnyxBehavior
    {
        public WorldMapGameDataReference ForMap;
        public int ForStage;

        public void UpdateEnabled(WorldMapGameData map, int stage)
        {
            gameObject.SetActive
            (
                map == ForMap.Data &&
                stage == ForStage
            );
        }
    }
}
