/*
 * Shows one ship-duel event from this widget's own selection: the event's icon goes to m_icon and
 * its tick string to m_label, each only if that field is assigned.
 */
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIShipDuelUpcomingEventWidget : UISelectAnObject<ShipState.IEvent>
	{
		[SerializeField]
		private UISprite m_icon;
		[SerializeField]
		private TMP_Text m_label;

		protected override void NotifySelectionChanged(ShipState.IEvent selection)
		{
			base.NotifySelectionChanged(selection);
			if (m_icon != null)
			{
				selection.GetSpriteIcon().CopyDataToSprite(m_icon);
			}
			if (m_label != null)
			{
				m_label.text = selection.GetTickString();
			}
		}
	}
}
