/*
 * Lists five morale states numbered 0 to 4, and Count (5) equals how many there are.
 */
namespace Game.GameData
{
    public enum MoraleStateType
    {
        Lively = 0,
        Content = 1,
        Concerned = 2,
        Angry = 3,
        Mutinous = 4,
        Count = 5,
    }

}
