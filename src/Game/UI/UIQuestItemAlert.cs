/*
 * Pulses its object's colour between white and black while the player's stash reports a new quest
 * item, and stops the pulse on click. The tween is built once, on the first enable, and its state
 * is re-evaluated on every enable.
 */
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIQuestItemAlert : MonoBehaviour
	{
		#region UnityMessages

		private void OnEnable()
		{
			// The tween is created here and nowhere else, so OnClick relies on the object having
			// been enabled at least once.
			if(m_Alerter == null)
			{
				m_Alerter = ResourceManager.AddComponent<TweenColor>( this.gameObject );

				m_Alerter.from = Color.white;
				m_Alerter.to = Color.black;
				m_Alerter.style = UITweener.Style.PingPong;
				m_Alerter.duration = 0.4f;
				m_Alerter.ResetToStart();
				m_Alerter.enabled = false;
			}

			// When there is no player character, the tween keeps whatever state it already had.
			if( GameState.PlayerCharacter )
			{
				StashInventory questInventory = GameState.PlayerCharacter.Inventory.StashInventory;
				if( questInventory != null && questInventory.HasNewQuestItem )
				{
					m_Alerter.Play( true );
				}
				else
				{
					m_Alerter.ResetToStart();
					m_Alerter.enabled = false;
				}
			}
		}

		private void OnClick()
		{
			m_Alerter.ResetToStart();
			m_Alerter.enabled = false;
		}

		private void OnDestroy()
		{
			this.NullOutObjectReferences();
		}
		#endregion
		#region Member Variables
		TweenColor m_Alerter;
		#endregion
	}
}
