/*
 * The priority of an AI state (AIBehaviorDataComponent.Priority; AIBehavior.Priority is its number).
 * A behaviour of lower priority cannot push over a higher one, and the stack pops everything below a
 * level at once: ending combat pops everything below Party (7), as does auto-pause for party members,
 * and getting up from being knocked down interrupts only what is below Movement (3).
 */
namespace Game.GameData
{
    public enum AIStatePriority
    {
        None = 0,
        Idle = 1,
        Ambient = 2,
        Movement = 3,
        Interaction = 4,
        Combat = 5,
        CombatReaction = 6,
        Party = 7,
        Scripted = 8,
        Critical = 9,
    }
}
