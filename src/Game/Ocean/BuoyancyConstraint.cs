/*
 * Keeps a buoyant object within range of where it stood when enabled, clamping only local X and Z
 * each physics step while Y stays free. For example, with start (0,0) and range 1, a position of
 * (3,4) is pulled to (0.6,0.8).
 */
using UnityEngine;
using Ceto;


namespace Game.Ocean
{
	[RequireComponent( typeof(Buoyancy) )]
	public class BuoyancyConstraint : MonoBehaviour
	{
		private Transform m_transform;
		private Vector2 m_startPosXZ;
		public float range = 1.0f;

		void OnEnable()
		{
			m_transform = transform;
			m_startPosXZ = new Vector2( m_transform.localPosition.x, m_transform.localPosition.z );
		}

		void FixedUpdate()
		{
			if( null == Ceto.Ocean.Instance )
			{
				return;
			}

			Vector2 thisPosXZ = new Vector2( m_transform.localPosition.x, m_transform.localPosition.z );
			Vector2 offset = ( thisPosXZ - m_startPosXZ );

			float offsetMag2 = offset.sqrMagnitude;
			if( offsetMag2 != 0 )
			{
				float magnitude = Mathf.Sqrt(offsetMag2);
				Vector2 clampedThisPos = m_startPosXZ + offset.normalized * Mathf.Min( range, magnitude );
				m_transform.localPosition = new Vector3( clampedThisPos.x, m_transform.localPosition.y, clampedThisPos.y );
			}
		}
	}
}
