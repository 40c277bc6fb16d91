/*
 * Base for clusterable screen items anchored to a world point, whose position can be shifted by a
 * pixel correction.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public abstract class UIScreenRectangleItem : OnyxBehavior, IClusterable
    {
        protected UIAnchorToWorld m_worldAnchor;
        [SerializeField] private UIBoundsParent m_screenRectBounds; 

        public abstract int ScreenRectPriority { get; }
        public UIBoundsParent ScreenRectBounds => m_screenRectBounds;

        // requires m_worldAnchor be assigned before calling
        public Vector2 BasePosition => transform.localPosition - (Vector3) CorrectingOffset;

        /// <summary>
        /// Stored in the anchor's PixelOffset, so setting it moves the item. BasePosition subtracts
        /// it: a local x of 110 with an offset of 10 gives 100.
        /// </summary>
        public Vector2 CorrectingOffset
        {
            get => m_worldAnchor.PixelOffset;
            set => m_worldAnchor.PixelOffset = value;
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_worldAnchor = GetComponent<UIAnchorToWorld>();
        }

        public Vector2 GetPosition() => BasePosition;
    }
}
