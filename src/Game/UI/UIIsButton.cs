/*
 * Button base whose SetEnabled switches the component's enabled flag.
 */
using Onyx;

namespace Game.UI
{
    public class UIIsButton : OnyxBehavior
    {
        public virtual void SetEnabled(bool state)
        {
            enabled = state;
        }
    }
}
