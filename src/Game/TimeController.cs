/*
 * Decides the engine's Time.timeScale from several inputs: a stored player speed (normal, slow or
 * fast), player and UI pause flags, cutscenes and conversations, combat speed, and god-challenge
 * limits. Speed and pause setters store their state and then call UpdateTimeScale, which applies a
 * fixed priority: debug override, then pause, then cinematics at 1, then combat speed, then the
 * player speed. OnyxUpdate reapplies that result every frame outside loading and reads the speed
 * hotkeys. It also keeps frame-time helpers, such as a clamped and smoothed unscaled delta for UI.
 * Challenge flags are static and are refreshed whenever the enabled challenge list changes.
 */
using UnityEngine;
using System;
using Game.UI;
using Game.GameData;
using Onyx;

namespace Game
{
	/// <summary> Handles the pausing and slowing of game time. </summary>
	public class TimeController : SingletonBehavior<TimeController>
	{
		// interface -----------------------------------------------------------
		/// <summary> We set a hard cap on the maximum frame delta for UIs. Should reduce jumpy UIs dramatically.</summary>
		private static float s_maxUnscaledDeltaTime = 0.1f;
		/// <summary>
		/// TimeScale is compared against these fields with ==, so the Slow and Fast getters only
		/// recognize a speed that was set from exactly these values.
		/// </summary>
		public float NormalTime = 1f;
		public float SlowTime = 0.2f;
		public float FastTime = 1.8f;
		[NonSerialized]
		public float OverrideTime = -1f;
		/// <summary>
		/// When set, UpdateTimeScale never produces a pause from either the player flag or the UI
		/// flag.
		/// </summary>
		public bool ProhibitPause { get; set; }
		private bool m_PlayerPaused;
		private bool m_UiPaused;

		/// <summary>
		/// Both flags start false and change only when the enabled challenge list raises
		/// ListChanged.
		/// </summary>
		private static bool s_godChallengeDisablesPause;
		private static bool s_godChallengeDisablesSlow;

		/// <summary>
		/// Setting this reapplies Time.timeScale at once. While combat, a pause or a cutscene takes
		/// priority, the stored value waits until they end.
		/// </summary>
		private float TimeScale
		{
			get { return m_TimeScale; }
			set
			{
				m_TimeScale = value;
				UpdateTimeScale();
			}
		}
		private float m_TimeScale;
		/// <summary>Provides deltaTime that cannot be changed by time manipulation.</summary>
		public static float UnscaledDeltaTime 
		{
			get { return Time.unscaledDeltaTime < s_maxUnscaledDeltaTime ? Time.unscaledDeltaTime : s_maxUnscaledDeltaTime; }
		}
		/// <summary>Return 0 if dialogue is active otherwise normal frame delta.</summary>
		public static float DialogueSafeDeltaTime { get { return UIConversationManager.SingletonWindowActive() ? 0.0f : Time.deltaTime; } }
		/// <summary>Provide the deltaTime without showing any time-speedup.</summary>
		public static float NotSpedUpDeltaTime 
		{
			get 
			{
				float unspedUpDeltaTime = Time.deltaTime;
				if(Time.timeScale > 1.0f)
				{
					// Only speed-ups are undone: at timeScale 1.8 a 0.036 s delta becomes 0.02 s,
					// while a 0.2 scale is left as it is.
					unspedUpDeltaTime /= Time.timeScale;
				}
				return unspedUpDeltaTime;
			}
		}
		private static float m_previousSmoothUnscaledDeltaTime = 0;
		private static float m_smoothUnscaledDeltaTime = 0;
		/// <summary>Provides deltaTime that cannot be changed by time manipulation. It is a smoothed version of UnscaledDeltaTime</summary>
		public static float SmoothUnscaledDeltaTime 
		{
			get { return m_smoothUnscaledDeltaTime < s_maxUnscaledDeltaTime ? m_smoothUnscaledDeltaTime : s_maxUnscaledDeltaTime; }
		}
		public float RealtimeSinceStartupThisFrame { get; private set; }
		/// <summary>
		/// When we get it the game has not been paused or speed-changed. This allows us to have a time since startup when the game was actually running
		/// and hence could not have been time-changed to create strange orders. 
		/// </summary>
		public float GameTimeSinceStartup { get; private set; }

