/*
 * Fills a sibling UIPopulator with one appearance option per model variation of the configured
 * type. It uses the gender and subrace of whichever parent selector currently holds a character.
 * Each reload fetches the variation paths, writes them into clones by index, and passes the total
 * to Populate.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using JetBrains.Annotations;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    [ClassTooltip("Populates the specified object for each appearance piece of the specified type for the selected character.")]
    [UnityEngine.RequireComponent(typeof(UIPopulator))]
    public class UIModelVariationPopulator : UIParentCharacterSelectorListener
    {
        public UICharacterCreationAppearanceSetter.AppearanceType AppearanceType;

        /// <summary>
        /// Sibling populator taken in OnyxAwake; RequireComponent keeps one on the same object.
        /// </summary>
        private UIPopulator m_populator;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_populator = GetComponent<UIPopulator>();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            Gender gender;
            SubraceGameData subrace;

            // Instance, creation and data selectors are tried in that order, and the first with a
            // non-null selection supplies gender and subrace.
            if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                gender = ParentInstanceSelector.SelectedObject.Gender;
                subrace = ParentInstanceSelector.SelectedObject.SubraceData;
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                // The creation data's gender is cast to Gender here, unlike the other two sources.
                gender = (Gender)ParentCreationSelector.SelectedObject.Gender;
                subrace = ParentCreationSelector.SelectedObject.Subrace;
            }
            else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
            {
                gender = ParentDataSelector.SelectedObject.Gender;
                subrace = ParentDataSelector.SelectedObject.Subrace;
            }
            else
            {
                // With no character in any selector the populator is given zero items and the
                // method stops.
                m_populator.Populate(0);
                return;
            }

            var list = new List<string>();
            UICharacterCreationManager.GetModelVariations(list, gender, subrace, AppearanceType);

            // For these two types an empty path is placed at index 0, so three variations become
            // four options with the empty one first.
            if (AppearanceType == UICharacterCreationAppearanceSetter.AppearanceType.FacialHair || AppearanceType == UICharacterCreationAppearanceSetter.AppearanceType.Head)
            {
                list.Insert(0, string.Empty); // allow clearing for facial hair and head
            }

            for (int i = 0; i < list.Count; ++i)
            {
                // Clone index equals list index, so option order follows the list, including the
                // leading empty entry.
                UICharacterAppearanceOption child = m_populator.ActivateClone<UICharacterAppearanceOption>(i);
                child.Type = AppearanceType;
                child.AppearancePath = list[i];
            }

            m_populator.Populate(list.Count);
        }
    }
}
