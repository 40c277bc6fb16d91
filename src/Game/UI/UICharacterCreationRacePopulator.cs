/*
 * Fills the race panel every time it is enabled by cloning a prototype once for each race that is
 * valid for character creation. Each clone is a race setter that gets its race, a name and a Race
 * change signal, so it draws its own selected state. The prototype itself is then hidden, and it
 * is used only as the source for copies.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Populates the race panel, which is unique from the other populators because the selections are not tied to the ability list.
    /// </summary>
    public class UICharacterCreationRacePopulator : UIPopulator
    {
        #region Overrides
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Because the panel rebuilds on every enable, changes to the valid race list show up
            // the next time it opens.
            Repopulate();
        }
        #endregion // Overrides

        /// <summary>
        /// Helper method to activate a clone of the prototype object.
        /// </summary>
        /// <param name="raceData">The race this clone will represent.</param>
        /// <returns>The clone this will create.</returns>
        private UICharacterCreationRaceSetter ActivateClone(RaceGameData raceData)
        {
            // The generic base ActivateClone makes the copy. Assigning Race then updates the
            // clone's label and icon through the setter's property.
            UICharacterCreationRaceSetter setter = ActivateClone<UICharacterCreationRaceSetter>();
            setter.Race = raceData;
            return setter;
        }

        /// <summary>
        /// Repopulates the controller with the races that are valid for character creation.
        /// </summary>
        private void Repopulate()
        {
            //First, check that the prototype object has the prototype component.
            if (RootPopulatedObject.GetComponent<UICharacterCreationRaceSetter>())
            {
                //Get the list of races we should create objects for.
                var raceList = CharacterProgressionGameData.Instance.CharacterCreationValidRaces;

                //Get rid of the old clones.
                ClearClones();

                //Process the races.
                for (int x = 0; x < raceList.Count; x++)
                {
                    // With an empty race list no clones are made, but the prototype is still
                    // hidden afterwards.
                    UICharacterCreationRaceSetter clone = ActivateClone(raceList[x]);
                    // Names take the form Race_ followed by the race type, so each clone can be
                    // told apart in the hierarchy.
                    clone.gameObject.name = "Race_" + clone.Race.Type.ToString();
                    // Signalling Race lets the clone compare itself with the character's current
                    // race and show or hide the body-type panel.
                    clone.SignalValueChanged(CharacterCreationValueType.Race);
                }

                //Deactivate the prototype, since it's only for use in cloning.
                RootPopulatedObject.SetActive(false);
            }
            else
            {
                //If there's an error, tell the user about it.
                Debug.LogError("Error: RootPopulatedObject on " + name + " is missing its UICharacterCreationRaceSetter component.");
            }
        }
    }
}
