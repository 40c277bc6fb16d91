/*
 * Rebuilds a list with one UIShipTrophyIcon clone per trophy held by ShipManager every time it is
 * enabled.
 */
using Onyx;

namespace Game.UI
{
    public class UIShipTrophyPopulator : UIPopulator
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            InitializeTrophies();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
        }

        private void InitializeTrophies()
        {
            // Populate(0) comes first, then one clone per trophy follows in ShipManager's list
            // order.
            Populate(0);
            
            var trophyList = SingletonBehavior<ShipManager>.Instance.Trophies;

            for (int i = 0; i < trophyList.Count; i++)
            {
                AddTrophy(trophyList[i]);
            }
        }

        private void AddTrophy(GameData.ShipTrophyGameData trophyData)
        {
            var instance = ActivateClone();

            // Clones lacking UIShipTrophyIcon are activated but get no data.
            var iconWidget = instance.GetComponent<UIShipTrophyIcon>();
            if (iconWidget != null)
            {
                iconWidget.SelectedObject = trophyData;
            }
        }
    }
}
