/*
 * Shows the current map's display name in the attached TextMeshPro label, caching the label on
 * awake and refreshing it on every enable.
 */
using Game.GameData;
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UICurrentMapNameGetter : OnyxBehavior
	{
		private TextMeshPro m_label;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			SetName();
		}

		public void SetName()
		{
			m_label.text = GameState.Instance.CurrentMap.GetDisplayName();
		}
	}
}
