/*
 * Holds per-animation-controller timing for an attack variation. The data is an index plus a list
 * of entries keyed by controller name hash, each giving a pre-hit duration and a looping flag.
 * Callers pass either a hash or a character. The character overloads use the hash of its
 * AnimationController's default controller. They fall back to the hash of "default" when there is
 * no AnimationController, or when an initialized one has no default controller. Both lookups scan
 * PerControllerInformation for the first matching hash, and AssignComponentLinks must run first,
 * since every attribute reads AttackVariationComponent.
 */
using UnityEngine;
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    public class AttackVariationGameData : GameDataObject
    {
        //-----------------------------------------------------------------------------
        // [ Constants ]
        //-----------------------------------------------------------------------------
        public const string DataTypeID = "de020420-ff0d-4952-bffb-ed6804c8a046";
        public const string BundleName = "attacks";

        /// <summary>
        /// Shared Empty instance, built on first access and reused afterward.
        /// </summary>
        private static AttackVariationGameData s_empty = null;

        public AttackVariationGameData() { }

        //-----------------------------------------------------------------------------
        // [ Accessors ]
        //-----------------------------------------------------------------------------

        //-----------------------------------------------------------------------------
        // Empty           : Returns an empty game data object which is guaranteed
        ///                  valid to reduce the need to do null checks
        //-----------------------------------------------------------------------------
        public static AttackVariationGameData Empty
        {
            get
            {
                // Create a new game data if doesn't exist
                if (s_empty == null)
                {
                    s_empty = new AttackVariationGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                // Otherwise just return
                return s_empty;
            }
        }

        #region Components

        /// <summary>
        /// Null until AssignComponentLinks runs; Index and PerControllerInformation both read it.
        /// </summary>
        public AttackVariationComponent AttackVariationComponent { get; private set; }

        #endregion Components

        #region Attributes

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // Index - Auto Property
        //-----------------------------------------------------------------------------
        public int Index { get { return AttackVariationComponent.Index; } }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // PerControllerInformation - Auto Property
        //-----------------------------------------------------------------------------
        public AttackVariationHitTimeEntry[] PerControllerInformation { get { return AttackVariationComponent.PerControllerInformation; } }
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
            AttackVariationComponent = GetComponent(typeof(AttackVariationComponent)) as AttackVariationComponent;

            // Sanity
            if (AttackVariationComponent == null)
            {
                // Data without this component gets the component's Empty, so the attributes have
                // an object to read.
                AttackVariationComponent = AttackVariationComponent.Empty;
            }
        }

        #endregion Initialization

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDefaultPreHitDuration
        //-----------------------------------------------------------------------------
        public float GetDefaultPreHitDuration()
        {
            // Looks up the entry stored under the hash of "default"; with no such entry the result
            // is 1, and with no entry list at all it is 0.
            return GetPreHitDuration(s_defaultHash);
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetPreHitDuration
        //-----------------------------------------------------------------------------
        public float GetPreHitDuration(GameObject character)
        {
            AnimationController anim = ComponentUtils.GetComponent<AnimationController>(character);

            // Characters without an AnimationController use the default entry.
            if (anim == null)
            {
                return GetDefaultPreHitDuration();
            }

            // Only an initialized controller with no default controller falls back; an
            // uninitialized one goes on to the line below and is read by whatever
            // DefaultControllerHash it reports.
            if (anim.IsInitialized && anim.AnimPlayer.DefaultController == null)
            {

                return GetDefaultPreHitDuration();
            }

            return GetPreHitDuration(anim.AnimPlayer.DefaultControllerHash);
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetPreHitDuration
        //-----------------------------------------------------------------------------
        public float GetPreHitDuration(int animControllerHash)
        {
            // A missing entry list gives 0 seconds, while a list without a matching hash gives 1
            // second below; the two cases differ.
            if (PerControllerInformation == null)
            {
                return 0.0f;
            }

            AttackVariationHitTimeEntry hitEntry = GetHitTimeEntry(animControllerHash);
            if (hitEntry != null)
            {
                return hitEntry.PreHitDuration;
            }

            // Used when the list exists but has no entry for this controller hash.
            return 1.0f;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetSupportsLooping
        //-----------------------------------------------------------------------------
        public bool GetSupportsLooping(GameObject character)
        {
            AnimationController anim = ComponentUtils.GetComponent<AnimationController>(character);

            if (anim == null)
            {
                return GetSupportsLooping(s_defaultHash);
            }

            if (anim.IsInitialized && anim.AnimPlayer.DefaultController == null)
            {
                return GetSupportsLooping(s_defaultHash);
            }

            // Follows the same fallback rules as GetPreHitDuration(GameObject).
            return GetSupportsLooping(anim.AnimPlayer.DefaultControllerHash);
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetSupportsLooping
        //-----------------------------------------------------------------------------
        public bool GetSupportsLooping(int animControllerHash)
        {
            // Looping counts as supported only when a matching entry exists and says so; a missing
            // list or entry gives false.
            if (PerControllerInformation == null)
            {
                return false;
            }

            AttackVariationHitTimeEntry hitEntry = GetHitTimeEntry(animControllerHash);
            return (hitEntry != null && hitEntry.SupportsLooping);
        }

        /// <summary>
        /// Returns the first entry whose ControllerNameHash matches, so later entries with the same
        /// hash are never reached; both callers check PerControllerInformation for null first
        /// because the loop reads its Length.
        /// </summary>
        private AttackVariationHitTimeEntry GetHitTimeEntry(int animControllerHash)
        {
            for (int i = 0; i < PerControllerInformation.Length; i++)
            {
                if (PerControllerInformation[i].ControllerNameHash == animControllerHash)
                {
                    return PerControllerInformation[i];
                }
            }

            return null;
        }
        
        /// <summary>
        /// Hash of the fallback controller name, computed once with Animator.StringToHash; as a
        /// static field initializer it is set before any method can read it, even though it is
        /// declared last.
        /// </summary>
        static int s_defaultHash = Animator.StringToHash("default");
    }
}
