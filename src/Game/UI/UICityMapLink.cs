/*
 * Describes one directed step of a city map route: a start location, an end location, the road
 * that joins them and the distance covered. Direction compares whichever end is a map point with
 * the road's A and B ends. A default-constructed value serves as the empty link.
 */
using System;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Represents a traversible edge between two city map points.
    /// </summary>
    public struct UICityMapLink
    {
        public readonly ICityMapLocation From;
        public readonly ICityMapLocation To;
        public readonly UICityMapRoad Road;
        public readonly float Length;

        public UICityMapLink(ICityMapLocation from, ICityMapLocation to, UICityMapRoad road, float length)
        {
            this.From = from;
            this.To = to;
            this.Road = road;
            this.Length = length;
        }

        /// <summary>
        /// Returns +1 if this link goes from A -> B, and -1 if it goes B -> A.
        /// </summary>
        public int Direction
        {
            get
            {
                // Only a map-point end can be compared with the road's ends, so From is checked
                // first and To only when From is not a map point. A link counts as +1 when From is
                // the road's A end or To is its B end.
                if (this.From is UICityMapMapPoint)
                {
                    if (this.Road.A == (UICityMapMapPoint)this.From)
                    {
                        return +1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (this.To is UICityMapMapPoint)
                {
                    if (this.Road.B == (UICityMapMapPoint)this.To)
                    {
                        return +1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    throw new InvalidOperationException("Neither end of the link is a map point.");
                }
            }
        }

        public static UICityMapLink Empty
        {
            get
            {
                return new UICityMapLink();
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Empty is the default struct, whose two locations are both null. A link with just
                // one null end is not treated as empty.
                return this.From == null && this.To == null;
            }
        }

        public override string ToString()
        {
            return this.From.ToString() + " -> " + this.To.ToString();
        }
    }
}
