/*
 * The marker on the ground where a party member is walking to: PartyMember places it at the
 * destination of its move, or at the interaction point of the object it goes to use, and hides it
 * when it has nowhere to go.
 */
using UnityEngine;

namespace Game
{
    public class DestinationCircle : MonoBehaviour
    {
        private Component m_owner;

        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set { if (gameObject.activeSelf != value) gameObject.SetActive(value); }
        }

        /// <summary>Ties the marker to the party member it shows the destination of; hidden until it has one.</summary>
        public void Set(Component owner)
        {
            m_owner = owner;
            Visible = false;
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
            Visible = m_owner != null;
        }

        public void SetObject(Vector3 interactionPoint)
        {
            SetPosition(interactionPoint);
        }
    }
}
