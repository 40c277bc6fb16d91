using UnityEngine;
using System;
using System.Xml.Serialization;

namespace Game.GameData
{
    public class AttackGrappleGameData : AttackMeleeGameData
    {
        /// <summary>
        /// The GUID of this game data object type
        /// NOTE: See Data_Classes.xlsx for details
        /// NOTE: If this type is updated, then do be sure to update <seealso cref="AttackGrappleGameDataReference.s_dataTypeIDs"/>
        /// </summary>
        public const String DataTypeID = "74b69548-1ef2-46c1-a551-2d988c006eb3";

        /// <summary>
        /// The name of the bundle the prefab should be found in for this game data type
        /// </summary>
        public const String BundleName = "attacks";

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        private static AttackGrappleGameData s_empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AttackGrappleGameData()
            : base()
        {
        }

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        public static AttackGrappleGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackGrappleGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// The AttackGrappleComponent for this game data object.
        /// </summary>
        public AttackGrappleComponent AttackGrappleComponent { get; private set; }

        /// <summary>
        /// When an object is hit and grappled, how long it will be knocked down
        /// </summary>
        public float KnockdownTime { get { return AttackGrappleComponent.KnockdownTime; } }

        /// <summary>
        /// When an object is hit and grappled, the Damage that will be applied every second or other parameter
        /// </summary>
        public AttackBaseGameData DamageAttack { get { return AttackGrappleComponent.DamageAttack; } }

        /// <summary>
        /// When an object is hit and grappled, the Damage that will be applied every second or other parameter
        /// </summary>
        public Guid DamageAttackID { get { return AttackGrappleComponent.DamageAttackID; } }

        /// <summary>
        /// Assigns the attack grapple component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AttackGrappleComponent = GetComponent(typeof(AttackGrappleComponent)) as AttackGrappleComponent;
            if (AttackGrappleComponent == null)
                AttackGrappleComponent = AttackGrappleComponent.Empty;
        }
    }
}
