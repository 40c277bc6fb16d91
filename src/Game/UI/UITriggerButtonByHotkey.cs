/*
 * Turns a hotkey into a button press and click, driven by its parent window's input pass, or the
 * window manager's when no parent window exists. Notifications go to a sibling
 * UIMultiSpriteImageButton when present, otherwise as OnPress and OnClick messages.
 */
#region Imports

using UnityEngine;

using Onyx;
using Game;


#endregion

namespace Game.UI
{
	public class UITriggerButtonByHotkey : OnyxBehavior
	{
		public MappedControl MappedControl;
		public KeyControl CustomControl;

		private UIHudWindow m_parentWindow;
		private UIMultiSpriteImageButton m_multiSpriteButton;
		/// <summary>
		/// Set on key down and required for a release to count, so a key already held before this
		/// component saw it being pressed gives no click.
		/// </summary>
		private bool m_isControlDown;

		public override void CacheComponents()
		{
			base.CacheComponents();
			m_multiSpriteButton = GetComponent<UIMultiSpriteImageButton>();
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_parentWindow = GetComponentInParent<UIHudWindow>();
			if(m_parentWindow)
			{
				m_parentWindow.OnHandleInput += HandleInput;
			}
			else
			{
				SingletonBehavior<UIWindowManager>.Instance.OnHandleInput += HandleInput;
			}
		}

		protected override void OnyxDisable()
		{
		    base.OnyxDisable();
		    // Cleared on disable so a release after re-enabling does not click without a matching
		    // press.
		    m_isControlDown = false;
		}

		protected override void OnyxDestroy()
		{
			if(m_parentWindow != null)
			{
				m_parentWindow.OnHandleInput -= HandleInput;
			}
			else if(SingletonBehavior<UIWindowManager>.Instance != null)
			{
				SingletonBehavior<UIWindowManager>.Instance.OnHandleInput -= HandleInput;
			}
			
			base.OnyxDestroy();
		}

		private void HandleInput()
		{
			// A MappedControl of INVALID selects CustomControl instead.
			if (this.MappedControl != MappedControl.NONE)
			{
				if (GameInput.GetControlDown(this.MappedControl, true))
				{
					NotifyOnPress(true);
					m_isControlDown = true;
				}

				if (m_isControlDown && GameInput.GetControlUp(this.MappedControl, true))
				{
					NotifyOnPress(false);
					NotifyOnClick();
					m_isControlDown = false;
				}
			}
			else
			{
				if (GameInput.GetControlDown(CustomControl, true))
				{
					NotifyOnPress(true);
					m_isControlDown = true;
				}

				if (m_isControlDown && GameInput.GetControlUp(CustomControl, true))
				{
					NotifyOnPress(false);
					NotifyOnClick();
					m_isControlDown = false;
				}
			}
		}

		private void NotifyOnClick()
		{
			if(m_multiSpriteButton != null)
			{
				m_multiSpriteButton.NotifyClick(this.gameObject);
			}
			else
			{
				// No receiver is required, so a hotkey on an object without an OnClick handler
				// does nothing.
				SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}

		private void NotifyOnPress(bool state)
		{
			if(m_multiSpriteButton != null)
			{
				m_multiSpriteButton.NotifyPress(this.gameObject, state);
			}
			else
			{
				SendMessage("OnPress", state, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
