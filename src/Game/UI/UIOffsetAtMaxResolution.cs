/*
 * Each frame, and once at Awake, when the screen is at least TriggerHeight pixels tall, Offset is
 * set as the anchor's pixel offset or added to the local position.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIOffsetAtMaxResolution : MonoBehaviour
	{
		public Vector2 Offset;
		public int TriggerHeight = 900;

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
				else
				{
					transform.localPosition += (Vector3)Offset;
				}
			}
		}
	}
}
