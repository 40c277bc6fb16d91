/*
 * Gives a weight for blending the aux sends of the two sides of a box-shaped doorway, taken from
 * where a position lies along the portal's axis through the box.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Onyx
{
	public class AudioEnvironmentPortal : OnyxBehavior
	{
		// ===============================================================================
		// Public Data Members
		// ===============================================================================
		public AudioEnvironment[] environments = new AudioEnvironment[2];
		public Vector3 axis = new Vector3(1, 0, 0);
		[System.Serializable]
		public class EnvListWrapper
		{
			public List<AudioEnvironment> list = new List<AudioEnvironment>();
		}
		public EnvListWrapper[] envList = new EnvListWrapper[] { new EnvListWrapper(), new EnvListWrapper() };

		// ===============================================================================
		// Exposed Methods
		// ===============================================================================
		public float GetAuxSendValueForPosition(Vector3 in_position, int index)
		{
			// Box size times world scale, projected onto the local axis, gives the portal's depth.
			// The object needs a BoxCollider, and a zero depth makes both results divide by zero.
			float portalSizeDotAxis = Vector3.Dot(Vector3.Scale(GetComponent<BoxCollider>().size, transform.lossyScale), axis);
			Vector3 worldAxis = Vector3.Normalize((transform.rotation) * axis);
			// dist is measured along the rotated axis from the face at minus half the depth, so it
			// runs from 0 to the depth inside the box.
			float dist = (Vector3.Dot(in_position - (transform.position - portalSizeDotAxis * 0.5f * worldAxis), worldAxis));
			// Index 0 falls from 1 at that face to 0 at the far face, and index 1 does the
			// reverse, both squared; at the center of a portal 4 deep, dist is 2 and both return
			// 0.25.
			if( index == 0 )
			{
				return (portalSizeDotAxis - dist) * (portalSizeDotAxis - dist) / (portalSizeDotAxis * portalSizeDotAxis);
			}
			else
			{
				return dist * dist / (portalSizeDotAxis * portalSizeDotAxis);
			}
			
		}
	}
}
