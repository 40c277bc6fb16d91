/*
 * Holds the dust particle systems and the dust color levels. Initialize first deactivates the
 * color level objects, then has WeatherHelper fill the ordinary and mesh dust systems from their
 * parent transforms; both stay null until then.
 */
using UnityEngine;

[System.Serializable]
public class DustEffects
{
    [SerializeField]
    private Transform m_dustParent;
    private ParticleSystem m_dustParticleSystem;
    public ParticleSystem DustParticleSystem { get { return m_dustParticleSystem; } }

    [SerializeField]
    private Transform m_meshDustParent;
    private ParticleSystem m_meshDustParticleSystem;
    public ParticleSystem DustMeshParticleSystem
    {
        get { return m_meshDustParticleSystem; }
    }

    [SerializeField]
    private ColorLevelEffects m_dustColorLevels;
    public ColorLevelEffects DustColorLevels { get { return m_dustColorLevels; } }

    public void Initialize ()
    {
        m_dustColorLevels.Initialize ();

        WeatherHelper.InitializeParticleSystem (m_dustParent, out m_dustParticleSystem);
        WeatherHelper.InitializeMeshParticleSystem (m_meshDustParent, out m_meshDustParticleSystem);
    }
}
