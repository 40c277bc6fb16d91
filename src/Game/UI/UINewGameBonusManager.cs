/*
 * Works as the single detail panel for new game bonuses: its title and description are blanked
 * each time it is enabled, then filled from a bonus group whenever a grid tile reports a hover.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UINewGameBonusManager : SingletonBehavior<UINewGameBonusManager>
    {
        public TMPro.TextMeshPro BonusTitle;
        public TMPro.TextMeshPro DescriptionText;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            BonusTitle.text = string.Empty;
            DescriptionText.text = string.Empty;
        }

        public void HandleHover(NewGameBonusGroupGameData bonus)
        {
            BonusTitle.text = bonus.GetDisplayString();
            DescriptionText.text = bonus.GetDescriptionString();
        }
    }
}
