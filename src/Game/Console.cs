/*
 * The game's console: the combat and dialogue log that the HUD shows. Messages are kept in order;
 * those for the dialogue results are also kept until the conversation window fetches or clears
 * them. Batched messages report one attack: the attack messages of one resolution are counted
 * (MessageDelta, reset before each attack) so a later report can be inserted before them.
 * Everything added is also raised through OnMessageAdded, which the console window and the
 * text front end listen to.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public class Console : MonoBehaviour
	{
		/// <summary>The attack, and the hit if known, that a batched message reports.</summary>
		public struct BatchedAttackData
		{
			public readonly DamageInfo DamageInfo;
			public readonly AttackBase Attack;

			public BatchedAttackData(DamageInfo damageInfo)
			{
				DamageInfo = damageInfo;
				Attack = damageInfo != null ? damageInfo.Attack : null;
			}

			public BatchedAttackData(AttackBase attack)
			{
				DamageInfo = null;
				Attack = attack;
			}

			public static implicit operator BatchedAttackData(DamageInfo damageInfo) { return new BatchedAttackData(damageInfo); }
			public static implicit operator BatchedAttackData(AttackBase attack) { return new BatchedAttackData(attack); }
		}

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
		public static void AddMessage(string message, GameObject character, Color color) { AddMessage(message, character, color, ConsoleState.Combat); }
		public static void AddMessage(string message, GameObject character, ConsoleState state) { AddMessage(message, character, Color.white, state); }

		public static void AddMessage(string message, GameObject character, Color color, ConsoleState state)
		{
			Instance.AddMessage(new ConsoleMessage(message, character, state, color));
		}

		public static void AddBatchedMessage(string message, GameObject attacker, Color color, BatchedAttackData data)
		{
			AddBatchedMessage(message, string.Empty, attacker, color, data);
		}

		public static void AddBatchedMessage(string message, string verboseMessage, GameObject attacker, Color color, BatchedAttackData data)
		{
			var entry = new ConsoleMessage(message, verboseMessage, attacker, ConsoleState.Combat, color);
			entry.BatchData = data;
			Instance.AddMessage(entry);
		}

		/// <summary>Inserts the message before the last delta messages.</summary>
		public static void InsertBatchedMessage(string message, string verboseMessage, GameObject attacker, Color color, int delta, BatchedAttackData data)
		{
			var entry = new ConsoleMessage(message, verboseMessage, attacker, ConsoleState.Combat, color);
			entry.BatchData = data;
			Console console = Instance;
			console.m_messages.Insert(Mathf.Clamp(console.m_messages.Count - delta, 0, console.m_messages.Count), entry);
			++MessageDelta;
			if (OnMessageAdded != null) OnMessageAdded(entry);
		}

		public static void ResetMessageDelta() { MessageDelta = 0; }

		public void AddMessage(ConsoleMessage message)
		{
			m_messages.Add(message);
			if (m_messages.Count > MaxMessages) m_messages.RemoveAt(0);
			if (message.State != ConsoleState.Combat) m_dialogueMessages.Add(message);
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
