/*
 * Rewrites a TextMesh Pro label every frame with the current world time and date, in one of three
 * layouts chosen by the serialized style.
 */
using TMPro;
using System;
using UnityEngine;

namespace Game.UI
{
    public class UIWorldTimeLabel : MonoBehaviour
    {
        private void Start()
        {
            // Looked up once in Start, so the TextMeshPro component must be on this same object.
            m_label = GetComponent<TextMeshPro>();     
        }

        private void Update()
        {
		    Reload();
        }

		private void Reload()
        {
            switch (m_style)
            {
                case Style.JournalTimestampAndDate:
                    // The journal style passes string-table entry 264 as the time format and puts
                    // the date on a second line.
                    m_label.text = WorldTime.Instance.CurrentTime.Format(GuiStringTable.GetText(264)) + '\n' + WorldTime.Instance.CurrentTime.GetDate();
                    break;
                case Style.CurrentTimeDate:
                    m_label.text = WorldTime.Instance.CurrentTime.GetTime() + GuiStringTable.Comma() + WorldTime.Instance.CurrentTime.GetDate();
                    break;
                case Style.CurrentTimeHhMmDate:
                    m_label.text = WorldTime.Instance.CurrentTime.GetTimeHHMM() + GuiStringTable.Comma() + WorldTime.Instance.CurrentTime.GetDate();
                    break;
                default:
                    // Reached only by a stored Style value outside the three defined ones.
                    throw new NotImplementedException();
            }
        }

        private enum Style
        {
            JournalTimestampAndDate,	// E.g. - 7:54 AM \n July 1, 0336
            CurrentTimeDate,			// E.g. - 7:54 AM, July 1, 0336
            CurrentTimeHhMmDate         // E.g. - 0754, July 1, 0336
        }

        [SerializeField]
        private Style m_style;

        private TextMeshPro m_label;
    }
}
