/*
 * Each update holds this object's button pressed while the player character is in force-attack
 * mode, and releases it otherwise.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [ClassTooltip ("Forces the attached button down when in Force Attack mode.")]
	public class UIDepressByAttack : OnyxBehavior
	{
		private UIMultiSpriteImageButton m_Button;

		protected override void OnyxStart ()
		{
			base.OnyxStart ();
			m_Button = GetComponent<UIMultiSpriteImageButton> ();
		}

		protected override void OnyxUpdate ()
		{
			base.OnyxUpdate ();

			// With no player character the button keeps its last state.
			if (GameState.PlayerCharacter)
			{
				m_Button.SetOverridePressed (GameState.PlayerCharacter.IsInForceAttackMode, false);
			}
		}
	}
}
