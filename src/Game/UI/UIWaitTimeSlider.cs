/*
 * Drives the wait-hours slider, whose setting is the hour count minus one. Changes are saved to
 * player prefs and refresh the wake-time and interval labels. NotifyWillStartWait locks the slider
 * and records the start and duration so Update can fill the progress bar. ResetAll unlocks the
 * slider and empties the bar. In edit mode, Update only stretches the bar across the slider's
 * pixel span.
 */
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class UIWaitTimeSlider : MonoBehaviour
	{
		#region UnityMessages
		private void OnEnable()
		{
			if( Application.isPlaying )
			{
				RefreshLabels();
				RefreshMarkers();
			}
		}

		private void Awake()
		{
			m_slider = GetComponent<UILinearPuckSlider>();
			// Removing before adding keeps a single subscription if Awake runs again.
			m_slider.OnChanged -= this.OnSliderChanged;
			m_slider.OnChanged += this.OnSliderChanged;

			// Setting 0 stands for one hour, so a 5-hour duration gives setting 4.
			m_slider.Setting = Resting.WaitDuration.TotalHours - 1;

			m_progressBar.fillAmount = 0f;
			m_markers = GetComponentsInChildren<UIWaitTimeSliderMarker>();
		}

		private void Update()
		{
			if( Application.isPlaying )
			{
				// Fill is SettingRatio times the fraction of the wait elapsed. With a ratio of 0.5
				// and 3 of 6 hours gone it is 0.25, so a full wait ends the bar at the puck's
				// position.
				m_progressBar.fillAmount = m_slider.SettingRatio * (WorldTime.Instance.CurrentTime.TotalSeconds - m_waitStartTime.TotalSeconds) / m_waitDuration.TotalSeconds;
			}
			else
			{
				m_progressBar.transform.localPosition = new Vector3( m_slider.PuckMin, m_progressBar.transform.localPosition.y, m_progressBar.transform.localPosition.z );
				m_progressBar.transform.localScale = new Vector3( m_slider.PixelRange, m_progressBar.transform.localScale.y, m_progressBar.transform.localScale.z );
			}
		}
		#endregion

		#region Member Functions
		public void NotifyWillStartWait( GameTimeInterval duration )
		{
			m_slider.enabled = false;
			m_waitStartTime = new GameDateTime( WorldTime.Instance.CurrentTime );
			m_waitDuration = duration;
		}

		public void ResetAll()
		{
			m_slider.enabled = true;
			m_waitStartTime = new GameDateTime( WorldTime.Instance.CurrentTime );
			m_progressBar.fillAmount = 0;
		}

		public void RefreshMarkers()
		{
			if( WorldTime.Instance )
			{
				foreach( UIWaitTimeSliderMarker marker in m_markers )
				{
					// Markers are placed against the current hour of day; for example, 50400
					// seconds today gives 14.
					marker.Reposition( m_slider.PuckMin, m_slider.PuckMax, m_slider.Range, WorldTime.Instance.TotalSecondsToday / 3600f );
				}
			}
		}

		public void RefreshLabels()
		{
			if( WorldTime.Instance )
			{
				GameDateTime wakeTime = new GameDateTime( WorldTime.Instance.CurrentTime );
				wakeTime += Resting.WaitDuration;
				PredictionLabel.text = wakeTime.Format( GuiStringTable.GetText( 264 ) ) + GuiStringTable.Format( 1731, wakeTime.GetTimeOfDayName() );
				IntervalLabel.text = GuiStringTable.Format( TextUtils.SwitchPlural( 4246, 2584, Resting.WaitDuration.TotalHours ), Resting.WaitDuration.TotalHours );
			}
		}

		private void OnSliderChanged( UIPuckSlider sender, int newSetting )
		{
			// Stores the real hour count, the inverse of the minus one applied in Awake.
			PlayerPrefs.SetInt( "DefaultWaitHours", newSetting + 1 );

			RefreshLabels();
		}
		#endregion

		#region Inspector Variables
		[SerializeField] UISprite m_progressBar;

		public TMPro.TextMeshPro PredictionLabel;
		public TMPro.TextMeshPro IntervalLabel;
		#endregion

		#region Member Variables
		UILinearPuckSlider m_slider;

		GameDateTime m_waitStartTime;
		GameTimeInterval m_waitDuration = new GameTimeInterval();
		UIWaitTimeSliderMarker[] m_markers;
		#endregion
	}
}
