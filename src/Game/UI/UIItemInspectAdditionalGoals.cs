/*
 * Lists a soulbind's unlock goals after the first one. Each goal is a cloned row whose label joins
 * the requirement text and the progress text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class UIItemInspectAdditionalGoalItem : MonoBehaviour
    {
        public TextMeshPro GoalLabel;
    }

    public class UIItemInspectAdditionalGoals : UIPopulator
    {
        public void PopulateAdditionalGoals(Soulbind soulbind)
        {
            // Clearing the rows first means an unbound item, or one with at most one goal, shows
            // no rows.
            Populate(0);

            int numGoals = soulbind.GetUnlockActionCount();
            if (numGoals <= 1 || !soulbind.IsBound)
            {
                return;
            }

            // Goal 0 is skipped, so three goals produce rows for goals 1 and 2. A row without the
            // goal component stays blank.
            for (int i = 1; i < numGoals; i++)
            {
                var item = ActivateClone();
                var comp = item.GetComponentInChildren<UIItemInspectAdditionalGoalItem>();
                if (comp)
                {
                    comp.GoalLabel.text = soulbind.GetNextRequirementString(i) + " " + soulbind.GetProgressString(i);
                }
            }
        }
    }
}
