/*
 * Rebuilds the mod menu each time it is enabled and whenever ModManager reports that it has
 * finished finding mods. Each rebuild clones one UIModItem per existing mod whose manifest content
 * type is DLCType.None.
 */
using Game;
using Onyx;

namespace Game.UI
{
    public class UIModPopulator : UIPopulator
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Refresh();
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The subscription lasts from Awake to Destroy, so the list also refreshes while
            // disabled.
            ModManager.OnPostFindMods.Subscribe(OnModsChanged);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            ModManager.OnPostFindMods.Unsubscribe(OnModsChanged);
        }

        private void OnModsChanged()
        {
            Refresh();
        }

        public void Refresh()
        {
            Populate(0);

            // Don't show invalid mods in the mod menu.
            int index = 0;
            // index counts only the rows actually shown, and Load uses it to hide the Up button on
            // the first row.
            foreach(var mod in ModManager.GetAllModData())
            {
                if (mod.Exists && mod.Manifest.ContentType == UserGeneratedContentType.Mod)
                {
                    UIModItem item = ActivateClone<UIModItem>();
                    item.Load(mod, index);

                    ++index;
                }
            }
        }
    }
}
