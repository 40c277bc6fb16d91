/*
 * Pins an object's local position and rotation every frame, in edit mode too, using either the
 * Euler angles or the quaternion field depending on UseEuler, and writes only values that differ.
 */
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class UIAbsoluteAnchor : MonoBehaviour
	{
		public bool UseEuler = false;
		public Vector3 LocalPosition = Vector3.zero;
		public Quaternion LocalRotation = Quaternion.identity;
		public Vector3 LocalEuler = Vector3.zero;

		void Update()
		{
			if ( transform.localPosition != LocalPosition )
				transform.localPosition = LocalPosition;
			
			if ( UseEuler )
			{
				var quaternion = Quaternion.Euler( LocalEuler );
				if ( transform.localRotation != quaternion )
					transform.localRotation = quaternion;
			}
			else
			{
				if ( transform.localRotation != LocalRotation )
					transform.localRotation = LocalRotation;
			}
		}
	}
}
