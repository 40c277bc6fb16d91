/*
 * Sets the mask texture and render queue 3001 on the attached UIWidget's material. It does this on
 * Awake and on every inspector change, in edit mode too.
 */
using UnityEngine;
using Onyx; 

//Controls the shader effect on the deep water plane

namespace Game
{
[ExecuteInEditMode()]
public class WorldMapDeepWaterPlane : MonoBehaviour
{
    public Texture2D Mask;
    
    private UIWidget m_Widget;

    void Awake()
    {
        SetProperties();
    }

    private void OnValidate()
    {
        SetProperties(); 
    }

    private void SetProperties()
    {
        // Without a UIWidget, nothing is set.
        m_Widget = GetComponent<UIWidget>();
        if (m_Widget)
        {
            m_Widget.material.renderQueue = 3001;
            m_Widget.material.SetTexture("_Mask", Mask);
        }
    }
}
}
