/*
 * Lists five perception levels ordered from Supernatural (0) down to Oblivious (4).
 */
namespace Game.GameData
{
    public enum PerceptionAdjustment
    {
        Supernatural,
        Keen,
        Normal,
        Poor,
        Oblivious,
    }
}
