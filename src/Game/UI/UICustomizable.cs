/*
 * Lets a widget switch between several serialized layouts when the interface layout option
 * changes. Each CustomLayout pairs a layout type with anchor settings and sprite pivots to apply.
 * UICustomizable maps the option's numeric ID to a layout type through LayoutModes. While enabled
 * it registers as a layout dependent of its bounds and of every referenced anchor. Each update it
 * marks itself dirty while its applied ID differs from the option; Reposition then applies the new
 * layout and dirties the whole layout manager.
 */
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.UI
{
    [Serializable]
    public class AnchorLayout
    {
        public UIAnchor Anchor;

        public UIAnchor.Side Side;
        public UnityEngine.Vector2 PixelOffset;
        public UnityEngine.Vector2 SelfOffset;

        /// <summary>
        /// Copies side and both offsets into the referenced anchor; a null anchor is skipped.
        /// </summary>
        public void UpdateAnchor()
        {
            if (Anchor != null)
            {
                Anchor.AnchorSide = Side;
                Anchor.PixelOffset = PixelOffset;
                Anchor.SelfRelativeOffset = SelfOffset;
            }
        }
    }

    [Serializable]
    public class SpriteLayout
    {
        public UISprite Sprite;

        public UIWidget.Pivot Pivot;

        public void UpdateSprite()
        {
            if(Sprite != null)
            {
                // The local position is saved before the pivot change and written back afterwards,
                // so the sprite's transform keeps the same local position under the new pivot.
                var expectedPos = Sprite.transform.localPosition;
                Sprite.pivot = Pivot;
                Sprite.transform.localPosition = expectedPos;
            }
        }
    }

    /// <summary>
    /// A list of components to be enabled when a layout is entered for a UIWidget
    /// </summary>
    [Serializable]
    public class CustomLayout
    {
        public UICustomLayoutType LayoutType;

        public List<AnchorLayout> AnchorLayouts = new List<AnchorLayout>();
        public List<SpriteLayout> SpriteLayouts = new List<SpriteLayout>();

        /// <summary>
        /// All sprite pivots are set before any anchor is updated.
        /// </summary>
        public void UpdateLayout()
        {
            for (int i = 0; i < SpriteLayouts.Count; i++)
            {
                SpriteLayouts[i].UpdateSprite();
            }

            for (int i = 0; i < AnchorLayouts.Count; i++)
            {
                AnchorLayouts[i].UpdateAnchor();
            }
        }
    }

    /// <summary>
    /// A UIWidget that has multiple layouts to switch between when the UILayout swaps.
    /// </summary>
    public class UICustomizable : UILayoutComponent
    {
        public UIBoundsParent TargetBounds;

        public List<CustomLayout> Layouts = new List<CustomLayout>();

        public OnyxEvent<UICustomizable, UICustomLayoutType> OnLayoutChange = new OnyxEvent<UICustomizable, UICustomLayoutType>();

        public List<UICustomLayoutType> LayoutModes = new List<UICustomLayoutType>();

        /// <summary>
        /// -1 means no layout has been applied yet, so the first update always differs from any
        /// valid option and marks the widget dirty.
        /// </summary>
        private int m_currentLayoutID = -1;

        protected override void OnyxValidate()
        {
            base.OnyxValidate();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Falls back to a UIBoundsParent on the same object when none is assigned.
            if (TargetBounds == null) TargetBounds = GetComponent<UIBoundsParent>();

            if(TargetBounds)
            {
                TargetBounds.RegisterDependent(this, UILayoutData.DependencyAll);
            }

            // Anchors of every layout are registered, not only those of the current one, so a
            // change to any of them dirties this widget.
            for (int i = 0; i < Layouts.Count; i++)
            {
                var l = Layouts[i];
                for(int j = 0; j < l.AnchorLayouts.Count; j++)
                {
                    var anchor = l.AnchorLayouts[j].Anchor;
                    if (anchor != null)
                    {
                        anchor.RegisterDependent(this, UILayoutData.DependencyAll);
                    }
                }
            }
        }

        /// <summary>
        /// Unregistration walks the same lists as OnyxEnable; anchors added or removed while
        /// enabled would leave registrations unmatched.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            if (TargetBounds)
            {
                TargetBounds.UnregisterDependent(this, UILayoutData.DependencyAll);
            }

            for (int i = 0; i < Layouts.Count; i++)
            {
                var l = Layouts[i];
                for (int j = 0; j < l.AnchorLayouts.Count; j++)
                {
                    var anchor = l.AnchorLayouts[j].Anchor;
                    if (anchor != null)
                    {
                        anchor.UnregisterDependent(this, UILayoutData.DependencyAll);
                    }
                }
            }
        }

        /// <summary>
        /// Update only marks the widget dirty; the layout itself is applied later, in Reposition.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Check if layout has changed from what we know.
            if(m_currentLayoutID != GameState.Option.UILayout)
            {
                // We will dirty for all layouts, and then collapse them into the one layout eventually
                this.SetDirty(0, UILayoutData.DependencyAll);
            }
        }

        /// <summary>
        /// An ID at or past LayoutModes.Count is ignored and m_currentLayoutID stays unchanged, so
        /// the widget keeps being dirtied. Example: with two modes, ID 2 does nothing.
        /// </summary>
        public void UpdateLayoutMode(int layoutID)
        {
            if(layoutID < LayoutModes.Count)
            {
                var layoutType = LayoutModes[layoutID];
                UpdateLayout(layoutType);
                m_currentLayoutID = layoutID;
            }
        }

        /// <summary>
        /// Every layout entry of the matching type is applied, and OnLayoutChange fires once per
        /// match; with no match, no event fires.
        /// </summary>
        public void UpdateLayout(UICustomLayoutType layoutType)
        {
            for (int i = 0; i < Layouts.Count; i++)
            {
                var l = Layouts[i];
                if(l.LayoutType == layoutType)
                {
                    l.UpdateLayout();
                    OnLayoutChange.Trigger(this, layoutType);
                }
            }
        }

        /// <summary>
        /// After a switch, every layout in the manager is dirtied so that other components
        /// reposition against the new arrangement.
        /// </summary>
        public override void Reposition()
        {
            var layoutID = GameState.Option.UILayout;
            if (layoutID != m_currentLayoutID)
            {
                UpdateLayoutMode(layoutID);

                // swap for all layout
                UILayoutManager.Instance.DirtyAll();
            }
        }
    }
}
