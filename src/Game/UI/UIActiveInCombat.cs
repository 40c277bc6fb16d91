using Onyx;

namespace Game.UI
{
	/// <summary>
	/// Simple class to toggle a button when we are in combat.
	/// Can be re-used as desired.
	/// </summary>
	[ClassTooltip("Activates the attached button when in combat.")]
	public class UIActiveInCombat : OnyxBehavior
	{
		private UIIsButton m_button;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_button = GetComponent<UIIsButton>();
		}
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if (m_button is UIImageButtonRevised)
			{
				((UIImageButtonRevised)m_button).SetToggleState(GameState.InCombat);
			}
			else if (m_button is UIMultiSpriteImageButton)
			{
				((UIMultiSpriteImageButton)m_button).SetToggleState(GameState.InCombat);
			}
		}
	}
}
