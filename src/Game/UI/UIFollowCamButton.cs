/*
 * Keeps a toggle button and the camera's follow mode in step in both directions. On enable the
 * toggle is set from the world map's stored follow flag, and it is on when there is no world map.
 * Toggling on starts following and toggling off cancels it. When the camera reports a follow
 * change, the label text and the stored flag are updated and the toggle is set to match.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    /** Toggles the following cam on clicks.
	 */
    [ClassTooltipAttribute("Attached button will toggle the follow cam state.")]
    [RequireComponent(typeof(UIMultiSpriteImageButton))]
    public class UIFollowCamButton : OnyxBehavior
    {
        private UIMultiSpriteImageButton m_button = null;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_button = GetComponent<UIMultiSpriteImageButton>();

        }

        protected override void OnyxDisable()
        {
            // Mirrors the subscriptions made in OnyxEnable; m_button was set in OnyxAwake.
            m_button.OnToggleStateChanged.Unsubscribe(this.OnToggleStateChanged);
            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnFollowActiveChanged.Unsubscribe(this.OnFollowActiveChanged);
            }            
			base.OnyxDisable ();
        }

	    protected override void OnyxEnable()
	    {
	        base.OnyxEnable();
			
	        m_button.OnToggleStateChanged.Subscribe(this.OnToggleStateChanged);
            // With no world map the toggle starts on.
            m_button.SetToggleState(SingletonBehavior<WorldMapGlobal>.Instance == null || SingletonBehavior<WorldMapGlobal>.Instance.FollowCam);
	        
	        if (SmartCamera.Instance)
	        {
	            SmartCamera.Instance.OnFollowActiveChanged.Subscribe(this.OnFollowActiveChanged);
	        }
	    }

	    void OnFollowActiveChanged(bool active)
		{
			HandleFollowModeChanged (active);
		}

		void OnToggleStateChanged (UIMultiSpriteImageButton sender,bool toggleState)
		{
				if(SmartCamera.Instance)
				{
					if(toggleState)
					{
						// Starts following only if the camera is not already following.
						if (!SmartCamera.Instance.IsFollowActive)
						{
							SmartCamera.Instance.StartFollow();
						}
					}
					else
					{
						SmartCamera.Instance.CancelFollow();
					}
				}
		}

		void HandleFollowModeChanged(bool active)
		{
			if(m_button.TextLabel)
				m_button.TextLabel.text = GuiStringTable.GetText(active?3232:3233);
            
            // Stores the state so the next enable restores the toggle to it.
            if (SingletonBehavior<WorldMapGlobal>.Instance != null)
                SingletonBehavior<WorldMapGlobal>.Instance.FollowCam = active;
			// Sets the toggle only when it differs from the camera's state.
			if(m_button.ToggleState!=active)
				m_button.SetToggleState(active);
		}
    }
}
