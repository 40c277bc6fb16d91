/*
 * Draws an editor marker dimmed by slot: each slot subtracts 0.2 from yellow's red and green, so
 * slot 1 gives about (0.8, 0.72).
 */
using UnityEngine;

namespace Game
{
    public class SceneTransitionMarker : MonoBehaviour
    {
        public int slot;
    
        public void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Color mod = new Color(0.2f * slot, 0.2f * slot, 0, 0);
            Gizmos.color -= mod;
            Gizmos.DrawSphere( transform.position, 0.1f );
            GUIHelper.GizmoDrawCircle(transform.position, 0.5f);
        }
    }
}
