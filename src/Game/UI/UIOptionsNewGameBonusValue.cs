/*
 * Shows one new-game bonus number on a label: total points earned, points left, or points spent,
 * chosen by DisplayType. Start seeds the cached value from the total and draws it. Each frame,
 * Update recomputes the value from GlobalAchievementTracker and NewGameBonusManager and redraws
 * only when the number changed.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIOptionsNewGameBonusValue : MonoBehaviour
	{
		public enum ValueDisplayType
		{
			TotalPointsAcculmulated,
			PointsRemaining,
			PointsSpent
		}

		public TMPro.TextMeshPro Label;

		public ValueDisplayType DisplayType;

		private int m_value;

		private void Start()
		{
			m_value = GlobalAchievementTracker.GetTotalNewGameBonusPoints();
			UpdateLabel();
		}

		private void Update()
		{
			// Keeps the previous value so the label text is rebuilt only on frames where the
			// computed number differs.
			int value = m_value;
			GetNewValue();
			if (value != m_value)
			{
				UpdateLabel();
			}
		}

		private void GetNewValue()
		{
			switch (DisplayType)
			{
			case ValueDisplayType.TotalPointsAcculmulated:
				m_value = GlobalAchievementTracker.GetTotalNewGameBonusPoints();
				break;
			case ValueDisplayType.PointsRemaining:
				// Remaining is total earned minus spent; for example, 10 earned and 3 spent gives
				// 7, shown as 7/10.
				m_value = GlobalAchievementTracker.GetTotalNewGameBonusPoints() - NewGameBonusManager.Instance.GetTotalPointsSpent();
				break;
			case ValueDisplayType.PointsSpent:
				m_value = NewGameBonusManager.Instance.GetTotalPointsSpent();
				break;
			}
		}

		private void UpdateLabel()
		{
			if ((bool)Label)
			{
				Label.text = IntUtils.ToStringInvariant(m_value);
				switch (DisplayType)
				{
				case ValueDisplayType.TotalPointsAcculmulated:
					Label.text = IntUtils.ToStringInvariant(m_value);
					break;
				case ValueDisplayType.PointsRemaining:
					Label.text = IntUtils.ToStringInvariant(m_value) + "/" + GlobalAchievementTracker.GetTotalNewGameBonusPoints();
					break;
				case ValueDisplayType.PointsSpent:
					Label.text = IntUtils.ToStringInvariant(m_value);
					break;
				}
			}
		}
	}
}
