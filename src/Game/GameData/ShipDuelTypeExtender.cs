/*
 * Ship duel enum helpers: which actions turn the ship, and the audio parameter value of a damage type.
 */
namespace Game.GameData
{
    public static class ShipDuelTypeExtender
    {
        public static bool IsTurnAction(this ShipDuelActionType action)
        {
            return action == ShipDuelActionType.TurnStarboard || action == ShipDuelActionType.TurnPort || action == ShipDuelActionType.TurnReverse;
        }

        /// <summary>The value the audio "ship_damage_type" parameter takes for this damage type: its index.</summary>
        public static float GetRTPCValue(this ShipDuelDamageType damageType)
        {
            return (float)damageType;
        }
    }
}
