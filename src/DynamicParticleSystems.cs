/// <summary>
/// Groups several DynamicParticleSystem instances so they are driven with the same strength and
/// alpha, and reports the first member's alpha as the group's alpha.
/// </summary>
public class DynamicParticleSystems
{
    DynamicParticleSystem[] m_particleSystems;

    public float Alpha
    {
        get
        {
            // A null or empty group reports full alpha.
            if (m_particleSystems == null || m_particleSystems.Length == 0)
            {
                return 1f;
            }

            return m_particleSystems[0].Alpha;
        }
    }

    public DynamicParticleSystems(params DynamicParticleSystem[] particleSystems)
    {
        m_particleSystems = particleSystems;
    }
    
    public void UpdateActive(float strength, float alpha)
    {
        // Unlike Alpha, these loops expect a non-null array; each member does its own null check
        // on its ParticleSystem.
        foreach (DynamicParticleSystem particleSystem in m_particleSystems)
        {
            particleSystem.UpdateActive(strength, alpha);
        }
    }

    public void UpdateInactive()
    {
        foreach (DynamicParticleSystem particleSystem in m_particleSystems)
        {
            particleSystem.UpdateInactive();
        }
    }
}
