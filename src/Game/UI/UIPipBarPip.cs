/*
 * Shows one pip segment. IsActive switches the widget between the active and inactive colors.
 * SubProgress sets a UISprite's fill amount and enables the UITweener only while the pip is partly
 * filled.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// Associated with a UIPipBar, this tells the segment to toggle profiles accordingly.
	/// </summary>
	public class UIPipBarPip : OnyxBehavior
	{

		public bool IsActive
		{
			get { return m_isActive; }
			set
			{
				m_isActive = value;

				// The widget is fetched lazily on the first IsActive assignment.
				if (m_widget == null)
				{
					m_widget = GetComponent<UIWidget>();
				}

				m_widget.color = (m_isActive ? m_activeColor : m_inactiveColor);
			}
		}

		public float SubProgress
        {
			get { return m_subProgress; }
			set
            {
				m_subProgress = Mathf.Clamp01(value);

				// Uses the widget cached by IsActive. If IsActive was never set, the cast yields
				// null and no fill is applied, which is why UIPipBar sets IsActive first.
				UISprite sprite = m_widget as UISprite;
				if (sprite)
				{
					sprite.fillAmount = m_subProgress;
				}

				if (m_tweener != null)
				{
					// The tweener runs only while the pip is partly filled.
					m_tweener.enabled = m_subProgress > 0 && m_subProgress < 1;
				}
			}
        }

		[SerializeField]
		[FormerlySerializedAs("ActiveColor")]
		private Color m_activeColor = Color.white;

		[SerializeField]
		[FormerlySerializedAs("InactiveColor")]
		public Color m_inactiveColor = Color.clear;

		private float m_subProgress = 1;

		private bool m_isActive;

		private UIWidget m_widget;
		private UITweener m_tweener;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_tweener = GetComponent<UITweener>();
		}

		public void SetActiveColor(Color color)
		{
			// An active pip is recolored immediately. An inactive one picks up the stored color
			// the next time IsActive is set to true.
			if (m_isActive)
			{
				m_widget.color = color;
			}
			m_activeColor = color;
		}
	}
}
