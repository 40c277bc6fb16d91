/*
 * Shows the picture of the journal's chosen bestiary entry on this object. It loads the current
 * selection at start, then reloads on every selection change until it is destroyed.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
    /// A UITexture that changes its contents to a bestiary image.
    /// </summary>
    [RequireComponent(typeof(UITexture))]
    public class UIJournalBestiaryImage : OnyxBehavior
    {
        /// <summary>
        /// Fetched or added on the first load and reused afterwards, so each change only reassigns
        /// its path.
        /// </summary>
        private UIDynamicLoadTexture m_texture;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // Subscribes in Start, after other objects have run Awake, then shows the entry that
            // is already chosen.
            UISingletonHudWindow<UIJournalManager>.Instance.OnBestiarySelectionChanged += LoadImage;
            LoadImage(UISingletonHudWindow<UIJournalManager>.Instance.CyclopediaCurrentBestiary);
        }

        protected override void OnyxDestroy()
        {
            // Skips unsubscribing when the manager is already gone or null during teardown.
            if (UISingletonHudWindow<UIJournalManager>.Instance)
            {
                UISingletonHudWindow<UIJournalManager>.Instance.OnBestiarySelectionChanged -= LoadImage;
            }

            base.OnyxDestroy();
        }

        private void LoadImage(BestiaryEntryGameData entry)
        {
            if (m_texture == null)
            {
                m_texture = ResourceManager.GetOrAddComponent<UIDynamicLoadTexture>(gameObject);
            }
            m_texture.Path = entry.PicturePath;
        }
    }
}
