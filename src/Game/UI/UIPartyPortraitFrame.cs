/*
 * Each frame, pulses the sprite through the alpha tween while the selector's character is hovered,
 * otherwise holds it opaque, and mirrors party selection onto the button's toggle; update uses
 * components cached in awake.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIPartyPortraitFrame : UIParentSelectorListener<CharacterStats>
	{
		private UISprite m_sprite;

		private UIImageButtonRevised m_spriteButton;

		public TweenAlpha AlphaTween;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_sprite = GetComponent<UISprite>();
			m_spriteButton = GetComponent<UIImageButtonRevised>();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			GameObject gameObject = ComponentUtils.GetGameObject(base.ParentSelector.SelectedObject);
			// Hover counts only when the cursor's override character is a different object.
			if (gameObject != null && GameCursor.CharacterUnderCursor == gameObject && GameCursor.OverrideCharacterUnderCursor != gameObject)
			{
				// Restart only while idle, so the pulse isn't reset every frame.
				if (!AlphaTween.enabled)
				{
					AlphaTween.ResetToStart();
					m_sprite.alpha = AlphaTween.from;
					AlphaTween.Play(true);
				}
			}
			else
			{
				AlphaTween.enabled = false;
				m_sprite.alpha = 1f;
			}
			m_spriteButton.SetToggleState(SingletonBehavior<PartyManager>.Instance.IsSelectedPartyMember(gameObject));
		}
	}
}
