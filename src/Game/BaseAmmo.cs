using UnityEngine;
using Game;

namespace Game
{
	/// <summary>
	/// An ammo type for a range weapon.
	/// </summary>
	public abstract class BaseAmmo : Projectile
	{
		/// <summary>
		/// Used to multiple damage
		/// </summary>
		[Tooltip("I am used by artifact to multiple damage of range weapon")]
		public float DamageMultiplier = 1.0f;

		/// <summary>
		/// Gets or sets the number of projectiles per shot for this weapon.
		/// </summary>
		/// <value>The projectiles per shot.</value>
		public int ProjectilesPerShot = 1;
	}
}
