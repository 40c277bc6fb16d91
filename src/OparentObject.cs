/*
 * Feeds this object's tagged materials into the per-camera ordering on OparentCamera. Start caches
 * the renderer and keeps only materials whose "OParent" tag is "True". Whenever a camera is about
 * to render the object, QueueRender measures the object's depth along that camera's horizontal
 * view direction. It then adds each tagged material with that depth and the renderer's sorting
 * layer. Cameras without OparentCamera are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class OparentObject : MonoBehaviour {

    private Renderer m_renderer;
    private ParticleSystemRenderer m_particleRenderer;
    private List<Material> m_materials = new List<Material>();

    private void UpdateMaterials()
    {
        if (m_renderer == null)
        {
            return;
        }

        m_materials.Clear();

        // Renderer.materials gives this renderer its own material instances, so render queue
        // changes affect only this object.
        Material[] mtls = m_renderer.materials;
        for (int i = 0; i < mtls.Length; i++)
        {
            // Materials without the tag return the empty default and are left out.
            if (mtls[i].GetTag("OParent", false, string.Empty) != "True")
            {
                continue;
            }
            m_materials.Add(mtls[i]);
        }
    }

    private void QueueRender(Camera cam)
    {
        OparentCamera oparent = cam.GetComponent<OparentCamera>();
        if (oparent == null)
        {
            return;
        }

        Vector3 viewDir = cam.transform.TransformDirection(Vector3.forward);
        // The view direction is flattened to the ground plane, so camera pitch and object height
        // do not change the ordering. A camera looking straight down gives a zero vector, which
        // makes every distance 0.
        Vector3 projPlaneNorm = Vector3.Normalize(new Vector3(viewDir.x, 0.0f, viewDir.z));

        for (int i = 0; i < m_materials.Count; i++)
        {
            Vector3 pos = new Vector3(transform.position.x, 0.0f, transform.position.z);
            // Projection onto the flattened forward axis from the world origin. Differences
            // between objects still equal their relative depth in front of the camera.
            float dist = Vector3.Dot(projPlaneNorm, pos);

            if (m_particleRenderer != null)
            {
                // Particle renderers add their sortingFudge, so they can be pushed nearer or
                // farther in the order.
                dist += m_particleRenderer.sortingFudge;
            }
            
            oparent.Add(m_renderer.sortingLayerID, m_materials[i], dist);
        }
    }

    void Start()
    {
        m_renderer = GetComponent<Renderer>();
        // An exact type check: only a ParticleSystemRenderer gets the particle-specific handling.
        if (m_renderer != null && m_renderer.GetType() == typeof(ParticleSystemRenderer))
        {
            m_particleRenderer = (ParticleSystemRenderer)m_renderer;
            m_particleRenderer.probeAnchor = this.transform;
        }

        UpdateMaterials();
    }

    void OnWillRenderObject()
    {
        // Unity calls this once for each camera that renders the object, and Camera.current is
        // that camera.
        QueueRender(Camera.current);
    }
}
