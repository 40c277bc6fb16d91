/*
 * Fires pooled lightning strike and flash objects. A pool entry counts as free while its
 * GameObject is inactive; firing activates it, so it stays taken until it is deactivated again.
 * Each fire method returns false when every entry in its pool is active.
 */
using UnityEngine;

[System.Serializable]
public class LightningEffects
{
    [SerializeField]
    private GameObject[] m_lightningStrikes;

    [SerializeField]
    private GameObject[] m_lightningFlashes;

    public void Initialize ()
    {

    }

    public bool FireLightningStrikeVFX (Vector3 position)
    {
        var vfx = GetFreeLightningStrikeVFX ();
        if (vfx != null)
        {
            // Position is set before activation so the strike appears at the target point.
            vfx.transform.position = position;
            vfx.gameObject.SetActive (true);

            return true;
        }

        return false;
    }

    public bool FireLightningFlashVFX (float distance)
    {
        var vfx = GetFreeLightningFlashVFX ();
        if (vfx != null)
        {
            var flashVfx = vfx.GetComponentInChildren<LightningFlashVfx> ();
            flashVfx.Initialize (distance);
            vfx.gameObject.SetActive (true);

            return true;
        }

        return false;
    }

    private GameObject GetFreeLightningStrikeVFX ()
    {
        // Takes the first inactive entry in array order, so lower entries are reused first.
        for (int i = 0; i < m_lightningStrikes.Length; i++)
        {
            var vfx = m_lightningStrikes [i];
            if (vfx.activeSelf)
                continue;

            return vfx;
        }

        return null;
    }

    private GameObject GetFreeLightningFlashVFX ()
    {
        for (int i = 0; i < m_lightningFlashes.Length; i++)
        {
            var vfx = m_lightningFlashes [i];
            if (vfx.activeSelf)
                continue;

            return vfx;
        }

        return null;
    }
}
