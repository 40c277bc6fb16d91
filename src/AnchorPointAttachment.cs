/*
 * Keeps a GameObject attached to an anchor object, which is found by exact name among objects
 * tagged "AnchorPoint", with offsets added to the anchor's position, rotation and scale. The
 * anchor is cached in a non-serialized field and looked up again whenever that cache is empty.
 * Because the component runs in edit mode, the selection gizmo callback lets a designer either
 * record the current placement as offsets or snap onto the nearest anchor in range.
 * UpdateTransform then rewrites this object's transform from the cached anchor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnchorPointAttachment : MonoBehaviour
{
    private static readonly string AnchorPointTag = "AnchorPoint";

    public string           AnchorPointName         = string.Empty;
    public Vector3          PositionOffset          = Vector3.zero;
    public Vector3          RotationOffset          = Vector3.zero;
    /// <summary>
    /// Added to the anchor's localScale rather than multiplied, so zero keeps the anchor's scale;
    /// e.g. anchor (1,1,1) with offset (0.5,0,0) gives (1.5,1,1).
    /// </summary>
    public Vector3          ScaleOffset             = Vector3.zero;

    [Tooltip("Enable snapping to the closest anchor point when moving the object in the editor")]
    public bool       EnableSnapping  = false;
    [Tooltip("Moving the object will set the offset from the anchor point.")]
    public bool       UpdateOffset    = false;
    [Tooltip("Snapping to an anchor point will update the attachment's rotation")]
    public bool       SnapRotation    = true;
    [Tooltip("Snapping to an anchor point will update the attachment's scale")]
    public bool       SnapScale       = true;
    public float      SnapDistance    = 1.5f;

    [System.NonSerialized]
    GameObject        m_anchorPointObject;

    #region Unity Methods

    void Start()
    {
        UpdateTransform();
    }

    void Awake()
    {
        // Lookup happens in Awake so the cache is filled before Start applies the transform.
        m_anchorPointObject = FindAnchorPoint();
    }

    void OnDrawGizmosSelected()
    {
        // Recording offsets takes precedence, so with both flags on, snapping never runs.
        if (UpdateOffset == true)
        {
            UpdateLocalOffset();
        }
        else if (EnableSnapping == true)
        {
            SnapToNearbyPoint(SnapDistance);
        }
    }

    #endregion

    #region Public Methods

    public string GetAnchorPointName()
    {
        return AnchorPointName;
    }

    public string GetAnchorPointTag()
    {
        if (m_anchorPointObject == null)
        {
            m_anchorPointObject = FindAnchorPoint();
        }

        if (m_anchorPointObject != null)
        {
            AnchorPoint ap = m_anchorPointObject.GetComponent<AnchorPoint>();
            if (ap != null)
            {
                return ap.AnchorPointTag;
            }
        }
       
        return string.Empty;
    }

    public bool HasValidAnchor()
    {
        if (m_anchorPointObject == null)
        {
            m_anchorPointObject = FindAnchorPoint();
        }

        if (m_anchorPointObject == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// anchorPoint must not be null. Storing its name lets a later lookup by name find the same
    /// object again once the cache is empty.
    /// </summary>
    public void SetAnchorPoint(AnchorPoint anchorPoint)
    {
        m_anchorPointObject = anchorPoint.gameObject;
        AnchorPointName = m_anchorPointObject.name;

        UpdateTransform();
    }

    public void ResetOffset()
    {
        PositionOffset = Vector3.zero;
        RotationOffset = Vector3.zero;
        ScaleOffset = Vector3.zero;

        UpdateTransform();
    }

    #endregion
    #region Private Methods

    /// <summary>
    /// Does nothing until an anchor is cached. Rotation starts from the anchor's and then turns by
    /// RotationOffset, as Euler degrees in world space.
    /// </summary>
    public void UpdateTransform()
    {
        if (m_anchorPointObject != null)
        {
            transform.position = m_anchorPointObject.transform.position + PositionOffset;

            if (SnapRotation)
            {
                transform.rotation = m_anchorPointObject.transform.rotation;
                transform.Rotate(RotationOffset, Space.World);
            }

            if (SnapScale)
            {
                transform.localScale = m_anchorPointObject.transform.localScale + ScaleOffset;
            }
        }
    }

    void SnapToNearbyPoint(float snapDist)
    {
        GameObject[] anchorPoints = GameObject.FindGameObjectsWithTag(AnchorPointTag);

        GameObject closest = null;
        // Starting at the snap distance means only anchors strictly closer than it qualify; e.g.
        // with 1.5, anchors at 1.0 and 2.0 give the one at 1.0, and with none in range nothing
        // changes.
        float closestDist = snapDist;
        foreach (GameObject anchorPt in anchorPoints)
        {
            float dist = Vector3.Distance(anchorPt.transform.position, transform.position);
            if (dist < closestDist)
            {
                closest = anchorPt;
                closestDist = dist;
            }
        }

        // Skips the snap when the object already sits within 0.001 units of the nearest anchor.
        if (closest != null && closestDist > 0.001f)
        {
            AnchorPointName = closest.name;
            m_anchorPointObject = closest;
            UpdateTransform();
        }
    }

    void UpdateLocalOffset()
    {
        if (m_anchorPointObject != null)
        {
            // Offsets are plain differences, including a component-wise difference of Euler
            // angles, which UpdateTransform later adds back.
            PositionOffset = transform.position - m_anchorPointObject.transform.position;
            RotationOffset = transform.rotation.eulerAngles - m_anchorPointObject.transform.rotation.eulerAngles;
            ScaleOffset    = transform.localScale - m_anchorPointObject.transform.localScale;
        }
    }

    /// <summary>
    /// Returns the first tagged object in the returned array whose name equals AnchorPointName, or
    /// null when none matches.
    /// </summary>
    GameObject FindAnchorPoint()
    {
        GameObject[] anchorPoints = GameObject.FindGameObjectsWithTag(AnchorPointTag);

        for (int i = 0; i < anchorPoints.Length; ++i)
        {
            if (string.Compare(anchorPoints[i].name, AnchorPointName) == 0)
            {
                return anchorPoints[i];
            }
        }

        return null;
    }

    #endregion
}
