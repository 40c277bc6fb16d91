/*
 * The ring drawn under a selectable character (Faction.SelectionCircle). While the character plays a
 * waypoint animation the ring is made to follow its skeleton with a MatchTransform.
 */
using UnityEngine;

namespace Game.GameData
{
    public class SelectionCircle : MonoBehaviour
    {
        /// <summary>A component of the ring's object that it usually lacks (null when absent).</summary>
        public T GetComponentUnlikely<T>()
        {
            return ComponentUtils.GetComponentUnlikely<T>(this);
        }
    }
}
