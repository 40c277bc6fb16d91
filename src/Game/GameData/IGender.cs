/*
 * Something with a gender, as text formatting and appearance need it.
 */

namespace Game.GameData
{
    public interface IGender
    {
        Gender Gender { get; }
    }
}
