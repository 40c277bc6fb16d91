/*
 * Drives a slider from the selected character's recovery progress, refreshing it every update and
 * again whenever the selection changes. The fill is the recovery timer divided by the total
 * recovery time, and the attached colour tween runs only while that ratio is above one.
 */
namespace Game.UI
{
	using UnityEngine;

	[RequireComponent(typeof(UISlider))]
	public class UICharacterRecoverGetter : UIParentSelectorListener<CharacterStats>
	{
		UISlider m_slider;
		TweenColor m_colorTween;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_slider = GetComponent<UISlider>();
			m_colorTween = GetComponent<TweenColor>();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if(m_slider)
			{
				ISelectAnObject<CharacterStats> pSelector = base.ParentSelector;
				if(pSelector != null)
				{
					CharacterStats pSS = pSelector.SelectedObject;
					if(pSS != null)
					{
						float fMaxTime = pSS.TotalRecoveryTime;
						// A zero total would divide by zero, so the slider is emptied instead.
						if(fMaxTime != 0.0f)
						{
							float fValue = pSS.RecoveryTimer/fMaxTime;
							m_slider.sliderValue = fValue;
							bool bColorEnabled = m_colorTween.enabled;
							// Example: a timer of 6 over a total of 4 gives 1.5, which enables the
							// tween, while 3 over 4 gives 0.75 and leaves it off.
							bool bColorTweenEnabled = fValue > 1.0f;
							if(bColorEnabled != bColorTweenEnabled)
							{
								m_colorTween.enabled = bColorTweenEnabled;
								// The tween is touched only when its state must change, and
								// switching it off also resets it to position 0.
								if(!bColorTweenEnabled)
								{
									m_colorTween.ResetTo(0.0f);
								}
							}
						}
						else
						{
							m_slider.sliderValue = 0.0f;
						}
					}
				}
			}
		}
		
		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			OnyxUpdate();
		}
	}
}
