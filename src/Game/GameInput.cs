/*
 * The game's view of the keyboard and mouse. Controls are read through the player's bindings
 * (GameState.Controls) with their modifiers. Input can be turned off (DisableInput) or all keys
 * blocked until EndBlockAllKeys; a handled key or click is not seen again in the same frame.
 * Keys can be forced down by code (tutorials, hotkey buttons). The mouse's position on the
 * ground plane, drags with a mouse button, and the number key pressed this frame are tracked.
 * Each frame, before anything else reads input, OnHandleInput is raised.
 */
using System.Collections.Generic;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public class GameInput : SingletonBehavior<GameInput>
	{
		public delegate void HandleInput();

		public event HandleInput OnHandleInput;

		/// <summary>Mouse travel, in pixels, before a press counts as a drag.</summary>
		public const float DragThreshold = 4f;

		public static bool DisableInput { get; set; }
		public static bool BlockAllKeys { get; set; }

		/// <summary>The number key (1 to 9) pressed this frame, or 0.</summary>
		public static int NumberPressed { get; private set; }

		public static Vector3 MousePosition { get { return Input.mousePosition; } }
		public static Vector3 MouseDelta { get; private set; }
		public static Vector3 DragStartPosition { get; private set; }
		/// <summary>The mouse button released last.</summary>
		public KeyCode LastKeyUp { get; private set; }

		/// <summary>Where the mouse points on the ground plane (height 0).</summary>
		public static Vector3 WorldMousePosition
		{
			get
			{
				Camera camera = Camera.main;
				if (camera == null) return Vector3.zero;
				return GameUtilities.GetPlaneRayIntersectionPosition(new Plane(Vector3.up, 0f), camera.ScreenPointToRay(MousePosition));
			}
		}

		static readonly HashSet<KeyCode> s_handled = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_forced = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_forcedDown = new HashSet<KeyCode>();
		// A forced key's release reads as up for one frame, the frame after the one that read it down.
		static readonly HashSet<KeyCode> s_forcedUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_forcedUpNext = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_dragging = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_dragEnded = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_dragStarted = new HashSet<KeyCode>();
		static bool s_allClicksHandled;
		static bool s_allKeysHandled;
		static bool s_targetedAttack;
		static Vector3 s_lastMousePosition;

		static readonly KeyCode[] s_mouseButtons = { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2 };

		void Update()
		{
			s_handled.Clear();
			s_forcedDown.Clear();
			s_forcedUp.Clear();
			s_forcedUp.UnionWith(s_forcedUpNext);
			s_forcedUpNext.Clear();
			s_dragStarted.Clear();
			s_dragEnded.Clear();
			s_allClicksHandled = false;
			s_allKeysHandled = false;
			MouseDelta = MousePosition - s_lastMousePosition;
			s_lastMousePosition = MousePosition;

			NumberPressed = 0;
			for (int i = 1; i <= 9; ++i)
				if (Input.GetKeyDown(KeyCode.Alpha0 + i)) NumberPressed = i;

			foreach (KeyCode button in s_mouseButtons)
			{
				if (Input.GetKeyDown(button)) DragStartPosition = MousePosition;
				if (Input.GetKey(button) && !s_dragging.Contains(button) && (MousePosition - DragStartPosition).magnitude > DragThreshold)
				{
					s_dragging.Add(button);
					s_dragStarted.Add(button);
				}
				if (Input.GetKeyUp(button))
				{
					LastKeyUp = button;
					if (s_dragging.Remove(button)) s_dragEnded.Add(button);
				}
			}

			if (OnHandleInput != null) OnHandleInput();
		}

		static bool Usable(KeyCode key)
		{
			if (DisableInput || BlockAllKeys || s_handled.Contains(key)) return false;
			bool isMouse = key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
			return isMouse ? !s_allClicksHandled : !s_allKeysHandled;
		}

		static bool Take(KeyCode key, bool handle)
		{
			if (handle) s_handled.Add(key);
			return true;
		}

		static bool Held(KeyCode key) { return Input.GetKey(key) || s_forced.Contains(key); }
		static bool Down(KeyCode key) { return Input.GetKeyDown(key) || s_forcedDown.Contains(key); }
		static bool Up(KeyCode key) { return Input.GetKeyUp(key) || s_forcedUp.Contains(key); }

		public static bool GetShiftkey() { return Held(KeyCode.LeftShift) || Held(KeyCode.RightShift); }
		public static bool GetControlkey() { return Held(KeyCode.LeftControl) || Held(KeyCode.RightControl); }

		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key, false); }
		public static bool GetKeyDown(KeyCode key, bool handle) { return Usable(key) && Down(key) && Take(key, handle); }

		public static bool IsKeyUpAvailable(KeyCode key) { return Usable(key); }

		public static bool GetDragStart(KeyCode button) { return Usable(button) && s_dragStarted.Contains(button); }
		public static bool GetDragEnd(KeyCode button) { return s_dragEnded.Contains(button); }

		static bool Any(MappedControl control, System.Func<KeyControl, bool> test)
		{
			foreach (KeyControl key in GameState.Controls.GetKeys(control))
				if (!key.IsEmpty && Usable(key.KeyCode) && test(key)) return true;
			return false;
		}

		static bool Handle(MappedControl control, bool handle)
		{
			if (handle)
				foreach (KeyControl key in GameState.Controls.GetKeys(control)) s_handled.Add(key.KeyCode);
			return true;
		}

		public static bool GetControl(MappedControl control) { return Any(control, k => Held(k.KeyCode) && k.ModifiersHeld()); }

		public static bool GetControlDown(MappedControl control, bool checkMouseHeld = false)
		{
			return Any(control, k => Down(k.KeyCode) && k.ModifiersHeld()) && Handle(control, checkMouseHeld);
		}

		public static bool GetControlDownWithRepeat(MappedControl control, bool checkMouseHeld = false)
		{
			return GetControlDown(control, checkMouseHeld);
		}

		public static bool GetControlDownWithoutModifiers(MappedControl control) { return Any(control, k => Down(k.KeyCode)); }

		public static bool GetControlUp(MappedControl control, bool checkMouseHeld = false)
		{
			return Any(control, k => Up(k.KeyCode) && !s_dragEnded.Contains(k.KeyCode)) && Handle(control, checkMouseHeld);
		}

		public static bool GetControlDragEnd(MappedControl control) { return Any(control, k => s_dragEnded.Contains(k.KeyCode)); }

		public static bool GetControlDown(KeyControl key, bool handle)
		{
			return !key.IsEmpty && Usable(key.KeyCode) && Down(key.KeyCode) && key.ModifiersHeld() && Take(key.KeyCode, handle);
		}

		public static bool GetControlUp(KeyControl key, bool handle)
		{
			return !key.IsEmpty && Usable(key.KeyCode) && Up(key.KeyCode) && Take(key.KeyCode, handle);
		}

		public static void ForceKeyDown(KeyCode key)
		{
			if (s_forced.Add(key)) s_forcedDown.Add(key);
		}

		public static void ReleaseForcedKey(KeyCode key)
		{
			if (s_forced.Remove(key)) (s_forcedDown.Contains(key) ? s_forcedUpNext : s_forcedUp).Add(key);
		}

		public static void HandleAllClicks() { s_allClicksHandled = true; }
		public static void HandleAllKeys() { s_allKeysHandled = true; }
		public static void HandleNumberPressed() { NumberPressed = 0; }

		public static void EndBlockAllKeys() { BlockAllKeys = false; }

		/// <summary>A targeted action (cast, forced attack, retarget) has begun: a right click or Escape cancels it.</summary>
		public static void StartCast() { s_targetedAttack = true; }
		public static void StartForceAttack() { s_targetedAttack = true; }
		public static void StartRetarget() { s_targetedAttack = true; }
		public static void EndTargetedAttack() { s_targetedAttack = false; }

		public static bool GetCancelTargetedAttack()
		{
			return s_targetedAttack && (GetKeyDown(KeyCode.Mouse1) || GetKeyDown(KeyCode.Escape));
		}
	}
}
