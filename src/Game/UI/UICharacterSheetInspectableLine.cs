/*
 * A clickable label for one inspectable item: SetContent stores it and shows its indented name,
 * clicking opens it in the inspector, and SetNone clears it.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterSheetInspectableLine : MonoBehaviour
	{
		public TMPro.TextMeshPro Label;

		private IInspectable m_content;

		private void OnClick()
		{
			UIItemInspectManager.Examine(m_content);
		}

		public void SetContent(IInspectable content, int indentLevel = 0)
		{
			m_content = content;
			if (indentLevel <= 0)
			{
				Label.text = m_content.GetName();
			}
			else
			{
				// Each level adds three spaces before a dash; level 2 gives six spaces then "-
				// Name".
				Label.text = new string(' ', indentLevel * 3) + "- " + m_content.GetName();
			}
		}

		public void SetNone()
		{
			m_content = null;
			Label.text = GuiStringTable.GetText(GuiStrings.GuiNone);
		}
	}
}
