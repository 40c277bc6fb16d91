/*
 * The party member the shared windows (stash, reputation) act for, chosen once for all of them.
 */
using Onyx;

namespace Game.UI
{
	public class UIGlobalSelectAPartyMember : SingletonBehavior<UIGlobalSelectAPartyMember>, ISelectAnObjectMutable<CharacterStats>
	{
		private CharacterStats m_selected;
		private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		public CharacterStats SelectedObject
		{
			get { return m_selected; }
			set
			{
				if (m_selected == value)
					return;
				m_selected = value;
				m_onSelectedObjectChanged.Trigger();
			}
		}
	}
}
