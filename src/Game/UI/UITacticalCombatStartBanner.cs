/*
 * Plays its entry tweens from the start each time combat begins with tactical mode on. The tweens
 * are reset at awake, so the banner stays in its starting pose until then.
 */
using UnityEngine;
using Onyx;
using Game.UI;

namespace Game.UI
{
	public class UITacticalCombatStartBanner : OnyxBehavior 
	{
		[SerializeField] UITweener[] m_enterTweens;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			foreach (UITweener tween in m_enterTweens)
			{
				tween.ResetTo(0);
			}

			TacticalModeManager.OnCombatStart.Subscribe(OnCombatStart);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			TacticalModeManager.OnCombatStart.UnsubscribeSafe(OnCombatStart);
		}

		void OnCombatStart()
		{
			if (TacticalModeManager.IsTacticalModeEnabled)
			{
				foreach (UITweener tween in m_enterTweens)
				{
					tween.ResetTo(0);
					tween.Play(true);
				}
			}
		}
	}
} // Game.UI namespace
