/*
 * Builds one subrace toggle for each character-creation subrace of the race selected in the
 * creation manager, and rebuilds the list whenever the populator is enabled. The root template
 * must carry a UICharacterCreationSubraceSetter. Each clone is named after its subrace type and
 * given its toggle state, and then the template is hidden.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationSubracePopulator : UIPopulator
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Repopulate();
        }

        private UICharacterCreationSubraceSetter ActivateClone(SubraceGameData subrace)
        {
            UICharacterCreationSubraceSetter clone = ActivateClone<UICharacterCreationSubraceSetter>();
            clone.Subrace = subrace;
            return clone;
        }

        private void Repopulate()
        {
            // Without the setter component on the template, no clones are made and an error is
            // logged.
            if (RootPopulatedObject.GetComponent<UICharacterCreationSubraceSetter>())
            {
                List<SubraceGameData> subraces = UICharacterCreationManager.Instance.SelectedObject.Race.CharacterCreationSubraces;

                // Old clones are cleared first, so enabling again does not duplicate buttons.
                ClearClones();
                for (int i = 0; i < subraces.Count; i++)
                {
                    UICharacterCreationSubraceSetter subraceSetter = ActivateClone(subraces[i]);
                    subraceSetter.gameObject.name = "Subrace_" + subraceSetter.Subrace.Type;
                    // Sets the new clone's toggle state now rather than waiting for the next value
                    // change.
                    subraceSetter.SignalValueChanged(CharacterCreationValueType.Subrace);
                }
                RootPopulatedObject.SetActive(false);
            }
            else
            {
                Debug.LogError("Error: RootPopulatedObject on " + name + " is missing its UICharacterCreationRaceSubraceSetter component.");
            }
        }
    }
}
