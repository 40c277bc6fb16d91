/*
 * Plays one flash on the required Light each time it is enabled. The intensity ramps from zero to
 * a peak over m_introTime, holds for m_peakTime, fades to zero over the exit time, then stays at
 * zero.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightningFlashVfx : MonoBehaviour
{
	[SerializeField]
	private float m_minIntensity = 0.4f;

	[SerializeField]
	private float m_maxIntensity = 1.0f;

	[SerializeField]
	private float m_introTime = 0.11f;

	[SerializeField]
	private float m_peakTime = 0.1f;

	[SerializeField]
	private float m_quickExitTime = 0.4f;

    private Light m_light = null;
	private float m_timer = 0.0f;
	private float m_intensity = 0.0f;
	private float m_exitTime = 0.0f;

	void Awake()
	{
		m_light = GetComponent<Light>();
        // Until Initialize is called again, the peak is the full m_maxIntensity, as for distance
        // 0.
        Initialize(0f);
	}

    void OnEnable()
    {
        m_light.intensity = 0;
        m_timer = 0;
    }

	void Update()
	{
		m_timer += Time.deltaTime;
		// With the defaults the ramp ends at 0.11 s, the hold at 0.21 s and the fade at 0.61 s.
		if(m_timer < m_introTime)
		{
			m_light.intensity = Mathf.Lerp(0, m_intensity, m_timer / m_introTime);
		}
		else if(m_timer < (m_introTime + m_peakTime))
		{
			m_light.intensity = m_intensity;
		}
		else if(m_timer < (m_introTime + m_peakTime + m_exitTime))
		{
			m_light.intensity = Mathf.Lerp(m_intensity, 0, (m_timer - m_introTime - m_peakTime) / m_exitTime);
		}
		else
		{
			m_light.intensity = 0;
		}
	}

    public void Initialize(float distance)
    {
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, UnityEngine.Random.Range(0, 360), transform.rotation.eulerAngles.z);

        // Distance acts as a 0..1 blend, and Lerp clamps values outside that range. With the
        // defaults, 0 gives 1.0, 1 gives 0.4 and 0.5 gives 0.7.
        m_intensity = Mathf.Lerp(m_maxIntensity, m_minIntensity, distance);
        m_exitTime = m_quickExitTime;
    }
}
