/*
 * Rebuilds the attached label's text from party record statistics each time the component is
 * enabled. It first refreshes the companion lookup in RecordKeeper, then appends the line for each
 * PartyStat value 0 through 12, with blank lines between them. The enclosing draggable panel, if
 * any, has its position reset both before and after the text changes.
 */
namespace Game.UI
{
    using Onyx;
    using System.Text;
    using TMPro;
    using UnityEngine;

    [ClassTooltip("Populates the attached label with information on the entire party's records and performance."), RequireComponent(typeof(TextMeshPro))]
    public class UIPartyRecordsLabel : OnyxBehavior
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            UIDraggablePanel componentInParent = base.GetComponentInParent<UIDraggablePanel>();
            StringBuilder builder = new StringBuilder();
            RecordKeeper.Instance.FindCompanions();
            if (componentInParent != null)
            {
                componentInParent.ResetPosition();
            }
            for (int i = 0; i < 13; i++)
            {
                builder.Append(RecordAggregator.GetPartyStatLine((RecordAggregator.PartyStat) i));
                // No blank line pair follows the last stat (12); a single newline ends the text.
                if (i != 12)
                {
                    builder.AppendLine();
                    builder.AppendLine();
                }
            }
            builder.AppendLine();
            base.GetComponent<TextMeshPro>().text = builder.ToString();
            if (componentInParent != null)
            {
                componentInParent.ResetPosition();
            }
        }
    }
}
