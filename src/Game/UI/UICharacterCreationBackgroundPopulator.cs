/*
 * Each time the component is enabled, fills a list with one toggle per background that the active
 * character's culture offers. The base populator creates the clones, and then the background
 * setter on each clone receives the background at the same index, which also fills that clone's
 * label and icon.
 */
namespace Game.UI
{
    using Game.GameData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class UICharacterCreationBackgroundPopulator : UIPopulator
    {
        /// <summary>
        /// This is a reusable buffer that is refilled on every read of the property below, so any
        /// earlier reference to it reflects only the latest read.
        /// </summary>
        private List<UICharacterCreationBackgroundSetter> s_bgSetters = new List<UICharacterCreationBackgroundSetter>();
        private static Func<GameObject, UICharacterCreationBackgroundSetter> s_extractBGSetter = obj => obj.GetComponent<UICharacterCreationBackgroundSetter>();

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            CultureGameData culture = UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.Culture;
            List<BackgroundGameData> characterCreationBackgrounds = culture.CharacterCreationBackgrounds;
            this.Populate(characterCreationBackgrounds.Count);
            for (int i = 0; i < characterCreationBackgrounds.Count; i++)
            {
                this.m_bgSetters[i].Background = characterCreationBackgrounds[i];
            }
        }

        /// <summary>
        /// Collects each clone's setter component in the base class's clone order. The loop above
        /// relies on the i-th setter matching the i-th background.
        /// </summary>
        private List<UICharacterCreationBackgroundSetter> m_bgSetters
        {
            get
            {
                this.s_bgSetters.Clear();
                this.s_bgSetters.AddRange(from obj in base.m_clones select s_extractBGSetter(obj));
                return this.s_bgSetters;
            }
        }
    }
}
