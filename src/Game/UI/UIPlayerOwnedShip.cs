/*
 * Displays one player-owned ship as an icon slot. SetData fills the icon from the ship, and the
 * plain or selected border is shown depending on whether ShipManager reports the ship as active. A
 * click makes this ship active, and the resulting active-ship event refreshes the borders of every
 * enabled slot. The event subscription is held only while enabled, so enabling re-checks the
 * border.
 */
using System;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
	public class UIPlayerOwnedShip : OnyxBehavior
	{
		[Tooltip("The sprite object for the icon.")]
		public UISprite IconSprite;
		[Tooltip("The object for the border.")]
		public GameObject BorderSprite;
		[Tooltip("The object for the border when this ship is the active ship.")]
		public GameObject SelectedBorderSprite;

		private ShipConfiguration m_PlayerOwnedShip;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			ShipManager.OnActiveShipChanged.Subscribe(OnActiveShipChanged);
			UpdateSelection();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			ShipManager.OnActiveShipChanged.UnsubscribeSafe(OnActiveShipChanged);
		}

		private void OnClick()
		{
			// Clicking an empty slot does nothing.
			if (m_PlayerOwnedShip != null)
			{
				SingletonBehavior<ShipManager>.Instance.ActivateShip(m_PlayerOwnedShip.ShipData);
			}
		}

		public void SetData(ShipConfiguration ship)
		{
			m_PlayerOwnedShip = ship;

			// An empty slot gets no icon and the plain border, set directly, so UpdateSelection is
			// skipped.
			if (m_PlayerOwnedShip == null)
			{
				IconSprite.enabled = false;
				BorderSprite.SetActive(true);
				SelectedBorderSprite.SetActive(false);
				return;
			}

			IconSprite.enabled = true;
			m_PlayerOwnedShip.GetSpriteIcon().CopyDataToSprite(IconSprite);
			IconSprite.MakePixelPerfect();
			UpdateSelection();
		}

		private void OnActiveShipChanged(ShipGameData ship)
		{
			UpdateSelection();
		}

		private void UpdateSelection()
		{
			// A null ship always takes the else branch and shows the plain border.
			if (m_PlayerOwnedShip != null && SingletonBehavior<ShipManager>.Instance.IsShipActive(m_PlayerOwnedShip.ShipData))
			{
				BorderSprite.SetActive(false);
				SelectedBorderSprite.SetActive(true);
			}
			else
			{
				BorderSprite.SetActive(true);
				SelectedBorderSprite.SetActive(false);
			}
		}
	}
}
