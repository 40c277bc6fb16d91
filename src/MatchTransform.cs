/*
 * Makes its GameObject follow a target each late update, copying the target's world position plus
 * an offset and, unless IgnoreRotation is set, its world rotation. On awake it registers itself
 * with a BuoyantStructure on the target, if one exists. Clear stops following and resets the local
 * pose.
 */
using UnityEngine;
using Onyx;
using Ceto;

public class MatchTransform : OnyxBehavior
{
    public Transform DesiredTransform;

    private Vector3 m_offset = Vector3.zero;
    public bool UseLocal;
    public bool IgnoreRotation;

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        if(DesiredTransform)
        {
            BuoyantStructure buoint = DesiredTransform.gameObject.GetComponent<BuoyantStructure>();

            if (buoint != null)
            {
                buoint.MatchingTransform = this;
            }
        }
    }

    protected override void OnyxLateUpdate()
    {
        if (DesiredTransform)
        {
            // The offset is added in world space and does not rotate with the target.
            transform.position = DesiredTransform.position + m_offset;
            if (!IgnoreRotation)
            { 
                transform.rotation = DesiredTransform.rotation;
            }
        }

        base.OnyxLateUpdate();
    }

    public void SetOffset(Vector3 offset)
    {
        m_offset = offset;
    }

    public void Clear()
    {
        DesiredTransform = null;
        m_offset = Vector3.zero;
        // Local position and rotation are reset so the object returns to its parent-relative
        // origin once following stops.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        IgnoreRotation = false;
    }
}
