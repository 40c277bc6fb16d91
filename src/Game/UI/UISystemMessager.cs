/*
 * Short system messages at the top of the screen (can't do that now...), shown one at a time in
 * their colour for a few seconds; they also go to the game's log.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UISystemMessager : SingletonBehavior<UISystemMessager>
	{
		public TMP_Text Label;
		public float Duration = 3f;

		private float m_hideTime;

		public string Message { get; private set; }

		public void PostMessage(string message, Color color)
		{
			Message = message;
			m_hideTime = Time.unscaledTime + Duration;
			if (Label)
			{
				Label.text = message;
				Label.color = color;
				Label.gameObject.SetActive(true);
			}
			Debug.Log(message);
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if (Message != null && Time.unscaledTime >= m_hideTime)
			{
				Message = null;
				if (Label)
					Label.gameObject.SetActive(false);
			}
		}
	}
}
