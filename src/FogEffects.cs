/*
 * Finds the fog component under the fog parent, switches the fog object off and the parent on, and
 * deactivates both fog color level sets. Without a fog parent nothing runs and Fog stays null.
 */
using UnityEngine;

[System.Serializable]
public class FogEffects
{
    [SerializeField]
    private Transform m_fogParent;
    private Game.Fog m_fog;
    public Game.Fog Fog { get { return m_fog; } }

    [SerializeField]
    private ColorLevelEffects m_depthFogColorLevels;
    public ColorLevelEffects DepthFogColorLevels { get { return m_depthFogColorLevels; } }
    [SerializeField]
    private ColorLevelEffects m_volumeFogColorLevels;
    public ColorLevelEffects VolumeFogColorLevels { get { return m_volumeFogColorLevels; } }

    public void Initialize ()
    {
        if (m_fogParent != null)
        {
            m_depthFogColorLevels.Initialize ();
            m_volumeFogColorLevels.Initialize ();

            // Passing true lets the search find the fog on an inactive child.
            m_fog = m_fogParent.GetComponentInChildren<Game.Fog> (true);
            m_fog.gameObject.SetActive (false);

            //We need the parent active so we can capture the child game object.
            m_fogParent.gameObject.SetActive (true);
        }
    }
}
