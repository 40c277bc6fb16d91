/*
 * Makes the camera on this object render everything with a single replacement shader.
 */
using UnityEngine;

public class OccludedDynamicsScript : MonoBehaviour
{
    public Shader OccludedDynamicsShader;

    private void Start()
    {
        // Requires a Camera on the same GameObject. The empty tag applies the replacement shader
        // to every object.
        GetComponent<Camera>().SetReplacementShader(OccludedDynamicsShader, string.Empty);
    }
}
