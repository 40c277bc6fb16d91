/*
 * Holds the cloud object and its color levels. Initialize only deactivates the color level objects
 * and leaves the clouds untouched.
 */
using UnityEngine;

[System.Serializable]
public class CloudEffects
{
    [SerializeField]
    private Clouds m_clouds;

    [SerializeField]
    private ColorLevelEffects m_colorLevels;

    public Clouds Clouds { get { return m_clouds; } }
    public ColorLevelEffects CloudColorLevels { get { return m_colorLevels; } }

    public void Initialize ()
    {
        m_colorLevels.Initialize ();
    }
}
