/*
 * Fills the attached label with the record lines of the character currently selected in the
 * character sheet, rebuilding it each time the character is reloaded.
 */
using System.Text;

using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(TMPro.TextMeshPro))]
    [ClassTooltip("Populates the attached label with information on the selected character's records and performance.")]
    public class UIPartyMemberRecordsGetter : UIParentCharacterSelectorListener
    {
        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();

            UIDraggablePanel draggablePanel = GetComponentInParent<UIDraggablePanel>();

            var strbuilder = new StringBuilder();
            RecordKeeper.Instance.FindCompanions();
            if (draggablePanel)
            {
                draggablePanel.ResetPosition();
            }

            // With no sheet selection the method returns before writing, so the label keeps its
            // previous text.
            if (UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject == null)
            {
                return;
            }
            // Casts 0 to 9 to PersonalStat, one line each, with a blank line between lines but not
            // after the last one.
            for (int n = 0; n < 10; ++n)
            {
                strbuilder.Append(RecordAggregator.GetPersonalStatLine((RecordAggregator.PersonalStat) n, UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject.GetComponent<PartyMemberStats>()));
                if (n != 9)
                {
                    strbuilder.AppendLine();
                    strbuilder.AppendLine();
                }
            }

            strbuilder.AppendLine();

            GetComponent<TMPro.TextMeshPro>().text = strbuilder.ToString();

            // The panel is reset a second time after the label text is replaced.
            if (draggablePanel)
            {
                draggablePanel.ResetPosition();
            }
        }
    }
}
