/*
 * On start, it loads every NewGameBonusGroupGameData object from ResourceManager and builds one
 * grid tile per group. SetBonuses repopulates first, then activates each clone explicitly before
 * giving it its group.
 */
using Game.GameData;
using System.Collections.Generic;

using UnityEngine;

namespace Game.UI
{
    public class UINewGameBonusItemGrid : UIPopulator
    {
        protected override void OnyxStart()
        {
            base.OnyxStart();
            List<NewGameBonusGroupGameData> bonuses = new List<NewGameBonusGroupGameData>();
            ResourceManager.GetGameDataObjects(bonuses);
            SetBonuses(bonuses);
        }

        public void SetBonuses(List<NewGameBonusGroupGameData> bonuses)
        {
            Populate();

            for(int i=0;i<bonuses.Count;i++)
            {
                UINewGameBonusGridItem bonusItem = ActivateClone<UINewGameBonusGridItem>();
                bonusItem.gameObject.SetActive(true);
                bonusItem.SetBonusData(bonuses[i]);
            }
        }
    }
}
