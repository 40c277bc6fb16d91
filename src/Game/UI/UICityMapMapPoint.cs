/*
 * Marks a city map location that can be tied to a game map and a start point, and keeps the links
 * for roads leaving it, which pathfinding reads. Each RegisterAttachedRoad call adds one outbound
 * link. IsLocked reports whether the attached map may not be visited yet.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;
using System.Collections.ObjectModel;

namespace Game.UI
{
    public class UICityMapMapPoint : OnyxBehavior, ICityMapLocation
    {
        /// <summary>
        /// The game map associated with point, if any.
        /// </summary>
        [Tooltip("The game map associated with point, if any.")]
        public MapGameDataReference AttachedMap = new MapGameDataReference();

        /// <summary>
        /// The start point on the specified map associated with this point.
        /// </summary>
        [Tooltip("The start point on the specified map associated with this point.")]
        public StartPointID StartPoint;
        
        private UICityMapPathfindingManager m_pathMan = null;

        private List<UICityMapLink> m_outboundsLinks = new List<UICityMapLink>();

        private ReadOnlyCollection<UICityMapLink> m_outboundLinksReadOnly = null;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            
            // The owning pathfinding manager is looked up once, so gizmo drawing can ask whether
            // this point was closed.
            m_pathMan = this.GetComponentInParent<UICityMapPathfindingManager>();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // Grey marks points the pathfinding manager reports as closed. This is checked only in
            // play mode, where OnyxAwake has set the manager reference.
            if (Application.isPlaying && this.m_pathMan.WasClosed(this))
            {
                Gizmos.color = Color.grey;
            }

            // Points with a map draw as a solid sphere. Points without one draw as a wire outline
            // plus a clear sphere.
            if (!DataReference.IsNullOrEmpty(this.AttachedMap))
            {
                Gizmos.DrawSphere(transform.position, .01f);
            }
            else
            {
                Gizmos.DrawWireSphere(transform.position, .01f);
                Gizmos.color = Color.clear;
                Gizmos.DrawSphere(transform.position, .01f);
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position, .01f);
        }

        public void RegisterAttachedRoad(UICityMapRoad road)
        {
            // Each call adds a link from this point to the road's other end, with the road's full
            // distance as the link length. There is no duplicate check.
            m_outboundsLinks.Add(new UICityMapLink(
                this,
                road.GetOtherPoint(this),
                road,
                road.Distance
            ));
        }

        public Vector2 GetLocalPosition()
        {
            //on its local scale, the path manager is at z = 0
            return this.transform.localPosition;
        }

        public ReadOnlyCollection<UICityMapLink> GetOutboundLinks()
        {
            // The read-only wrapper is built once and wraps the live list, so links added later
            // still show through it.
            if (m_outboundLinksReadOnly == null)
            {
                m_outboundLinksReadOnly = new ReadOnlyCollection<UICityMapLink>(m_outboundsLinks);
            }

            return m_outboundLinksReadOnly;
        }

        public bool IsLocked
        {
            get
            {
                // A point is locked only when a map is attached, that map's world-map visibility
                // is not an unlocked type, and it is not the map the player is on now. Points
                // without a map are never locked.
                return (
                    !DataReference.IsNullOrEmpty(this.AttachedMap) &&
                    !WorldMap.IsUnlockedType(WorldMap.Instance.GetVisibility(this.AttachedMap.Data)) &&
                    GameState.Instance.CurrentMap.ID != this.AttachedMap.Data.ID);
            }
        }
    }
}
