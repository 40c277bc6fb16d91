/*
 * Skill-assist tooltip, reached through a static Instance. It hands the breakdown to the
 * UISkillAssistContent found under it on awake, and then shows itself anchored to a widget or
 * placed at a world rect.
 */
using UnityEngine;

namespace Game.UI
{
    public class UISkillAssistTooltip : UIBaseTooltip
    {
		private UISkillAssistContent m_content;

		public static UISkillAssistTooltip Instance { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			Instance = this;
			// Looked up once; Set assumes a UISkillAssistContent child exists.
			m_content = GetComponentInChildren<UISkillAssistContent>();
		}

		protected override void OnyxDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}

			base.OnyxDestroy();
		}

		public void Set(AssistBreakdown breakdown)
		{
			Color borderColor = Color.white;
			// Party borders take the color of the widget the anchor is attached to, or white when
			// there isn't one. For a Rect show this is read before the anchor is detached.
			if (Anchor.WidgetContainer)
			{
				borderColor = Anchor.WidgetContainer.color;
			}
			// A skill change of 0 shows the character's current skill, with no preview.
			m_content.Set(breakdown, borderColor, 0);
		}

		public static void GlobalShow(IUIWidget anchor, AssistBreakdown breakdown)
		{
			if (UISkillAssistTooltip.Instance != null)
			{
				UISkillAssistTooltip.Instance.Set(breakdown);
				UISkillAssistTooltip.Instance.Show(anchor);
			}
		}

		public static void GlobalShow(Rect world, AssistBreakdown breakdown)
		{
			if (UISkillAssistTooltip.Instance != null)
			{
				// Content is filled before Show, so the tooltip opens with the new breakdown.
				UISkillAssistTooltip.Instance.Set(breakdown);
				UISkillAssistTooltip.Instance.Show(world);
			}
		}
	}
}
