/*
 * Swings the object's z rotation around ZeroAngle by up to Amplitude degrees on a sine wave
 * repeating every PeriodSeconds.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIRotateOscillate : MonoBehaviour
	{
		public float PeriodSeconds = 0.5f;
		public float Amplitude = 90f;
		public float ZeroAngle  = 0f;
		private float m_CurrentTime = 0f;
		
		void Update ()
		{
			m_CurrentTime = ( m_CurrentTime + Time.deltaTime ) % PeriodSeconds;
			// With the defaults, a quarter period (0.125 s) reaches 90 degrees.
			transform.rotation = Quaternion.Euler( new Vector3(0, 0, ZeroAngle + Amplitude * Mathf.Sin( 2 * Mathf.PI * m_CurrentTime/PeriodSeconds ) ) );
		}
	}
}
