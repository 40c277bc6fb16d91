/*
 * Deactivates the rain color level objects, then has WeatherHelper set up the light, moderate,
 * heavy and mesh rain particle systems, each from its own parent transform. Moderate and heavy
 * rain also expose extra child systems: large drops, plus mist for heavy rain. These start
 * deactivated.
 */
using UnityEngine;

[System.Serializable]
public class RainEffects
{
    [SerializeField]
    private Transform m_lightRainParent;
    private ParticleSystem m_lightRainParticleSystem;
    public ParticleSystem LightParticleSystem { get { return m_lightRainParticleSystem; } }

    [SerializeField]
    private Transform m_moderateRainParent;
    private ParticleSystem m_moderateRainParticleSystem;
    private ParticleSystem m_moderateRainDropsParticleSystem;
    public ParticleSystem ModerateParticleSystem { get { return m_moderateRainParticleSystem; } }
    public ParticleSystem ModerateDropsParticleSystem { get { return m_moderateRainDropsParticleSystem; } }

    [SerializeField]
    private Transform m_heavyRainParent;
    private ParticleSystem m_heavyRainParticleSystem;
    private ParticleSystem m_heavyRainDropsParticleSystem;
    private ParticleSystem m_heavyRainMistParticleSystem;
    public ParticleSystem HeavyParticleSystem { get { return m_heavyRainParticleSystem; } }
    public ParticleSystem HeavyDropsParticleSystem { get { return m_heavyRainDropsParticleSystem; } }
    public ParticleSystem HeavyMistParticleSystem { get { return m_heavyRainMistParticleSystem; } }

    [SerializeField]
    private Transform m_meshRainParent;
    private ParticleSystem m_meshRainParticleSystem;
    public ParticleSystem MeshParticleSystem { get { return m_meshRainParticleSystem; } }

    [SerializeField]
    private ColorLevelEffects m_rainColorLevels;
    public ColorLevelEffects RainColorLevels { get { return m_rainColorLevels; } }

    public void Initialize ()
    {
        m_rainColorLevels.Initialize ();

        WeatherHelper.InitializeParticleSystem (m_lightRainParent, out m_lightRainParticleSystem);

        WeatherHelper.InitializeParticleSystem (m_moderateRainParent, out m_moderateRainParticleSystem);
        // Transform.Find returns null for a missing path, and GetComponent on that null then
        // throws. The moderate parent must therefore contain a rain_day/large_drops child with a
        // ParticleSystem.
        m_moderateRainDropsParticleSystem = m_moderateRainParent.Find ("rain_day/large_drops").GetComponent<ParticleSystem> ();
        m_moderateRainDropsParticleSystem.gameObject.SetActive (false);

        WeatherHelper.InitializeParticleSystem (m_heavyRainParent, out m_heavyRainParticleSystem);
        // The heavy parent needs both the rain_day/large_drops and rain_day/mist children, and
        // each is switched off as soon as it is found.
        m_heavyRainDropsParticleSystem = m_heavyRainParent.Find ("rain_day/large_drops").GetComponent<ParticleSystem> ();
        m_heavyRainDropsParticleSystem.gameObject.SetActive (false);
        m_heavyRainMistParticleSystem = m_heavyRainParent.Find ("rain_day/mist").GetComponent<ParticleSystem> ();
        m_heavyRainMistParticleSystem.gameObject.SetActive (false);

        // Mesh rain uses the mesh variant of the helper, as the mesh dust does.
        WeatherHelper.InitializeMeshParticleSystem (m_meshRainParent, out m_meshRainParticleSystem);
    }
}
