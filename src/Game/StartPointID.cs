/*
 * Identifies a scene start point either by a fixed StartPoint.PointLocation value or, when the
 * location is ReferenceByName, by a name string. Equality, hashing and ToString treat Name as
 * meaningful only in the ReferenceByName case, so two IDs with the same fixed location compare
 * equal whatever their Name holds. The == and != operators forward to the typed Equals, so
 * comparing two IDs never boxes them.
 */
using MsgPack;
using System;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public struct StartPointID : IEquatable<StartPointID>
    {
        public StartPoint.PointLocation Point;
        public string Name;

        public StartPointID(string name)
        {
            Point = StartPoint.PointLocation.ReferenceByName;
            Name = name;
        }

        public StartPointID(StartPoint.PointLocation point)
        {
            Point = point;
            Name = null;
        }

        /// <summary>
        /// Empty is a by-name ID with an empty name; IsEmpty also accepts a null name.
        /// </summary>
        public static StartPointID Empty
        {
            get { return new StartPointID(String.Empty); }
        }

        public bool IsEmpty { get { return Point == StartPoint.PointLocation.ReferenceByName && String.IsNullOrEmpty(Name); } }


        public override bool Equals(object obj)
        {
            return obj is StartPointID && Equals((StartPointID)obj);
        }

        /// <summary>
        /// Kept in step with Equals: Name is mixed in, scaled by 111, only for by-name IDs, so
        /// equal IDs always hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            if (Point == StartPoint.PointLocation.ReferenceByName)
            {
                return Point.GetHashCode() + 111 * (Name == null ? 0 : Name.GetHashCode());
            }
            else
            {
                return Point.GetHashCode();
            }
        }


        public override string ToString()
        {
            if (IsEmpty)
            {
                return "Empty";
            }
            else if (Point == StartPoint.PointLocation.ReferenceByName)
            {
                return "ReferenceByName:" + Name;
            }
            else
            {
                return Point.ToString();
            }
        }

        public bool Equals(StartPointID other)
        {
            return other.Point == Point && (Point != StartPoint.PointLocation.ReferenceByName || other.Name == Name);
        }

        public static bool operator ==(StartPointID a, StartPointID b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(StartPointID a, StartPointID b)
        {
            return !a.Equals(b);
        }
    }
}
