/*
 * The popup row of formation buttons on the action bar: Toggle opens or closes it, each of its
 * buttons bound to its formation as it opens; a click on one of its buttons closes it; hovering
 * keeps it open.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIFormationSet : SingletonBehavior<UIFormationSet>
	{
		public GameObject Content;

		public bool IsOpen { get { return Content ? Content.activeSelf : gameObject.activeSelf; } }
		public bool ChildHovered { get; private set; }

		public void Toggle()
		{
			SetOpen(!IsOpen);
		}

		private void SetOpen(bool open)
		{
			if (!Content)
				return;
			// The row's buttons are handed their formations in order, once the formation manager holds them.
			if (open && FormationManager.Instance)
			{
				UIFormationButton[] buttons = Content.GetComponentsInChildren<UIFormationButton>(true);
				for (int i = 0; i < buttons.Length && i < FormationManager.Instance.GetFormationCount(); ++i)
					buttons[i].SetFormation(i);
			}
			Content.SetActive(open);
		}

		public void OnChildClick(GameObject child)
		{
			SetOpen(false);
		}

		public void OnChildHover(GameObject child, bool over)
		{
			ChildHovered = over;
		}
	}
}
