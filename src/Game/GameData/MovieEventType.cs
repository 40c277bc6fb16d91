/*
 * Names three movie playback events: Start, End and Skip, numbered 0 to 2.
 */
namespace Game.GameData
{
    public enum MovieEventType
    {
        Start,
        End,
        Skip,
    }
}
