/*
 * Shows a row of clock sprites counting how long a sink-clock event has been running on one
 * participant's ship. Refresh scans each event on that ship for a SinkClock effect, takes the
 * largest RoundsAlive among those events, and fills that many child sprites. It runs at awake and
 * at the start of each of that participant's turns.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
	public class UIShipCombatSinkClock : OnyxBehavior
	{
		[SerializeField]
		private ShipDuelParticipant m_participant;
		[SerializeField]
		private GameObject m_parent;
		private UISprite[] m_children;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			ShipDuelManager.Instance.OnTurnStart.Subscribe( OnTurnStart );
			// Gathered once in hierarchy order, which decides which sprite fills first; this
			// includes any UISprite on this object itself.
			m_children = GetComponentsInChildren<UISprite>();
			Refresh();
		}
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if ( ShipDuelManager.Instance != null )
			{
				ShipDuelManager.Instance.OnTurnStart.UnsubscribeSafe( OnTurnStart );
			}
		}

		private void OnTurnStart( ShipDuelParticipant participant, ShipDuelTurnKey turn )
		{
			if ( participant == m_participant )
			{
				Refresh();
			}
		}

		public void Refresh()
		{
			ShipState ship = ShipDuelManager.Instance.CurrentState.GetShip( m_participant );
			// -1 means no sink-clock event was found, which hides the parent.
			int activeRounds = -1;
			if ( ship != null && ship.ShipEvents != null )
			{
				foreach ( ShipDuelEventInstance eventInstance in ship.ShipEvents )
				{
					foreach ( ShipDuelEventEffect effect in eventInstance.EventData.Effects )
					{
						if ( effect.EventType == ShipDuelEventType.SinkClock )
						{
							activeRounds = Mathf.Max( activeRounds, eventInstance.RoundsAlive );
							// Leaves only the effect loop, so the scan moves on to the next event.
							break;
						}
					}
				}
			}

			m_parent.SetActive( activeRounds >= 0 );
			if ( m_parent.activeSelf )
			{
				for ( int i = 0; i < m_children.Length; ++i )
				{
					// For example, with activeRounds at 2 and four sprites, indices 0 and 1 are
					// filled and indices 2 and 3 are empty.
					m_children[i].spriteName = ( i >= activeRounds ) ? "combatSinkClock_empty" : "combatSinkClock_filled";
				}
			}
		}
	}
}
