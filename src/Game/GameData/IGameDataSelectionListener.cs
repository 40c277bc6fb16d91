/*
 * Marks an object that is told when game data is chosen for it in a selection.
 */

namespace Game.GameData
{
    public interface IGameDataSelectionListener
    {
    }
}
