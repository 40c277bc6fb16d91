/*
 * Caches the Ceto Ocean and WaveSpectrum components on the given ocean object. Clear drops both
 * references, so the accessors return null until Initialize runs again.
 */
using UnityEngine;


public class OceanEffects
{
    public Ceto.Ocean Ocean { get { return m_ocean; } }
    private Ceto.Ocean m_ocean;

    public Ceto.WaveSpectrum WaveSpectrum { get { return m_waveSpectrum; } }
    private Ceto.WaveSpectrum m_waveSpectrum;

    public void Initialize (GameObject oceanGameObject)
    {
        m_ocean = oceanGameObject.GetComponent<Ceto.Ocean> ();
        m_waveSpectrum = oceanGameObject.GetComponent<Ceto.WaveSpectrum> ();
    }

    public void Clear ()
    {
        m_ocean = null;
        m_waveSpectrum = null;
    }
}
