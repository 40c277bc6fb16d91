/*
 * Hides the head, hair and facial hair option groups when the active character has at most one
 * model variation for them, since there is then nothing to choose. Each time the panel is enabled
 * it asks the creation manager for the variations of each appearance type in turn. It reuses one
 * list, which is cleared between queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [AddComponentMenu("Scripts/Game/UI/CharacterCreation/UICharacterCreationFaceOptionToggle")]
    public class UICharacterCreationFaceOptionToggle : OnyxBehavior
    {
        public GameObject HeadApperance;
        public GameObject FacialHairAppearance;
        public GameObject HairAppearance;

        /// <summary>
        /// Always the manager's active character, unlike other widgets that read it from their
        /// owning controller.
        /// </summary>
        private CharacterCreationCharacter m_character
        {
            get
            {
                return UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            List<string> variations = new List<string>();
            UICharacterCreationManager.GetModelVariations(variations, m_character, UICharacterCreationAppearanceSetter.AppearanceType.Head);
            // Example: a single head variation gives a count of 1, so the head group is hidden;
            // two or more show it.
            if (HeadApperance && variations.Count <= 1)
            {
                HeadApperance.SetActive(false);
            }
            else if (HeadApperance)
            {
                HeadApperance.SetActive(true);
            }

            variations.Clear();
            UICharacterCreationManager.GetModelVariations(variations, m_character, UICharacterCreationAppearanceSetter.AppearanceType.Hair);
            if (HairAppearance && variations.Count <= 1)
            {
                HairAppearance.SetActive(false);
            }
            else if (HairAppearance)
            {
                HairAppearance.SetActive(true);
            }

            variations.Clear();
            UICharacterCreationManager.GetModelVariations(variations, m_character, UICharacterCreationAppearanceSetter.AppearanceType.FacialHair);
            if (FacialHairAppearance && variations.Count <= 1)
            {
                FacialHairAppearance.SetActive(false);
            }
            else if (FacialHairAppearance)
            {
                FacialHairAppearance.SetActive(true);
            }
        }
    }
}
