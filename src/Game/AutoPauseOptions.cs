/*
 * Which game events pause the game automatically.
 */
namespace Game
{
	public class AutoPauseOptions
	{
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
