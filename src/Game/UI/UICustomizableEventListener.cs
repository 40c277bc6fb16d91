/*
 * Holds only a reference to a target UICustomizable and has no behaviour of its own.
 */
using Onyx;

namespace Game.UI
{
    public class UICustomizableEventListener : OnyxBehavior
    {
        public UICustomizable TargetCustomizable;
    }
}
