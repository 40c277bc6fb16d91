/*
 * OffMeshArea exposes the endpoints of two off-mesh links that bound an area. The start link
 * supplies the left side and the end link the right side, and each link's start and end transforms
 * give the two ends. Direction is taken from the start link only.
 */
using UnityEngine;

public class OffMeshArea : MonoBehaviour
{
    [SerializeField] private UnityEngine.AI.OffMeshLink m_areaStart;

    [SerializeField] private UnityEngine.AI.OffMeshLink m_areaEnd;

    [SerializeField] private UnityEngine.AI.OffMeshLink[] m_areaLinks;

    public UnityEngine.AI.OffMeshLink[] Links
    {
        get { return m_areaLinks; }
    }

    public Vector3 StartSideLeft
    {
        get { return m_areaStart.startTransform.position; }
    }

    public Vector3 StartSideRight
    {
        get { return m_areaEnd.startTransform.position; }
    }

    public Vector3 EndSideLeft
    {
        get { return m_areaStart.endTransform.position; }
    }

    public Vector3 EndSideRight
    {
        get { return m_areaEnd.endTransform.position; }
    }

    public bool BiDirectional
    {
        get { return m_areaStart.biDirectional; }
    }
}
