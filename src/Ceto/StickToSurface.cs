/*
 * Keeps the object on the ocean surface by setting its height to the wave height at its x/z
 * position every frame, and skips the frame while no Ocean instance exists. IgnoreOceanEvents has
 * no code and works only by being attached.
 */
using UnityEngine;
using Onyx;

namespace Ceto{
	/// <summary>
	/// This class makes an object stick to the ocean surface and update with the water depth. 
	/// This class should not be used with a buoyancy shape, or buoyant structure and is 
	/// best used on objects outside of the simulation grid. 
	/// </summary>
	[AddComponentMenu("Ceto/Buoyancy/StickToSurface")]
	public class StickToSurface : MonoBehaviour 
	{
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start () 
		{
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update() 
		{
			if (Ocean.Instance == null)
				return;

			Vector3 pos = transform.position;
			// Only y is replaced, so horizontal movement made elsewhere is kept.
			pos.y = Ocean.Instance.QueryWaves(pos.x, pos.z);
			transform.position = pos;
		}
	}

	/// <summary>
	///  Add this script to make the object ignore when the ocean adds or removes its child objects.  
	/// Note that when the ocean is notified it will notify the parent of this object. 
	/// </summary>
	public class IgnoreOceanEvents : MonoBehaviour
	{
	}
}
