/*
 * Bounds a buoyant object's local height between offsets from the ocean level. It fires a splash
 * once each time the object rises to the trigger height, re-arming only after it falls to the
 * reset height. The splash appears at the position captured on enable, lifted to the trigger
 * height.
 */
using UnityEngine;
using Ceto;
using System.Collections.Generic;


namespace Game.Ocean
{
	[RequireComponent( typeof(Buoyancy) )]
	public class SplashBall : MonoBehaviour
	{
		public GameObject splashPrefab;
		public float maxOffset = 5.0f;
		public float minOffset = -5.0f;
		public float triggerOffset = 4.5f;
		public float resetOffset = -2.0f;

		private Buoyancy m_buoyancy;
		private Transform m_transform;
		private Vector3 m_startPos;
		/// <summary>
		/// Armed flag: with level 0, trigger 4.5 and reset -2, a rise to 4.6 fires once, and
		/// nothing fires again until the height drops to -2 or below.
		/// </summary>
		private bool m_readyToTrigger = true;

		/// <summary>
		/// These heights read Ocean.Instance, so callers check that it exists first.
		/// </summary>
		private float MaxY
		{
			get
			{
				return Ceto.Ocean.Instance.level + maxOffset;
			}
		}

		private float MinY
		{
			get
			{
				return Ceto.Ocean.Instance.level + minOffset;
			}
		}

		private float TriggerHeight
		{
			get
			{
				return Ceto.Ocean.Instance.level + triggerOffset;
			}
		}

		private float ResetHeight
		{
			get
			{
				return Ceto.Ocean.Instance.level + resetOffset;
			}
		}

		void OnEnable()
		{
			m_transform = transform;
			m_buoyancy = GetComponent<Buoyancy>();
			m_startPos = m_transform.position;
		}

		void FixedUpdate()
		{
			if( null == Ceto.Ocean.Instance )
			{
				return;
			}

			float localOffsetY = m_transform.localPosition.y;
			localOffsetY = Mathf.Clamp( localOffsetY, MinY, MaxY );

			m_transform.localPosition = new Vector3( m_transform.localPosition.x, localOffsetY, m_transform.localPosition.z );

			if( localOffsetY >= TriggerHeight && m_readyToTrigger )
			{
				TriggerEffects();
				m_readyToTrigger = false;
			}

			if( localOffsetY <= ResetHeight )
			{
				m_readyToTrigger = true;
			}
		}

		private void TriggerEffects()
		{
			Vector3 pos = m_startPos;
			pos.y = TriggerHeight;

			// The parent is the object's own parent, or null at the scene root.
			Transform parent = ( null != m_transform.parent ) ? m_transform.parent : null;
			GameUtilities.LaunchEffect( splashPrefab, pos, m_transform.localRotation, 1.0f, parent, null, false );
		}

		private void GetAllChildParticleSystems( List<ParticleSystem> particleSystems, Transform root )
		{
			// Depth-first: children are added before the node itself, appended to the caller's
			// list without clearing it.
			for( int i = 0; i < root.transform.childCount; ++i )
			{
				GetAllChildParticleSystems( particleSystems, root.transform.GetChild(i) );
			}

			ParticleSystem ps = root.gameObject.GetComponent<ParticleSystem>();
			if( null != ps )
			{
				particleSystems.Add( ps );
			}
		}

		void OnDrawGizmos()
		{
			// m_buoyancy is set only in OnEnable, so nothing is drawn before the component has
			// been enabled.
			if( null == m_buoyancy || null == Ceto.Ocean.Instance )
			{
				return;
			}

			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere( transform.position, m_buoyancy.radius );

			Gizmos.color = Color.yellow;
			Vector3 maxGizmo = transform.position;
			maxGizmo.y = MaxY;
			Vector3 minGizmo = transform.position;
			minGizmo.y = MinY;
			Gizmos.DrawLine( maxGizmo, minGizmo );
		}
	}
}
