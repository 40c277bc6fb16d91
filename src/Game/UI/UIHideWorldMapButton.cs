/*
 * On click, hides the world map only when travel is disallowed.
 */
using Onyx;

namespace Game.UI {
    public class UIHideWorldMapButton : OnyxBehavior
    {
        void OnClick()
        {
            if (!WorldMapGlobal.Instance.AllowTravel)
                WorldMap.Instance.HideWorldMap();
        }
    }
}
