/*
 * Shows a crew member's portrait texture, taken from the parent's selected crew instance or else
 * its selected crew data. The texture is cleared when neither is selected.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
	[RequireComponent(typeof(UITexture))]
	public class UIShipCrewPortraitGetter : UIParentShipCrewMemberSelectorListener
	{
		UITexture m_textureWidget;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_textureWidget = GetComponent<UITexture>();
			// Clears the widget's material on awake before any portrait is assigned.
			m_textureWidget.material = null;
		}

		protected override void ReloadCharacter()
		{
			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				m_textureWidget.mainTexture = ParentInstanceSelector.SelectedObject.GetPortrait();
			}
			else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
			{
				m_textureWidget.mainTexture = ParentDataSelector.SelectedObject.GetPortrait();
			}
			else
			{
				// No selection clears the texture instead of keeping the last portrait.
				m_textureWidget.mainTexture = null;
			}
		}
	}
}
