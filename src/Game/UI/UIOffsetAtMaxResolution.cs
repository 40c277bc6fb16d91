/*
 * Each frame, and once at Awake, when the screen is at least TriggerHeight pixels tall, Offset is
 * set as the anchor's pixel offset, or else added once to the local position.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIOffsetAtMaxResolution : MonoBehaviour
	{
		public Vector2 Offset;
		public int TriggerHeight = 900;

		private bool m_offsetApplied;

		void Awake()
		{
			Update();
		}

		void Update()
		{
			if (Screen.height >= TriggerHeight)
			{
				UIAnchor anchor = GetComponent<UIAnchor>();
				if (anchor != null)
				{
					anchor.PixelOffset = Offset;
				}
				else if (!m_offsetApplied)
				{
					transform.localPosition += (Vector3)Offset;
					m_offsetApplied = true;
				}
			}
		}
	}
}
