/*
 * Something shown with a selection circle, whose radius counts towards attack ranges.
 */

namespace Game
{
    public interface ISelectionCircle
    {
        float Radius { get; }
    }
}
