/*
 * A state of a dynamic music track (ambient or combat); the track manager keeps copies of the states it moves between.
 */
namespace Game.GameData
{
    public interface IDynamicMusicState
    {
        IDynamicMusicState CreateCopy();
    }
}
