/*
 * Projectile lifecycle states, with Active as the zero default value.
 */
namespace Game
{
	public enum ProjectileState
	{
		Active,
		Disabled,
		Destroyed
	}
}
