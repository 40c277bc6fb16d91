/*
 * Each time it is enabled, it rebuilds its children as one clone per disposition game data object
 * loaded through ResourceManager, giving each clone its disposition.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using JetBrains.Annotations;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    [ClassTooltip("Populates a child for each disposition in the game.")]
    public class UIDispositionPopulator : UIPopulator
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Repopulate();
        }

        private void Repopulate()
        {
            var list = new List<DispositionGameData>();
            ResourceManager.GetGameDataObjects(list);
            // Populate(0) is called before the loop, and the clones that follow are activated
            // without an explicit index.
            Populate(0);

            foreach (DispositionGameData item in list)
            {
                var child = ActivateClone<ISelectAnObjectMutable<DispositionGameData>>();
                if (child != null)
                {
                    child.SelectedObject = item;

                    // Player disposition dials are also refreshed once their disposition has been
                    // assigned.
                    if (child is UIPlayerDispositionDial)
                    {
                        (child as UIPlayerDispositionDial).Refresh();
                    }
                }
            }
        }
    }
}
