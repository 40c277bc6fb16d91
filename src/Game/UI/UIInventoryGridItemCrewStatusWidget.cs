/*
 * Shows an injured, occupied or overboard icon for the crew member in the parent slot. While that
 * icon shows, an optional companion widget is hidden. During a ship combat encounter with a ship
 * selector above it, status is read from the selected ship's duel state. Otherwise only injury is
 * checked, through the severe injury manager. The widget also follows the current member's
 * event-assignment changes and reloads on them.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UISprite))]
	public class UIInventoryGridItemCrewStatusWidget : UIInventoryGridItemDependentBehavior
	{
		[Tooltip("A widget to hide when this one is active.")]
		[SerializeField]
		private UIWidget m_hideWidget;

		[Tooltip("Is this widget in a ship event?")]
		[SerializeField]
		private bool m_isEvent;

		private UISprite m_sprite;

		/// <summary>
		/// This selector is looked up before base.FindParent, because that call ends in Reload,
		/// which reads it.
		/// </summary>
		private ISelectAnObject<ShipConfiguration> m_parentShipSelector;

		/// <summary>
		/// Stores the member whose event handler is attached, so the handler can be removed when
		/// the slot shows someone else or the widget is destroyed.
		/// </summary>
		private ShipCrewMember m_subscribedCrewmember;

		protected override void OnyxAwake()
		{
			// The sprite is fetched before base awake, since base awake reaches Reload through
			// FindParent.
			m_sprite = GetComponent<UISprite>();
			base.OnyxAwake();
		}

		public override void FindParent()
		{
			m_parentShipSelector = UIWindowManager.FindParentISelectAnObject<ShipConfiguration>(base.transform);
			base.FindParent();
		}

		protected override void OnyxDestroy()
		{
			if (m_subscribedCrewmember != null)
			{
				m_subscribedCrewmember.OnEventAssignmentChanged.Unsubscribe(OnCrewEventAssignmentChanged);
				m_subscribedCrewmember = null;
			}
			base.OnyxDestroy();
		}

		private void OnCrewEventAssignmentChanged(ShipCrewMember crewMember)
		{
			Reload(ParentGridItem);
		}

		protected override void Reload(UIInventoryBaseGridItem gridItem)
		{
			base.Reload(gridItem);
			UIInventoryGridItem inventoryItem = gridItem as UIInventoryGridItem;
			UIInventoryGridReferenceItem referenceItem = gridItem as UIInventoryGridReferenceItem;
			Item item = ((inventoryItem != null) ? inventoryItem.Item : null) ?? ((referenceItem != null) ? referenceItem.ItemReference : null);
			ShipCrewMember shipCrewMember = item as ShipCrewMember;
			// The handler is swapped only when the member instance changes, so repeated reloads do
			// not stack subscriptions.
			if (m_subscribedCrewmember != shipCrewMember)
			{
				if (m_subscribedCrewmember != null)
				{
					m_subscribedCrewmember.OnEventAssignmentChanged.Unsubscribe(OnCrewEventAssignmentChanged);
				}
				m_subscribedCrewmember = shipCrewMember;
				if (m_subscribedCrewmember != null)
				{
					m_subscribedCrewmember.OnEventAssignmentChanged.Subscribe(OnCrewEventAssignmentChanged);
				}
			}
			if (shipCrewMember == null)
			{
				m_sprite.enabled = false;
				if ((bool)m_hideWidget)
				{
					m_hideWidget.enabled = true;
				}
			}
			bool isInjured = false;
			bool isOccupied = false;
			bool isOverboard = false;
			if (m_parentShipSelector != null && (bool)SingletonBehavior<ShipDuelManager>.Instance && ShipDuelManager.IsInCombatEncounter() && SingletonBehavior<ShipDuelManager>.Instance.CurrentState != null)
			{
				ShipState ship = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(m_parentShipSelector.SelectedObject);
				if (ship != null)
				{
					isInjured = ship.IsCrewMemberInjured(shipCrewMember);
					// Inside an event widget, being assigned to an event does not count as
					// occupied.
					isOccupied = ship.IsCrewMemberAssignedToEvent(shipCrewMember) && !m_isEvent;
					isOverboard = ship.IsCrewMemberOverboard(shipCrewMember);
				}
			}
			else
			{
				isInjured = shipCrewMember != null && SingletonBehavior<SevereInjuryManager>.Instance.CharacterHasInjury(shipCrewMember);
			}
			string spriteName = string.Empty;
			// Injured beats occupied, and occupied beats overboard; a member who is both injured
			// and overboard shows the injured icon.
			if (isInjured)
			{
				spriteName = "ic_crew_injured";
			}
			else if (isOccupied)
			{
				spriteName = "ic_crew_occupied";
			}
			else if (isOverboard)
			{
				spriteName = "ic_crew_overboard";
			}
			if (!string.IsNullOrEmpty(spriteName))
			{
				m_sprite.enabled = true;
				m_sprite.spriteName = spriteName;
				if ((bool)m_hideWidget)
				{
					m_hideWidget.enabled = false;
				}
			}
			else
			{
				m_sprite.enabled = false;
				if ((bool)m_hideWidget)
				{
					m_hideWidget.enabled = true;
				}
			}
		}
	}
}
