/*
 * A 2D box described by a centre point (OriginPosition), a Width and Height, and an Offset that
 * moves all four edges together. Every edge is computed on demand from these fields, so changing
 * any field moves the edges at once. Top is the edge with the smaller y. Intersects compares these
 * edges to test two boxes for overlap.
 */
using UnityEngine;

namespace Onyx
{
    [System.Serializable]
    public struct SkewedBounds2D
    {
        /// <summary>
        /// Top left based origin position
        /// Up is positive Y
        /// </summary>
        public Vector2 OriginPosition;

        public Vector2 Offset;
        public float Width;
        public float Height;

        /// <summary>
        /// Origin is set to width/2 height/2
        /// </summary>
        public SkewedBounds2D(Vector2 size)
        {
            Width = size.x;
            Height = size.y;
            // With the centre at half the size and no Offset, Left and Top are 0: width 4 and
            // height 2 give Left 0, Right 4, Top 0 and Bottom 2.
            OriginPosition = new Vector2(Width / 2f, Height / 2f);

            Offset = new Vector2();
        }

        /// <summary>
        /// Origin is set to width/2 height/2
        /// </summary>
        public SkewedBounds2D(float width, float height)
        {
            Width = width;
            Height = height;
            OriginPosition = new Vector2(Width / 2f, Height / 2f);

            Offset = new Vector2();
        }

        /// <summary>
        /// Origin is set to x + width/2, y + height/2, so Left is x and Top is y
        /// </summary>
        public SkewedBounds2D(float x, float y, float width, float height)
        {
            Width = width;
            Height = height;
            OriginPosition = new Vector2(x + Width / 2f, y + Height / 2f);

            Offset = new Vector2();
        }

        /// <summary>
        /// Origin added to position
        /// </summary>
        public SkewedBounds2D(Vector2 position, float width, float height)
        {
            Width = width;
            Height = height;
            // position is used directly as the centre, so the box spans half the width on each
            // side of it.
            OriginPosition = position;

            Offset = new Vector2();
        }

        public SkewedBounds2D(Vector2 origin, float left, float right, float top, float bottom)
        {
            OriginPosition = origin;
            // Only the spans are kept and the edges are rebuilt around origin: left 0, right 4 and
            // origin (10, 0) give Left 8 and Right 12.
            Width = right - left;
            Height = bottom - top;

            Offset = new Vector2();
        }

        public float Left
        {
            get
            {
                // Origin (10, 10), width 4 and Offset.x 1 give Left 10 - 2 + 1 = 9; Right then
                // gives 13.
                return OriginPosition.x - (Width / 2f) + Offset.x;
            }
        }

        public float Right
        {
            get
            {
                return OriginPosition.x + (Width / 2f) + Offset.x;
            }
        }

        public float Top
        {
            get
            {
                return OriginPosition.y - (Height / 2f) + Offset.y;
            }
        }

        public float Bottom
        {
            get
            {
                return OriginPosition.y + (Height / 2f) + Offset.y;
            }
        }

        public float RightSideWidth
        {
            get
            {
                // Equals Right - OriginPosition.x, the span from the centre to the right edge.
                return (Width / 2f) + Offset.x;
            }
        }

        public float LeftSideWidth
        {
            get
            {
                // Equals OriginPosition.x - Left, the span from the left edge to the centre.
                return (Width / 2f) - Offset.x;
            }
        }

        public float BottomSideHeight
        {
            get
            {
                return (Height / 2f) - Offset.y;
            }
        }

        public float TopSideHeight
        {
            get
            {
                return (Height / 2f) + Offset.y;
            }
        }

        public bool Intersects(SkewedBounds2D other)
        {
            // Two boxes overlap unless one lies wholly beyond the other on some axis. Because the
            // comparisons are strict, boxes that only share an edge count as intersecting.
            return !(Left > other.Right || Right < other.Left || Top > other.Bottom || Bottom < other.Top);
        }
    }
}
