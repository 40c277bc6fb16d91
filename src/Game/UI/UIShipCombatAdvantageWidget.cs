/*
 * Shows whether the configured participant holds the duel advantage by switching the sibling
 * UISprite's sprite. It refreshes at the start of each round through ShipDuelManager's
 * OnRoundStart event.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
	[RequireComponent( typeof( UISprite ) )]
	public class UIShipCombatAdvantageWidget : OnyxBehavior
	{
		[SerializeField]
		private ShipDuelParticipant m_participant;
		[SerializeField]
		private string m_unknownSprite;
		[SerializeField]
		private string m_advantageSprite;
		[SerializeField]
		private string m_disadvantageSprite;

		private UISprite m_sprite;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_sprite = GetComponent<UISprite>();
			ShipDuelManager.Instance.OnRoundStart.Subscribe( OnRoundStart );
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if ( ShipDuelManager.Instance )
			{
				// Checked because the manager may already be destroyed when this widget is torn
				// down.
				ShipDuelManager.Instance.OnRoundStart.UnsubscribeSafe( OnRoundStart );
			}
		}

		private void OnRoundStart( int round )
		{
			Refresh();
		}

		public void Refresh()
		{
			// Any other advantage value, including one for neither side, shows the disadvantage
			// sprite.
			if ( ShipDuelManager.Instance.CurrentState.Advantage == m_participant )
			{
				m_sprite.spriteName = m_advantageSprite;
			}
			else
			{
				m_sprite.spriteName = m_disadvantageSprite;
			}

			// Resizes the sprite to the new sprite's native dimensions.
			m_sprite.MakePixelPerfect();
		}
	}
}
