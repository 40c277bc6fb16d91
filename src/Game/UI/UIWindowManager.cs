/*
 * Keeps the HUD's windows: every UIHudWindow registers on awake, and shown windows are stacked in
 * the order they opened. The top window receives the frame's input (HandleInput); with no window
 * taking input, OnHandleInput goes to the HUD's hotkeys. SuspendFor hides the open windows until
 * the given one closes. The manager also opens the message boxes, string prompts and progress bars
 * (from their prefabs when set), places each new one in front of the last, keeps the dim
 * background just behind the front-most dimmed window, and fades the blackout background.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIWindowManager : SingletonBehavior<UIWindowManager>
	{
		public UIMessageBox MessageBoxPrefab;
		public UIStringPromptBox StringPromptPrefab;
		public UIProgressBarManager ProgressBarPrefab;
		[Tooltip("The widget dimmed behind windows that carry a UIDimBackground.")]
		public UIWidget DimBackground;
		[Tooltip("The full screen widget faded in by StartBlackoutBackground.")]
		public UIWidget BlackoutBackground;
		public float BlackoutFadeSpeed = 2f;
		[Tooltip("Z of the first message box; each later one sits MessageBoxDepthStep further in front.")]
		public float MessageBoxDepth = -500f;
		public float MessageBoxDepthStep = -10f;

		public event Action OnHandleInput;

		private static readonly List<UIHudWindow> s_windows = new List<UIHudWindow>();
		private readonly List<UIHudWindow> m_shown = new List<UIHudWindow>();
		private readonly Dictionary<UIHudWindow, List<UIHudWindow>> m_suspendedFor = new Dictionary<UIHudWindow, List<UIHudWindow>>();
		private float m_nextMessageBoxDepth;
		private float m_blackoutTarget;

		/// No shown window takes the keyboard, so the game's hotkeys may act.
		public static bool KeyInputAvailable { get { return !Instance || !Instance.AnyWindowTakingInput(); } }

		/// No shown window takes the mouse, so clicks reach the world.
		public static bool MouseInputAvailable { get { return KeyInputAvailable; } }

		public bool WindowHasHudHidden { get { return m_shown.Exists(w => w.WindowActive() && w.HidesHud); } }

		public static void RegisterWindow(UIHudWindow window)
		{
			if (!s_windows.Contains(window))
				s_windows.Add(window);
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_nextMessageBoxDepth = MessageBoxDepth;
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			UIHudWindow top = GetTopWindow();
			if (top != null && !top.PassesInput)
				top.HandleInput();
			else if (OnHandleInput != null)
				OnHandleInput();
			if (BlackoutBackground)
				BlackoutBackground.alpha = Mathf.MoveTowards(BlackoutBackground.alpha, m_blackoutTarget, BlackoutFadeSpeed * Time.unscaledDeltaTime);
		}

		private UIHudWindow GetTopWindow()
		{
			for (int i = m_shown.Count - 1; i >= 0; --i)
			{
				if (m_shown[i] && m_shown[i].WindowActive())
					return m_shown[i];
			}
			return null;
		}

		private bool AnyWindowTakingInput()
		{
			return m_shown.Exists(w => w && w.WindowActive() && !w.PassesInput);
		}

		public bool AnyWindowShowing()
		{
			return m_shown.Exists(w => w && w.WindowActive());
		}

		public bool AnyWindowPausingGame()
		{
			return m_shown.Exists(w => w && w.WindowActive() && w.PausesGame);
		}

		public bool AllWindowsReplaceable()
		{
			return m_shown.TrueForAll(w => !w || !w.WindowActive() || w.Replaceable);
		}

		public bool IsWindowActive(Type windowType)
		{
			return m_shown.Exists(w => w && w.WindowActive() && windowType.IsInstanceOfType(w));
		}

		public WindowType? GetActiveWindowType()
		{
			UIHudWindow top = GetTopWindow();
			return top != null ? top.WindowType : null;
		}

		public UIHudWindow GetWindowByType(WindowType type)
		{
			s_windows.RemoveAll(w => !w);
			return s_windows.Find(w => w.WindowType == type);
		}

		/// A window may open unless a window that can't be replaced shows; dialogs always open.
		public bool WindowCanShow(UIHudWindow window)
		{
			if (window is UIMessageBox || window is UIStringPromptBox)
				return true;
			return m_shown.TrueForAll(w => !w || w == window || !w.WindowActive() || w.Replaceable);
		}

		public void WindowShown(UIHudWindow window)
		{
			m_shown.Remove(window);
			m_shown.Add(window);
		}

		public void WindowHidden(UIHudWindow window)
		{
			m_shown.Remove(window);
			if (!AnyWindowShowing())
				m_nextMessageBoxDepth = MessageBoxDepth;
			List<UIHudWindow> suspended;
			if (m_suspendedFor.TryGetValue(window, out suspended))
			{
				m_suspendedFor.Remove(window);
				foreach (UIHudWindow w in suspended)
				{
					if (w)
						w.Unsuspend(window);
				}
			}
		}

		public void WindowDestroyed(UIHudWindow window)
		{
			if (m_shown.Contains(window))
				WindowHidden(window);
			s_windows.Remove(window);
		}

		/// Hides every open window until the given window closes again.
		public void SuspendFor(UIHudWindow window)
		{
			if (window == null)
				return;
			List<UIHudWindow> suspended;
			if (!m_suspendedFor.TryGetValue(window, out suspended))
				m_suspendedFor[window] = suspended = new List<UIHudWindow>();
			foreach (UIHudWindow w in m_shown)
			{
				if (w && w != window && w.WindowActive())
				{
					w.Suspend();
					suspended.Add(w);
				}
			}
		}

		public void CloseAllWindows()
		{
			m_suspendedFor.Clear();
			foreach (UIHudWindow w in m_shown.ToArray())
			{
				if (w)
					w.HideWindow(true);
			}
			m_shown.Clear();
		}

		/// Called when the console resets the game's view: suspended windows return and the
		/// blackout lifts.
		public static void ForceFullEnableWindowVisibilityHandling()
		{
			if (!Instance)
				return;
			foreach (List<UIHudWindow> list in new List<List<UIHudWindow>>(Instance.m_suspendedFor.Values))
			{
				foreach (UIHudWindow w in list)
				{
					if (w)
						w.Unsuspend(null);
				}
			}
			Instance.m_suspendedFor.Clear();
			Instance.StopBlackoutBackground();
		}

		public float NextMessageBoxDepth()
		{
			float depth = m_nextMessageBoxDepth;
			m_nextMessageBoxDepth += MessageBoxDepthStep;
			return depth;
		}

		/// Puts the dim background just behind the front-most (lowest z) dimming window.
		public void UpdateBackgroundDepths()
		{
			if (!DimBackground)
				return;
			UIDimBackground front = null;
			foreach (UIDimBackground dim in UIDimBackground.Instances)
			{
				if (front == null || dim.GetZDepth() < front.GetZDepth())
					front = dim;
			}
			DimBackground.gameObject.SetActive(front != null);
			if (front != null)
			{
				Vector3 p = DimBackground.transform.localPosition;
				DimBackground.transform.localPosition = new Vector3(p.x, p.y, front.GetZDepth() + 1f);
				DimBackground.alpha = front.UseNoDim ? 0f : 0.5f;
			}
		}

		public void StartBlackoutBackground()
		{
			m_blackoutTarget = 1f;
		}

		public void StopBlackoutBackground()
		{
			m_blackoutTarget = 0f;
		}

		public void ImmediateBlackoutBackground()
		{
			m_blackoutTarget = 1f;
			if (BlackoutBackground)
				BlackoutBackground.alpha = 1f;
		}

		private static T CreateDialog<T>(T prefab, string name) where T : UIHudWindow
		{
			UIWindowManager manager = Instance;
			T dialog = prefab ? UnityEngine.Object.Instantiate(prefab, manager ? manager.transform : null) : new GameObject(name).AddComponent<T>();
			if (manager)
			{
				dialog.transform.SetParent(manager.transform, false);
				Vector3 p = dialog.transform.localPosition;
				dialog.transform.localPosition = new Vector3(p.x, p.y, manager.NextMessageBoxDepth());
			}
			return dialog;
		}

		public static UIMessageBox ShowMessageBox(UIMessageBox.ButtonStyle style, string title, string text)
		{
			UIMessageBox box = CreateDialog(Instance ? Instance.MessageBoxPrefab : null, "MessageBox");
			box.SetData(style, title, text);
			box.ShowWindow();
			return box;
		}

		public static UIStringPromptBox ShowStringPrompt(int titleStringId, string text)
		{
			UIStringPromptBox box = CreateDialog(Instance ? Instance.StringPromptPrefab : null, "StringPromptBox");
			box.SetData(GuiStringTable.GetText(titleStringId), text);
			box.ShowWindow();
			return box;
		}

		public static UIProgressBarManager ShowProgressBar(DatabaseString title)
		{
			UIProgressBarManager prefab = Instance ? Instance.ProgressBarPrefab : null;
			UIProgressBarManager bar = CreateDialog(prefab, "ProgressBar");
			if (prefab)
				bar.SetTitle(title);
			bar.ShowWindow();
			return bar;
		}

		/// The nearest selector of T above the given transform (the transform itself excluded).
		public static ISelectAnObject<T> FindParentISelectAnObject<T>(Transform transform)
		{
			for (Transform t = transform ? transform.parent : null; t != null; t = t.parent)
			{
				ISelectAnObject<T> selector = t.GetComponent<ISelectAnObject<T>>();
				if (selector != null)
					return selector;
			}
			return null;
		}
	}
}