		// Methods --------------------------------------------------------------
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Leaving combat switches from CombatSpeed back to the player speed, so the scale is
			// reapplied at that moment.
			GameState.OnCombatEnd.Subscribe(OnCombatEnd);
			GameTimeSinceStartup = 0.0f;
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();

			// Assigns the backing field directly, so the engine scale is first applied by the next
			// OnyxUpdate.
			m_TimeScale = NormalTime;
		}

		protected override void OnyxDestroy()
		{
			OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatEnd, OnCombatEnd);
			base.OnyxDestroy();
		}

		private void OnCombatEnd()
		{
			UpdateTimeScale();
		}

		static TimeController()
		{
			// Registered once, when the type is first used, so challenge changes update the static
			// flags whether or not an instance exists.
			GameState.Option.EnabledGodChallenges.ListChanged += OnGodChallengesChanged;
		}

		private static void OnGodChallengesChanged(object sender, System.ComponentModel.ListChangedEventArgs args)
		{
			UpdateGodChallenges();
		}

		// Logic methods
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			RealtimeSinceStartupThisFrame = Time.realtimeSinceStartup;
			// Accumulates scaled time, so it stops during a pause and grows 1.8 times as fast in
			// fast mode.
			GameTimeSinceStartup += Time.deltaTime;
			float previousToNewRatio = 0.2f;
			// An exponential average that gives the new frame 20% weight: a previous 0.02 s and a
			// clamped new 0.05 s give 0.2*0.05 + 0.8*0.02 = 0.026 s.
			m_smoothUnscaledDeltaTime = previousToNewRatio * UnscaledDeltaTime + (1.0f - previousToNewRatio) * m_previousSmoothUnscaledDeltaTime;
			m_previousSmoothUnscaledDeltaTime = m_smoothUnscaledDeltaTime;

			// Drops a stored speed that is no longer allowed, for example fast mode after the HUD
			// enters its minimal state.
			if (!CanUseSlowMode && TimeScale == SlowTime)
				TimeScale = 1f;
			if (!CanUseFastMode && TimeScale == FastTime)
				TimeScale = 1f;

			// While loading, the engine scale is left as it is.
			if (!GameState.IsLoading)
				UpdateTimeScale();

			// input
			if (UIWindowManager.KeyInputAvailable) // if no dialogs are open, can use. note the flipped naming
			{
				if (GameInput.GetControlDown(MappedControl.RESTORE_SPEED, true))
				{
					TimeScale = NormalTime;
				}
				else if (GameInput.GetControlDown(MappedControl.SLOW_TOGGLE, true))
				{
					ToggleSlow();
				}
				else if (GameInput.GetControlDown(MappedControl.FAST_TOGGLE, true))
				{
					ToggleFast();
				}
				else if (GameInput.GetControlDown( MappedControl.GAME_SPEED_CYCLE, true ) )
				{
					// Because CanUseSlowMode is false, Slow = true falls through to resetting fast
					// to normal, so the cycle runs fast, normal, fast.
					if (Fast)
					{
						Slow = true;
					} else if (Slow)
					{
						Slow = false;
					} else if (CanUseFastMode)
					{
						Fast = true;
					} else if ( CanUseSlowMode )
					{
						Slow = true;
					}
				}
			}
		}

		//get
		public bool CanUseSlowMode { get { return false; } }
		/// <summary>
		/// Fast mode is allowed when there is no HUD or the HUD is not in its minimal state.
		/// </summary>
		public bool CanUseFastMode { get { return SingletonBehavior<InGameHUD>.Instance == null || !SingletonBehavior<InGameHUD>.Instance.GetMinimalUIStateActivate(); } }
		//set
		public bool Slow
		{
			get { return TimeScale == SlowTime; }
			set
			{
				if (value && CanUseSlowMode)
				{
					// Clears a player pause before switching to slow speed.
					IsSafePaused = false;
					TimeScale = SlowTime;
				}
				else if (TimeScale == SlowTime)
					TimeScale = NormalTime;
				else if (TimeScale == FastTime)
					TimeScale = NormalTime;

				UpdateTimeScale();
			}
		}
		public bool Fast
		{
			get { return TimeScale == FastTime; }
			set
			{
				if (value && CanUseFastMode)
					TimeScale = FastTime;
				else if (TimeScale == FastTime)
					TimeScale = NormalTime;
				else if (TimeScale == SlowTime)
					TimeScale = NormalTime;

				UpdateTimeScale();
			}
		}
		/// <summary>
		/// Toggles pause rather than only restoring speed. When paused, it unpauses and restores
		/// NormalTime; otherwise it requests a pause through IsSafePaused, which may refuse.
		/// </summary>
		public void SetNormal()
		{
			if (IsPaused)
			{
				IsSafePaused = false;
				TimeScale = NormalTime;
			}
			else
			{
				IsSafePaused = true;
				UpdateTimeScale();
			}
		}
		public void ToggleSlow()
		{
			if (TimeScale == SlowTime)
				TimeScale = NormalTime;
			else if (CanUseSlowMode)
				TimeScale = SlowTime;

			UpdateTimeScale();
		}
		public void ToggleFast()
		{
			if (TimeScale == FastTime)
				TimeScale = NormalTime;
			else if (CanUseFastMode)
				TimeScale = FastTime;

			UpdateTimeScale();
		}

		public static bool IsSafeToPause
		{
			get
			{
				// Pausing is refused while player safe mode is on or input is disabled or blocked.
				if (GameState.PlayerSafeMode  
					|| GameInput.DisableInput
					|| GameInput.BlockAllKeys)
				{
					return false;
				}
				
				return true;
			}
		}

		public static bool IsPlayerPauseAllowed { get { return !s_godChallengeDisablesPause; } }

		/// <summary> Pause and ensures that everything will clear up before the pause kicks in. </summary>
		public bool IsSafePaused
		{
			get { return IsPaused; }
			set
			{
				if (value)
				{
					// Only requests to pause are checked; unpausing always goes through.
					if ( !IsSafeToPause || !IsPlayerPauseAllowed )
						return;
				}
				IsPaused = value;
			}
		}

		public bool IsPlayerPaused
		{
			get { return m_PlayerPaused; }
		}

		public bool IsPaused
		{
			// True for any zero engine scale, so a UI pause also counts.
			get { return (Time.timeScale == 0); }
			private set
			{
				// Stores the player's request, which takes no effect while a challenge forbids
				// pausing or ProhibitPause is set.
				m_PlayerPaused = value;
				UpdateTimeScale();
			}
		}

		public bool IsUiPaused
		{
			get
			{
				return m_UiPaused;
			}
			set
			{
				m_UiPaused = value;
				UpdateTimeScale();
			}
		}

		public void UpdateTimeScale()
		{
			if (OverrideTime != -1 && !m_PlayerPaused)
			{
				// this is not very safe in the least, but is meant for debugging purposes only
				Time.timeScale = OverrideTime;
			}
			else
			{
				// For example, a UI pause during a conversation still gives 0, because pause is
				// checked before cutscenes and conversations.
				if (((m_PlayerPaused && IsPlayerPauseAllowed) || m_UiPaused) && !ProhibitPause)
				{
					Time.timeScale = 0;
				}
				else if ( Cutscene.CutsceneActive || ConversationManager.Instance.IsConversationOrSIRunning() || CinematicIntroduction.IsAnyIntroductionRunning)
				{
					Time.timeScale = 1;
				}
				else if (GameState.InCombat)
				{
					Time.timeScale = GameState.Option.CombatSpeed;
				}
				else
				{
					Time.timeScale = TimeScale;
				}
			}

			// A slow-disabling challenge raises any positive scale to at least 1, so a CombatSpeed
			// of 0.5 runs at 1. A pause at 0 is left untouched.
			if (Time.timeScale > 0 && s_godChallengeDisablesSlow)
			{
				Time.timeScale = Mathf.Max(1f, Time.timeScale);
			}
		}

		private static void UpdateGodChallenges()
		{
			// Each flag is true when any enabled challenge matches the predicate.
			s_godChallengeDisablesPause = GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.CannotPausePredicate);
			s_godChallengeDisablesSlow = GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.CannotSlowPredicate);
		}
	}
}
