/*
 * Names three states, with Closed as the zero default, then Open and Locked.
 */
namespace Game.GameData
{
    public enum OCLState
    {
        Closed,
        Open,
        Locked,
    }
}
