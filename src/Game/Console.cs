/*
 * The game's console: the combat and dialogue log that the HUD shows. Messages are kept in order;
 * those for the dialogue results are also kept until the conversation window fetches or clears
 * them. Batched messages report one attack: the attack messages of one resolution are counted
 * (MessageDelta, reset before each attack) so a later report can be inserted before them.
 * Everything added is also raised through OnMessageAdded, which the console window and the
 * text front end listen to. The batched attack messages are in Console.BatchedAttackMessages.cs.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public partial class Console : MonoBehaviour
	{
		/// <summary>Most messages kept; the oldest go first.</summary>
		public const int MaxMessages = 500;

		public static event Action<ConsoleMessage> OnMessageAdded;

		static Console s_instance;
		readonly List<ConsoleMessage> m_messages = new List<ConsoleMessage>();
		readonly List<ConsoleMessage> m_dialogueMessages = new List<ConsoleMessage>();

		public static Console Instance
		{
			get
			{
				if (s_instance == null)
				{
					var go = new GameObject("Console");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<Console>();
				}
				return s_instance;
			}
		}

		/// <summary>Messages added since the last ResetMessageDelta.</summary>
		public static int MessageDelta { get; private set; }

		public IList<ConsoleMessage> Messages { get { return m_messages; } }

		void Awake()
		{
			if (s_instance == null) s_instance = this;
		}

		void OnDestroy()
		{
			if (s_instance == this) s_instance = null;
		}

		public static string Format(string format, params object[] parameters)
		{
			return StringUtility.Format(format, parameters);
		}

		public static void AddMessage(string message) { AddMessage(message, null, Color.white, ConsoleState.Combat); }
		public static void AddMessage(string message, Color color) { AddMessage(message, null, color, ConsoleState.Combat); }
		public static void AddMessage(string message, ConsoleState state) { AddMessage(message, null, Color.white, state); }
		public static void AddMessage(string message, GameObject character) { AddMessage(message, character, Color.white, ConsoleState.Combat); }
		public static void AddMessage(string message, GameObject character, Color color) { AddMessage(message, character, color, ConsoleState.Combat); }
		public static void AddMessage(string message, GameObject character, ConsoleState state) { AddMessage(message, character, Color.white, state); }

		public static void AddMessage(string message, GameObject character, Color color, ConsoleState state)
		{
			Instance.AddMessage(new ConsoleMessage(message, character, state, color));
		}

		public static void ResetMessageDelta() { MessageDelta = 0; }

		/// <summary>Adds the message before the last delta messages.</summary>
		void InsertMessage(ConsoleMessage message, int delta)
		{
			m_messages.Insert(Mathf.Clamp(m_messages.Count - delta, 0, m_messages.Count), message);
			++MessageDelta;
			if (OnMessageAdded != null) OnMessageAdded(message);
		}

		public void AddMessage(ConsoleMessage message)
		{
			m_messages.Add(message);
			if (m_messages.Count > MaxMessages) m_messages.RemoveAt(0);
			if (message.State == ConsoleState.Dialogue || message.State == ConsoleState.Both) m_dialogueMessages.Add(message);
			++MessageDelta;
			if (OnMessageAdded != null) OnMessageAdded(message);
		}

		/// <summary>The dialogue messages since the last fetch; they are cleared.</summary>
		public List<ConsoleMessage> FetchDialogueMessages()
		{
			var messages = new List<ConsoleMessage>(m_dialogueMessages);
			m_dialogueMessages.Clear();
			return messages;
		}

		public void ClearDialogueMessages() { m_dialogueMessages.Clear(); }

		public void ClearAll()
		{
			m_messages.Clear();
			m_dialogueMessages.Clear();
			MessageDelta = 0;
		}
	}
}
