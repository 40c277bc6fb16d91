/*
 * Steps the object's z rotation by Increment degrees every IntervalSeconds.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIRotateByTicks : MonoBehaviour
	{
		public float Increment = 25f;
		public float IntervalSeconds = 1.0f;
		private float m_CurrentTime = 0f;
		private float m_CurrentAngle = 0f;
		
		void Update ()
		{
			m_CurrentTime += Time.deltaTime;
			if ( m_CurrentTime >= IntervalSeconds ) 
			{
				// Subtracting keeps the leftover time; 15 steps of 25 degrees wrap to 15.
				m_CurrentTime -= IntervalSeconds;
				m_CurrentAngle = ( m_CurrentAngle + Increment ) % 360f;
				transform.rotation = Quaternion.Euler( new Vector3( 0, 0, m_CurrentAngle ) );
			}
		}
	}
}
