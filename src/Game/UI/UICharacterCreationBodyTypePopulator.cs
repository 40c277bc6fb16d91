/*
 * Each time the component is enabled, rebuilds one body-type toggle per race valid at character
 * creation, skipping Godlike. The template object must carry a body-type setter. Existing clones
 * are cleared before the rebuild, each new clone gets its race and an initial refresh, and then
 * the template itself is hidden.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UICharacterCreationBodyTypePopulator : UIPopulator
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            this.Repopulate();
        }

        private UICharacterCreationBodyTypeSetter ActivateClone(RaceGameData raceData)
        {
            UICharacterCreationBodyTypeSetter clone = base.ActivateClone<UICharacterCreationBodyTypeSetter>();
            clone.RacialBodyType = raceData;
            return clone;
        }

        private void Repopulate()
        {
            // If the template has no setter, nothing is built and an error is logged instead.
            if (this.RootPopulatedObject.GetComponent<UICharacterCreationBodyTypeSetter>())
            {
                List<RaceGameData> characterCreationValidRaces = CharacterProgressionGameData.Instance.CharacterCreationValidRaces;
                // Clearing first keeps repeated enables from stacking duplicate toggles.
                this.ClearClones();
                for (int i = 0; i < characterCreationValidRaces.Count; i++)
                {
                    // Godlike races get no body-type toggle.
                    if (characterCreationValidRaces[i].Type != Race.Godlike)
                    {
                        UICharacterCreationBodyTypeSetter setter = this.ActivateClone(characterCreationValidRaces[i]);
                        // Clones are named "Bodytype_" followed by the race type's name.
                        setter.gameObject.name = "Bodytype_" + setter.RacialBodyType.Type.ToString();
                        // Signalling BodyType lets the new clone compute its toggle state from the
                        // current character.
                        setter.SignalValueChanged(CharacterCreationValueType.BodyType);
                    }
                }
                // The template only serves as the pattern for clones and is not shown itself.
                this.RootPopulatedObject.SetActive(false);
            }
            else
            {
                Debug.LogError("Error: RootPopulatedObject on " + base.name + " is missing its UICharacterCreationRaceTableBodyType component.");
            }
        }
    }
}
