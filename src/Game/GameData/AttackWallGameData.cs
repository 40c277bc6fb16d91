/*
 * Describes a wall-shaped hazard attack whose length and anchoring come from an
 * AttackWallComponent, which AssignComponentLinks links after the base links. ComputeBounds turns
 * a target point into the wall's two end points. The wall either runs from the caster toward the
 * target, or is centered on the target and perpendicular to the caster-to-target direction, with a
 * length of GetWallLength in both cases. The display overrides replace the area text with a wall
 * length in meters and append a trap self-destruct time to the base duration text. ComputeBounds
 * and GetDurationString both load the trap prefab named by the inherited TrapPrefab.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
    public class AttackWallGameData : HazardAttackGameData
    {
        // Constants
        public const string DataTypeID = "464913a1-dea9-4cd1-b431-044d9c53e772";
        public const string BundleName = "attacks";

        /// <summary>
        /// Shared Empty instance, built on first access and reused afterward.
        /// </summary>
        static AttackWallGameData s_empty;

        public AttackWallGameData() { }

        #region Accessors
        
        //-----------------------------------------------------------------------------
        // Empty           : Returns an empty game data object which is guaranteed
        ///                  valid to reduce the need to do null checks
        //-----------------------------------------------------------------------------
        public static AttackWallGameData Empty
        {
            get
            {
                // Create a new game data if doesn't exist
                if (s_empty == null)
                {
                    s_empty = new AttackWallGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                // Otherwise just return
                return s_empty;
            }
        }
        #endregion Accessors

        #region Components
        /// <summary>
        /// Null until AssignComponentLinks runs; WallLength and FromCasterPosition both read it.
        /// </summary>
        public AttackWallComponent AttackWallComponent { get; private set; }
        #endregion Components

        #region Attributes

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // WallLength - Auto Property
        //-----------------------------------------------------------------------------
        public float WallLength
        {
            get { return AttackWallComponent.WallLength; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // FromCasterPosition - Auto Property
        //-----------------------------------------------------------------------------
        public bool FromCasterPosition
        {
            get { return AttackWallComponent.FromCasterPosition; }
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
            AttackWallComponent = GetComponent(typeof(AttackWallComponent)) as AttackWallComponent;

            // Sanity
            if (AttackWallComponent == null)
            {
                // Data without this component gets the component's Empty, so the attributes have
                // an object to read.
                AttackWallComponent = AttackWallComponent.Empty;
            }
        }

        #endregion Initialization

        #region Helpers

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetWallLength
        //-----------------------------------------------------------------------------
        public AdjustedValue GetWallLength(GameObject caster, StatBreakdown breakdown = null)
        {
            // The result is the unadjusted WallLength; nothing here scales it by the caster.
            AdjustedValue adjustedTotal = StatBreakdown.SetBaseValue(breakdown, WallLength);

            return adjustedTotal;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // ComputeBounds
        //-----------------------------------------------------------------------------
        public void ComputeBounds(GameObject caster, GenericAbilityGameData abilityData, Vector3 targetPosition, out Vector3 start, out Vector3 end)
        {
            // Start with default values
            start = targetPosition;
            // Both ends start at the target, so if the trap prefab has no BoxCollider the wall
            // collapses to that single point.
            end = targetPosition;

            // Use the targeted direction to determine how to orient this wall
            Vector3 towardsCaster = caster.transform.position - targetPosition;
            // The cross product with up gives a horizontal vector at right angles to the caster
            // direction: caster at the origin and target (0,0,10) give towardsCaster (0,0,-10) and
            // perpendicular (1,0,0). A caster standing on the target point gives a zero vector.
            Vector3 perpendicular = Vector3.Cross(towardsCaster, Vector3.up).normalized;

            GameObject trapPrefab = ResourceManager.GetTrapPrefab(TrapPrefab);
            
            // Only the presence of a BoxCollider matters here; the wall's lengths come from
            // GetWallLength, not from the collider's size.
            BoxCollider bounds = ComponentUtils.GetComponent<BoxCollider>(trapPrefab);
            if (bounds != null)
            {
                // Caster-anchored walls start at the caster and run the wall length toward the
                // target, so the target only sets direction; with the example above and length 6,
                // end is (0,0,6).
                if (FromCasterPosition)
                {
                    Vector3 towardsTarget = targetPosition - caster.transform.position;
                    towardsTarget.Normalize();
                    start = caster.transform.position;
                    end = start + towardsTarget * (float)GetWallLength(caster);
                }
                else {
                    // Use half the width of the wall, since this wall will expand evenly
                    // around the target point
                    float halfWidth = (float)(GetWallLength(caster) / 2.0f);

                    // Centered walls extend half the length each way along the perpendicular; with
                    // the example above and length 6, start is (-3,0,10) and end is (3,0,10).
                    start = targetPosition + perpendicular * -halfWidth;
                    end = targetPosition + perpendicular * halfWidth;
                }
            }
        }

        #endregion Helpers

        #region Display

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetAoeString
        //-----------------------------------------------------------------------------
        protected override string GetAoeString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            // The breakdown is formatted in meters and filled from GetWallLength, then inserted
            // into GUI string 1596.
            StatBreakdown output = new StatBreakdown(StringTableType.Gui, -1); // Wall Length
            output.SetFormatMeters();
            output.Total = GetWallLength(character, output);
            return GuiStringTable.Format(1596, TextUtils.FormatBase(output));
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDurationString
        //-- -------------------------------------------------------
        public override string GetDurationString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            // Stays empty unless a self-destruct time is found below.
            string output = String.Empty;

            Trap trap = ComponentUtils.GetComponent<Trap>(ResourceManager.GetTrapPrefab(TrapPrefab));
            // Unity's bool conversion on the Trap is false when the prefab has none, so a line is
            // added only for a trap with a positive SelfDestructTime.
            if (trap && trap.SelfDestructTime > 0)
            {
                // The self-destruct time is shown in the default color rather than the caller's
                // color.
                output = StatBlockUtils.FormatWC(GuiStringTable.GetText(1634), StatBlockUtils.StringKeyColors.Default, GuiStringTable.CombatTime(trap.SelfDestructTime));
            }

            // The trap line follows the base duration text.
            return TextUtils.Join("\n", base.GetDurationString(instance, character, color), output);
        }

        #endregion Display
    }
}
