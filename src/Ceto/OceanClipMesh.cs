/*
 * Registers the mesh on this object with the ocean's overlay manager as a clip mesh for as long as
 * the component is enabled. It also exposes that mesh and its object-to-world matrix to the
 * manager.
 */
using UnityEngine;

namespace Ceto
{
    [RequireComponent(typeof(MeshFilter))]
    public class OceanClipMesh : MonoBehaviour {

        private bool m_registered;
        private Mesh m_mesh;
        private Transform m_transform;

        public Mesh ClipMesh
        {
            get { return m_mesh; }
        }

        public Matrix4x4 ObjectToWorldMatrix
        {
            get { return m_transform.localToWorldMatrix; }
        }

        void OnEnable()
        {
            // m_registered stops duplicate adds across repeated enables. If no ocean exists at
            // enable time, the mesh stays unregistered until the component is enabled again.
            if (!m_registered && Ocean.Instance != null)
            {
                Ocean.Instance.OverlayManager.AddClipMesh(this);
                m_registered = true;
            }

            MeshFilter filter = GetComponent<MeshFilter>();
            // Uses sharedMesh, so the mesh is read without creating a per-object copy.
            m_mesh = filter.sharedMesh;
            m_transform = gameObject.transform;
        }

        void OnDisable()
        {
            // Only unregisters after a successful registration, and clears the flag so that a
            // later OnEnable registers again.
            if (m_registered && Ocean.Instance != null)
            {
                Ocean.Instance.OverlayManager.RemoveClipMesh(this);
                m_registered = false;
            }
        }
    }
}
