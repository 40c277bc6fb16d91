/*
 * The trigger collider given to a projectile that hits everything in its way (a rapid-fire
 * weapon's): it marks the collider as the projectile's, for the collision checks to find.
 */
using UnityEngine;

namespace Game.GameData
{
    public class ProjectileImpactTrigger : MonoBehaviour
    {
    }
}
