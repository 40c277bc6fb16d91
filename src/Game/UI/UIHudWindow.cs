/*
 * Base of every window of the HUD. ShowWindow asks the window (CanShow) and the UIWindowManager
 * (WindowCanShow), switches the window's content on, registers it as shown and calls Show;
 * HideWindow asks Hide (a window may refuse unless forced), switches the content off and tells the
 * manager, which then wakes the windows that were suspended for this one. While shown on top, the
 * manager hands it the frame's input through HandleInput. A window opened in a variation
 * (ToggleAlt) reads it back from WindowVariation.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIHudWindow : OnyxBehavior
	{
		[Tooltip("The kind of window, for look-ups by type (UIShowWindowButton, audio).")]
		public WindowType WindowType = WindowType.General;

		[Tooltip("The object shown and hidden with the window; without one the window object stays as it is.")]
		public GameObject Window;

		[Tooltip("The game pauses while this window shows.")]
		public bool PausesGame;

		[Tooltip("The rest of the HUD hides while this window shows.")]
		public bool HidesHud;

		[Tooltip("Other windows stay usable beside this one, and opening another window closes it.")]
		public bool Replaceable = true;

		[Tooltip("Mouse clicks and hotkeys reach the world while this window shows.")]
		public bool PassesInput;

		/// When false, the player can't close the window (Toggle); the game's own code still hides it.
		public bool CanDeactivate = true;

		public event Action OnWindowShown;
		public event Action<UIHudWindow> OnWindowHidden;
		public event Action OnHandleInput;

		public bool IsVisible { get; private set; }
		public bool IsSuspended { get; private set; }
		public int WindowVariation { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			if (Window != null && !IsVisible)
				Window.SetActive(false);
			UIWindowManager.RegisterWindow(this);
		}

		protected override void OnyxDestroy()
		{
			if (UIWindowManager.Instance)
				UIWindowManager.Instance.WindowDestroyed(this);
			base.OnyxDestroy();
		}

		public virtual bool CanShow()
		{
			return true;
		}

		public bool CanToggle()
		{
			return IsVisible ? CanDeactivate : CanShow();
		}

		public bool WindowActive()
		{
			return IsVisible && !IsSuspended;
		}

		public bool ShowWindow()
		{
			if (WindowActive())
				return true;
			UIWindowManager manager = UIWindowManager.Instance;
			if (!CanShow() || (manager != null && !manager.WindowCanShow(this)))
				return false;
			IsSuspended = false;
			IsVisible = true;
			if (Window != null)
				Window.SetActive(true);
			if (manager != null)
				manager.WindowShown(this);
			Show();
			// Show may close the window again (nothing to show).
			if (!IsVisible)
				return false;
			if (OnWindowShown != null)
				OnWindowShown();
			return true;
		}

		public bool HideWindow()
		{
			return HideWindow(false);
		}

		/// Returns false when the window refused to close and stays open.
		public bool HideWindow(bool forced)
		{
			if (!IsVisible)
				return true;
			if (!forced && !Hide(false))
				return false;
			if (forced)
				Hide(true);
			IsVisible = false;
			IsSuspended = false;
			if (Window != null)
				Window.SetActive(false);
			if (UIWindowManager.Instance)
				UIWindowManager.Instance.WindowHidden(this);
			if (OnWindowHidden != null)
				OnWindowHidden(this);
			return true;
		}

		public bool Toggle()
		{
			return WindowActive() ? CanDeactivate && HideWindow(false) : ShowWindow();
		}

		/// Shows the window in the given variation, or hides it when it already shows that one.
		public bool ToggleAlt(int variation)
		{
			if (WindowActive() && WindowVariation == variation)
				return HideWindow(false);
			if (IsVisible)
				HideWindow(true);
			WindowVariation = variation;
			return ShowWindow();
		}

		/// Hides the window until the window it was suspended for closes.
		public void Suspend()
		{
			if (!IsVisible || IsSuspended)
				return;
			IsSuspended = true;
			if (Window != null)
				Window.SetActive(false);
		}

		public void Unsuspend(UIHudWindow source)
		{
			if (!IsSuspended)
				return;
			DoUnsuspend();
			Unsuspended(source);
		}

		protected virtual void DoUnsuspend()
		{
			IsSuspended = false;
			if (Window != null)
				Window.SetActive(true);
		}

		protected virtual void Unsuspended(UIHudWindow source)
		{
		}

		/// Called by the manager each frame while this is the top window.
		public virtual void HandleInput()
		{
			if (OnHandleInput != null)
				OnHandleInput();
		}

		protected virtual void Show()
		{
		}

		/// Returns false to stay open; a forced hide ignores the answer.
		protected virtual bool Hide(bool forced)
		{
			return true;
		}
	}
}
