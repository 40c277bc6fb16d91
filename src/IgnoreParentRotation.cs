using UnityEngine;
using UnityEngine.Serialization;
using Onyx;

public class IgnoreParentRotation : OnyxBehavior
{
    [Tooltip("If set, use the Override Rotation as the rotation for this object")]
    [FormerlySerializedAs("UseZeroRotation")]
    public bool UseOverrideRotation;

    [Tooltip("The global rotation to use for this object if Use Override Rotation is set.")]
    public Vector3 OverrideRotation;

    private Quaternion m_initialRotation;

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        // Store the initial rotation so that we can use it later
        if (UseOverrideRotation)
        {
            m_initialRotation = Quaternion.Euler(OverrideRotation);
        }
        else
        {
            m_initialRotation = transform.rotation;
        }
    }

    protected override void OnyxValidate()
    {
        base.OnyxValidate();
        if (UseOverrideRotation)
        {
            m_initialRotation = Quaternion.Euler(OverrideRotation);
        }
    }

    protected override void OnyxLateUpdate()
    {
        base.OnyxLateUpdate();

        // Apply the stored rotation to undo any rotation applied to the parent
        transform.rotation = m_initialRotation;
    }
}
