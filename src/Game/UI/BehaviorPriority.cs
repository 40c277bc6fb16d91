/*
 * Priority levels of AI behaviours used outside the behaviour data: a party member's own orders sit
 * at Party, so what is below it is dropped when the party is stopped.
 */
using Game.GameData;

namespace Game.UI
{
    public static class BehaviorPriority
    {
        public const int Party = (int)AIStatePriority.Party;
    }
}
