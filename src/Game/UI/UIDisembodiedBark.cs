/*
 * Barks said by no one in the world (a narrator, a voice in the head), shown in a fixed place of
 * the HUD one after another. ResetGameState forgets them when a game ends.
 */
using System.Collections.Generic;
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UIDisembodiedBark : SingletonBehavior<UIDisembodiedBark>
	{
		public TMP_Text Label;

		private readonly Queue<string> m_queue = new Queue<string>();

		public void ResetGameState()
		{
			m_queue.Clear();
			if (Label)
				Label.text = string.Empty;
		}
	}
}
