/*
 * The console's batched attack messages: each reports one attack (the attack and, when known, the
 * hit), which the combat log's tooltip shows in detail.
 */
using Game.UI;
using UnityEngine;

namespace Game
{
	public partial class Console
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
			Instance.InsertMessage(entry, delta);
		}

	}
}

namespace Game.UI
{
	public partial class ConsoleMessage
	{
		public Console.BatchedAttackData BatchData;
	}
}
