/*
 * Creates one portrait setter per portrait option and marks the character's current portrait.
 * Setter i always shows option i, so the two lists share indices. OnyxAwake populates the setters
 * and selects the default. Each enable reselects the default and, until one full pass completes,
 * loads thumbnails one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationPortraitPopulator : UIPopulator
    {
        private bool m_initialized;
        private List<UICharacterCreationPortraitSetter> m_setters = new List<UICharacterCreationPortraitSetter>();

        private static CharacterCreationCharacter Character { get { return UICharacterCreationManager.Instance.ActiveCharacter; } }

        public static List<string> PortraitOptions
        {
            get
            {
                if (UICharacterCustomizeManager.NeedsPortraitCaching) { UICharacterCustomizeManager.LoadPortraitCache(); }
                return UICharacterCustomizeManager.PortraitOptions;
            }
        }

        public void SelectDefaultPortrait()
        {
            // The stored path is matched with PathComparer. If it is not among the options (-1),
            // the index linked to the character's gender and race is used instead.
            int targetIndex = UICharacterCustomizeManager.PortraitOptions.IndexOf(Character.CharacterPortraitSmallPath, Onyx.PathComparer.Instance);

            if (targetIndex < 0)
            {
                targetIndex = UICharacterCustomizeManager.GetPortraitIndexFor((Gender)Character.Gender, (Race)Character.Race);
            }

            m_setters[targetIndex].SetPortraitTexture(PortraitOptions[targetIndex], targetIndex);
            m_setters[targetIndex].Set();
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Reading PortraitOptions here loads the cache if needed. SelectDefaultPortrait relies
            // on that, because it reads the manager's list directly.
            Populate(PortraitOptions.Count);

            // Build the list of setters to avoid repeatedly searching the clones.
            m_setters.Clear();
            m_setters.AddRange(m_clones.Select(s => s.GetComponent<UICharacterCreationPortraitSetter>()));

            // This will effectively select the default even if the portrait is hidden because it was customized.
            SelectDefaultPortrait();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            StartCoroutine(LoadPortraits());
        }

        public IEnumerator LoadPortraits()
        {
            SelectDefaultPortrait();

            if (!m_initialized)
            {
                for (int i = 0; i < m_setters.Count; i++)
                {
                    m_setters[i].SetPortraitTexture(PortraitOptions[i], i);

                    // Yields after each thumbnail to spread loading over frames. A pass that is
                    // cut short leaves m_initialized false, so the next enable starts again from
                    // index 0.
                    yield return null;
                }

                m_initialized = true;
            }
        }
    }
}
