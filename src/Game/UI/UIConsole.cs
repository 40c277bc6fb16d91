/*
 * The console window of the HUD: shows the lines the game's Console adds, and clears them on
 * request (the Cls command).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class UIConsole : MonoBehaviour
	{
		static UIConsole s_instance;
		readonly List<ConsoleMessage> m_lines = new List<ConsoleMessage>();

		public static UIConsole Instance
		{
			get
			{
				if (s_instance == null)
				{
					var go = new GameObject("UIConsole");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<UIConsole>();
				}
				return s_instance;
			}
		}

		void Awake()
		{
			if (s_instance == null) s_instance = this;
			Console.OnMessageAdded += OnMessageAdded;
		}

		void OnDestroy()
		{
			Console.OnMessageAdded -= OnMessageAdded;
			if (s_instance == this) s_instance = null;
		}

		void OnMessageAdded(ConsoleMessage message)
		{
			m_lines.Add(message);
			if (m_lines.Count > Console.MaxMessages) m_lines.RemoveAt(0);
		}

		public void ClearAll()
		{
			m_lines.Clear();
			Console.Instance.ClearAll();
		}
	}
}
