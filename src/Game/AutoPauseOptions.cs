/*
 * Which game events pause the game automatically, which only slow it, whether the camera then
 * centres on the character concerned, and whether the party stops moving when an enemy or a trap
 * is spotted. The console line that reports a pause names the event and the character.
 */
using Onyx;
using UnityEngine;

namespace Game
{
	public class AutoPauseOptions
	{
		public bool CenterOnCharacter = true;
		public bool EnemySpottedStopMovement = true;
		public bool TrapDetectedStopMovement = true;
		public bool EnteringCombatStopsMovement = true;
		/// <summary>Seconds between the combat-timer pauses.</summary>
		public float CombatRoundTime = 6f;

		readonly bool[] m_pause = new bool[(int)PauseEvent.Count];
		readonly bool[] m_slow = new bool[(int)PauseEvent.Count];

		public AutoPauseOptions()
		{
			m_pause[(int)PauseEvent.CombatStart] = true;
			m_pause[(int)PauseEvent.EnemySpotted] = true;
			m_pause[(int)PauseEvent.TrapDetected] = true;
			m_pause[(int)PauseEvent.HiddenObjectFound] = true;
		}

		public bool IsEventSet(PauseEvent evt) { return m_pause[(int)evt]; }
		public bool IsSlowEventSet(PauseEvent evt) { return m_slow[(int)evt]; }

		/// <summary>"Auto-paused: Enemy Spotted (Name)".</summary>
		public static string GetResponseString(PauseEvent evt, GameObject target, GenericAbility ability)
		{
			string text = "Auto-paused: " + StringUtility.SpaceWords(evt.ToString());
			if (target != null) text += " (" + CharacterStatsUtility.Name(target) + ")";
			if (ability != null) text += " - " + ability.GetName();
			return text;
		}
		public enum PauseEvent
		{
			CharacterAttacked,
			CharacterDamaged,
			CharacterDown,
			CombatStart,
			CombatTimer,
			DebugEvent,
			EnemySpotted,
			ExtraordinaryDefence,
			HiddenObjectFound,
			LowHealth,
			MeleeEngaged,
			PartyMemberAboutToCastLongAbility,
			PartyMemberAttacked,
			PartyMemberCastFinished,
			SpellCast,
			TargetDestroyed,
			TrapDetected,
			WeaponIneffective,
			Count
		}
	}
}
