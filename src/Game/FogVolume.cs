/*
 * Registers this volume with the shared Fog instance and draws its shape as an editor gizmo.
 * Update retries registration each frame until Fog.Instance exists, so the order in which the two
 * objects start does not matter.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game
{
	public class FogVolume : MonoBehaviour
	{
		public FogVolumeType	type;
		public	GameObject		customConvexMesh;

		// **********************************************************

		bool	m_registered;

		// **********************************************************

		void
		Update()
		{
			if (m_registered == false && null != Fog.Instance)
			{
				Fog.Instance.Add(this);
				m_registered = true;
			}
		}

		// **********************************************************

		void
		OnDisable()
		{
			if ((bool)Fog.Instance)
				Fog.Instance.Remove(this);
			// Clearing the flag lets Update register the volume again after it is re-enabled.
			m_registered = false;
		}

		// **********************************************************

		void
		OnDrawGizmos()
		{
			// Drawing in local space lets the transform's scale set the gizmo's size.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = new Color(0.2f, 0.2f, 0.8f);
			switch (type)
			{
				case FogVolumeType.Box:
					Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
					break;
				case FogVolumeType.Sphere:
					Gizmos.DrawWireSphere(Vector3.zero, 1);
					break;
			}
		}
	}
}
