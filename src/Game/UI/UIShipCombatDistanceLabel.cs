/*
 * Ticker label that shows the current duel distance, rounded to the nearest integer and formatted
 * with GUI string 1533.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIShipCombatDistanceLabel : UITickerNumber
	{
		public override float CurrentValue
		{
			get { return ShipDuelManager.Instance.CurrentState.Distance; }
		}

		protected override void UpdateText()
		{
			m_label.text = GuiStringTable.Format( 1533, IntUtils.ToStringObfuscate( Mathf.RoundToInt( DisplayedValue ) ) );
		}
	}
}
