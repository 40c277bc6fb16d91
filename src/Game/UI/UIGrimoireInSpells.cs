/*
 * At start, adds one spell row per level.
 */
using Onyx;

namespace Game.UI
{
    public class UIGrimoireInSpells : UIPopulator
    {
        protected override void OnyxStart()
        {
            base.OnyxStart();
            for (int i = 0; i < GameData.GlobalGameSettingsGameData.Instance.MaxSpellLevel; ++i)
            {
                UIGrimoireInSpellRow row = ActivateClone<UIGrimoireInSpellRow>();
                // Levels start at 1, because a row shows nothing at level 0.
                row.SpellLevel = i + 1;
            }
        }
    }
}
