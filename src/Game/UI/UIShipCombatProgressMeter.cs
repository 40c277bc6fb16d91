/*
 * Base for meters tied to a selected ship configuration. Each frame it draws a current bar and up
 * to two projected bars from abstract getters. It hides the whole meter once current progress
 * reaches 1. Any sprite may be left unassigned, and each is updated only when set.
 */
using UnityEngine;

namespace Game.UI
{
	public abstract class UIShipCombatProgressMeter : UIParentSelectorListener<ShipConfiguration>
	{
		[SerializeField]
		private UISprite m_progressBar;
		[SerializeField]
		private UISprite m_projectedProgressBar;
		[SerializeField]
		private UISprite m_projectedProgressBar2;
		[SerializeField]
		private UISprite m_barFrame;

		public abstract float GetCurrentProgress();
		public abstract float GetProjectedProgress1();
		public abstract float GetProjectedProgress2();

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// Read once and reused for both the bar fill and the visibility decision.
			float currentProgress = GetCurrentProgress();
			if ( m_progressBar != null )
			{
				// Fill values are clamped to 0..1, so a getter returning out-of-range values
				// cannot overfill or underfill the bar.
				m_progressBar.fillAmount = Mathf.Clamp01( currentProgress );
			}
			if ( m_projectedProgressBar != null )
			{
				m_projectedProgressBar.fillAmount = Mathf.Clamp01( GetProjectedProgress1() );
			}
			if ( m_projectedProgressBar2 != null )
			{
				m_projectedProgressBar2.fillAmount = Mathf.Clamp01( GetProjectedProgress2() );
			}

			// don't show the meter at all if healed to max
			float alpha = ( currentProgress >= 1.0f ) ? 0.0f : 1.0f;
			if ( m_barFrame != null ) { m_barFrame.alpha = alpha; }
			if ( m_projectedProgressBar != null ) { m_projectedProgressBar.alpha = alpha; }
			if ( m_projectedProgressBar2 != null ) { m_projectedProgressBar2.alpha = alpha; }
			if ( m_progressBar != null ) { m_progressBar.alpha = alpha; }
		}
	}
}
