/*
 * Points at the action-history box of the turn that has just begun, using sibling TweenPosition
 * and TweenRotation components. OnTurnStart rotates the pointer toward the opponent or the player
 * side. It then slides the pointer vertically to that turn's clone from the matching history
 * populator. ResetToWaiting parks the pointer at the waiting marker's height at start.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIShipCombatCurrentTurnPointer : OnyxBehavior
	{
		[SerializeField]
		private Transform m_waitingPosition;
		[SerializeField]
		private UIShipDuelActionHistoryPopulator m_playerTurns;
		[SerializeField]
		private UIShipDuelActionHistoryPopulator m_opponentTurns;

		private TweenPosition m_positionTween;
		private TweenRotation m_rotationTween;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			ShipDuelManager.Instance.OnTurnStart.Subscribe( OnTurnStart );
			m_positionTween = GetComponent<TweenPosition>();
			m_rotationTween = GetComponent<TweenRotation>();
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if ( ShipDuelManager.Instance )
			{
				ShipDuelManager.Instance.OnTurnStart.UnsubscribeSafe( OnTurnStart );
			}
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			ResetToWaiting();
		}

		private void OnTurnStart( ShipDuelParticipant actor, ShipDuelTurnKey turnKey )
		{
			Transform thisTransform = transform;
			Transform boxTransform = null;

			m_rotationTween.from = thisTransform.rotation.eulerAngles;
			if ( actor == ShipDuelParticipant.Opponent )
			{
				// Opponent turns rotate to 179 degrees about z, and player turns rotate back to 0;
				// the rotation starts from the current angle.
				m_rotationTween.to = new Vector3( 0, 0, 179 );
				boxTransform = m_opponentTurns.GetClone( turnKey.Turn ).transform;
			}
			else
			{
				m_rotationTween.to = new Vector3( 0, 0, 0 );
				boxTransform = m_playerTurns.GetClone( turnKey.Turn ).transform;
			}
			Vector3 from = thisTransform.localPosition;
			Vector3 endWorldPos = boxTransform.transform.position;

			// When the target box lies above the pointer, the slide starts from the waiting height
			// and not the current height, so the pointer moves down from the waiting position
			// rather than up from below.
			if ( endWorldPos.y > thisTransform.position.y )
			{
				from = new Vector3( from.x, thisTransform.parent.InverseTransformPoint( m_waitingPosition.position ).y, from.z );
			}

			m_positionTween.from = from;
			// Only y changes, and x and z keep their starting values. The box's world position is
			// converted into the parent's space because from is a local position.
			Vector3 to = new Vector3( from.x, thisTransform.parent.InverseTransformPoint( boxTransform.transform.position ).y, from.z );
			m_positionTween.to = to;

			// Both tweens are reset before playing, so each turn animates from its newly set start
			// values.
			m_positionTween.ResetToStart();
			m_positionTween.Play();

			m_rotationTween.ResetToStart();
			m_rotationTween.Play();
		}

		private void ResetToWaiting()
		{
			// The tween is disabled first so it stops driving the position before the manual
			// placement below.
			m_positionTween.enabled = false;
			m_positionTween.ResetToStart();
			// World x is set to 0, y to the waiting marker's height, and z is kept. The resulting
			// local position becomes the tween's start.
			transform.position = new Vector3( 0, m_waitingPosition.position.y, transform.position.z );
			m_positionTween.from = transform.localPosition;
		}
	}
}
