/*
 * Fills one race row per entry of the selected city's almanac races and passes each row the summed
 * ratio, so every row shows its share of the whole.
 */
namespace Game.UI
{
    using UnityEngine;
    using TMPro;
    using Game.GameData;

    public class UICityAlmanacRacePopulator : UIParentSelectorListenerPopulator<CityGameData>
    {
        protected override void NotifySelectionChanged(CityGameData selection)
        {
            // Sum the total ratio once.
            float total = selection.AlmanacData.GetRacesTotal();
            for (int i = 0; i < selection.AlmanacData.Races.Length; ++i)
            {
                UICityAlmanacRaceGetter getter = ActivateClone<UICityAlmanacRaceGetter>(i);
                getter.Set(selection.AlmanacData.Races[i], total);
            }
            Populate(selection.AlmanacData.Races.Length);

            // The base notification runs last, after all rows have been filled.
            base.NotifySelectionChanged(selection);
        }
    }
}
