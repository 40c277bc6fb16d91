/*
 * Spins the AddWaveOverlay on the same object by degreesPerSecond, keeping its rotation wrapped
 * into 0 to 360.
 */
using UnityEngine;

using Ceto;

public class OceanOverlayRotator : MonoBehaviour
{
	private AddWaveOverlay m_waveOverlay;
	public float degreesPerSecond = 60.0f;

	void OnEnable()
	{
		m_waveOverlay = gameObject.GetComponent<AddWaveOverlay>();
	}

	void Update()
	{
		m_waveOverlay.rotation = Mathf.Repeat( m_waveOverlay.rotation + degreesPerSecond * Time.deltaTime, 360.0f );
	}
}
