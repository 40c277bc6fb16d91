/*
 * Mirrors a toggle button's state onto a target object, activating or deactivating m_target on
 * each change.
 */
#region Imports

using UnityEngine;
using System;

using Onyx;
using Game;

#endregion

namespace Game.UI
{
    [ClassTooltip("Attach to a toggleable MultiSpriteImageButton. Toggles a specified GameObject's activation state.")]
	[RequireComponent(typeof(UIMultiSpriteImageButton))]
	public class UIGameObjectToggleButton : OnyxBehavior
	{
        [SerializeField] private GameObject m_target;
		#region Variables

		private UIMultiSpriteImageButton m_button;
		#endregion
		
		#region Interface Overrides (OnyxBehavior)
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_button = GetComponent<UIMultiSpriteImageButton>();
			// RequireComponent guarantees the button exists, so no null check is needed before
			// subscribing.
			m_button.OnToggleStateChanged.Subscribe(OnToggleStateChanged);
		}

		private void OnToggleStateChanged(UIMultiSpriteImageButton sender, bool state)
        {
            // An unassigned target makes toggling do nothing.
            if (m_target != null) m_target.SetActive(state);
        }
		#endregion
	}
}
