/*
 * Gives HUD elements an anchor and overridable bounds, which default to a box centered on the
 * transform and sized by its world scale.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Base class UIScreenEdgeAvoider
    /// </summary>
    public abstract class UIScreenEdgeAvoider : OnyxBehavior
    {
        public UIAnchor Anchor;

        public virtual Bounds Bounds => new Bounds(transform.position, transform.lossyScale);
    }
}
