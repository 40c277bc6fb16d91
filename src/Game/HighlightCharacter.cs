/*
 * Highlights a character or object: when the cursor is over it, when a lasso drag is about to
 * select or deselect it, and when the scene hides it (then it is drawn as an outline).
 */
using Onyx;

namespace Game
{
    public class HighlightCharacter : OnyxBehavior
    {
        public bool LassoSelected;
        public bool LassoDeselected;
        public bool OccludedByScene;
    }
}
