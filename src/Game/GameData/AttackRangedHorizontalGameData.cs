/*
 * Defines the horizontal variant of ranged attack data: it adds a component carrying a projectile
 * height and moves the launch point of multi-hit projectiles. AssignComponentLinks fills
 * AttackRangedHorizontalComponent, or puts that component's Empty in its place, and must run
 * before ProjectileHeight is read. GetProjectileLaunchPosition shifts a multi-hit launch point
 * sideways from the target by half the multi-hit travel distance and raises it by
 * ProjectileHeight; any other attack launches at the target itself.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
    public class AttackRangedHorizontalGameData : AttackRangedGameData
    {
        // Constants
        public const string DataTypeID = "d503a3c1-1848-4305-9315-6be18aa6caf4";
        public const string BundleName = "attacks";

        /// <summary>
        /// Shared Empty instance, built once on first access and then handed to every caller.
        /// </summary>
        static AttackRangedHorizontalGameData s_empty;

        public AttackRangedHorizontalGameData() { }

        #region Accessors
        
        //-----------------------------------------------------------------------------
        // Empty           : Returns an empty game data object which is guaranteed
        ///                  valid to reduce the need to do null checks
        //-----------------------------------------------------------------------------
        public static AttackRangedHorizontalGameData Empty
        {
            get
            {
                // Create a new game data if doesn't exist
                if (s_empty == null)
                {
                    s_empty = new AttackRangedHorizontalGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                // Otherwise just return
                return s_empty;
            }
        }
        #endregion Accessors

        #region Components
        /// <summary>
        /// Null until AssignComponentLinks runs, so ProjectileHeight throws if it is read before
        /// linking.
        /// </summary>
        public AttackRangedHorizontalComponent AttackRangedHorizontalComponent { get; private set; }
        #endregion Components

        #region Attributes

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // ProjectileHeight - Auto Property
        //-----------------------------------------------------------------------------
        public float ProjectileHeight
        {
            get { return AttackRangedHorizontalComponent.ProjectileHeight; }
        }
        #endregion

        #region Initialization

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AssignComponentLinks
        //-----------------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            // Assign the components
            base.AssignComponentLinks();
            AttackRangedHorizontalComponent = GetComponent(typeof(AttackRangedHorizontalComponent)) as AttackRangedHorizontalComponent;

            // Sanity
            if (AttackRangedHorizontalComponent == null)
            {
                // Data without this component gets the component's Empty, so ProjectileHeight
                // always has an object to read after linking.
                AttackRangedHorizontalComponent = AttackRangedHorizontalComponent.Empty;
            }
        }

        #endregion Initialization

        #region Execution

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetProjectileLaunchPosition
        //-----------------------------------------------------------------------------
        public override Vector3 GetProjectileLaunchPosition(GameObject caster, AttackBase attackInstance, IStatusEffectOrigin origin, Vector3 target)
        {
            // Non-multi-hit attacks launch exactly at the target, with no height added.
            Vector3 launchPosition = target;

            // For multi-hit, project the launch location so that it will start the projectiles past the target
            bool isMultihit = (attackInstance == null) ? IsMultiHit : (attackInstance as AttackRanged).IsMultiHit;

            // A live attack instance's IsMultiHit takes precedence; the data's own flag is used
            // only when no instance is given.
            if (isMultihit)
            {
                // Check the direction of the projectile trajectory, and project beyond it
                Vector3 directionPos = target - caster.transform.position;
                // Flattening before Normalize keeps the offset horizontal, whatever the height
                // difference between caster and target.
                directionPos.y = 0f;
                directionPos.Normalize();

                // Rotating 90 degrees about the down axis turns the flat caster-to-target
                // direction into its horizontal perpendicular; for example, direction (0,0,1)
                // becomes about (-1,0,0).
                directionPos = Quaternion.AngleAxis(90f, Vector3.down) * directionPos;

                // The sideways distance is half the multi-hit travel distance: a travel distance
                // of 8 puts the launch point 4 units to the side of the target.
                directionPos = directionPos * (float)(GetMultiHitTravelDist(caster, attackInstance, null) / 2.0f);

                launchPosition += directionPos;

                // Height is applied only in the multi-hit case, after the sideways shift.
                launchPosition.y += ProjectileHeight;
            }

            return launchPosition;
        }
        #endregion Execution
    }
}
