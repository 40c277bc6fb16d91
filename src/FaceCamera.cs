/*
 * Points this object's forward against the main camera's forward at start and again after each
 * frame's updates.
 */
using UnityEngine;
using Onyx;

public class FaceCamera : MonoBehaviour
{
    void Start()
    {
        transform.rotation = Quaternion.LookRotation(-OnyxMainCamera.MainCamera.transform.forward);
    }

    void LateUpdate()
    {
        transform.rotation = Quaternion.LookRotation(-OnyxMainCamera.MainCamera.transform.forward);
    }
}
