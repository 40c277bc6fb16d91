/*
 * Fills the recruit list with one adventurer choice for each level below the player's level,
 * unless an enabled challenge prohibits party members, in which case the list is blanked and the
 * error label explains why.
 */
using Game;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIRecruitAdventurersPopulator : UIPopulator
    {
        [SerializeField] private TMP_Text m_errorLabel;

        protected override void OnyxEnable()
        {
            Reload();
        }

        private void Reload()
        {
            var charClasses = GameState.Option.EnabledGodChallenges;

            foreach (var charClass in charClasses)
            {
                if (charClass.ProhibitPartyMembers)
                {
                    // This challenge prohibits party members, so you can't recruit an adventurer.
                    m_errorLabel.text = GuiStringTable.Format(4943, charClass.GetDisplayName());
                    Populate(0);
                    EmptyObjectEnabled = false;
                    return;
                }
            }

            EmptyObjectEnabled = true;
            m_errorLabel.text = string.Empty;

            int level = 1;

            var charStats = ComponentUtils.GetComponent<CharacterStats>(GameState.PlayerCharacter);

            // Without a CharacterStats component the level stays 1, which lists no adventurers.
            if (charStats)
            {
                level = charStats.Level;
            }

            // Example: a level 5 player gets elements for levels 1 to 4 at indices 0 to 3, and
            // Populate receives 4.
            for (int i = 1; i < level; i++)
            {
                var element = ActivateClone<UIRecruitAdventurerElement>(i - 1);

                element.Set(i);
            }

            Populate(level - 1);
        }
    }
}
