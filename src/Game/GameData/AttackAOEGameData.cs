/*
 * Decides which characters an area-of-effect attack hits and, for AI casters, where to aim it.
 * AttackAOEGameData reads blast size, cone angle and exclusion flags from its AttackAOEComponent
 * and turns them into an adjusted radius. FindAoeTargets walks faction lists and applies distance,
 * cone, exclusion and line-of-sight tests. GetAdjustedTargetLocation gathers allied and hostile
 * candidates, narrows them, then either sweeps cone directions or scores candidate circle centres,
 * with allies and hostiles weighted by opposite signs. The scoring helpers write into static
 * scratch lists, so their contents last only until the next search. AttackAOEGameDataReference
 * resolves an ID to the data object on first use and forwards its properties.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.AI;

using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Extends the ranged attack data with blast and cone settings. It also holds the AI placement
    /// search that picks an aim point scoring the most weighted targets.
    /// </summary>
    public class AttackAOEGameData : AttackRangedGameData
    {
        /// <summary>
        /// Same value as the first entry in AttackAOEGameDataReference's accepted type list.
        /// </summary>
        public const string DataTypeID = "e09ac534-b618-40e6-9cf1-9f3d145e2927";
        public const string BundleName = "attacks";

        /// <summary>
        /// Creates a shared placeholder instance on first access and returns that same instance
        /// afterwards. Reference lookups fall back to it when an ID does not resolve.
        /// </summary>
        public static new AttackAOEGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackAOEGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        private static AttackAOEGameData s_empty = null;
        /// <summary>
        /// Scratch list for GetAdjustedTargetLocation. It is cleared and refilled on each call, so
        /// a caller must read it before the next placement query.
        /// </summary>
        private static List<Faction> s_filteredAllies = new List<Faction>();
        private static List<Faction> s_filteredHostiles = new List<Faction>();
        /// <summary>
        /// Hit lists shared by the cone sweep and UpdateBestTarget. Each candidate clears them
        /// before use, so they only hold the hits of the most recent candidate.
        /// </summary>
        private static List<GameObject> s_hitTargets1 = new List<GameObject>();
        private static List<GameObject> s_hitTargets2 = new List<GameObject>();

        /// <summary>
        /// Assigned in AssignComponentLinks. Until that runs, the convenience accessors below have
        /// no component to read.
        /// </summary>
        public AttackAOEComponent AttackAOEComponent { get; private set; }

        // Convenience accessors
        public BlastSize BlastSize { get { return AttackAOEComponent.BlastSize; } }
        public float BlastRadiusOverride { get { return AttackAOEComponent.BlastRadiusOverride; } }

        public float DamageAngle { get { return AttackAOEComponent.DamageAngle; } }
        public bool ExcludePrimaryTarget { get { return AttackAOEComponent.ExcludePrimaryTarget; } }
        public bool IgnoreParentTarget { get { return AttackAOEComponent.IgnoreParentTarget; } }
        public bool ExcludeSelf { get { return AttackAOEComponent.ExcludeSelf; } }
        
        public float BlastPhysicsForce { get { return AttackAOEComponent.BlastPhysicsForce; } }
        public bool PushFromCaster { get { return AttackAOEComponent.PushFromCaster; } }

		public AttackAOEGameData()
		{}

        /// <summary>
        /// The base links must be assigned first. The AOE component then falls back to
        /// AttackAOEComponent.Empty, so the accessors never dereference null.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.AttackAOEComponent = GetComponent(typeof(AttackAOEComponent)) as AttackAOEComponent;
            if (AttackAOEComponent == null)
            {
                AttackAOEComponent = AttackAOEComponent.Empty;
            }
        }

        /// <summary>
        /// Only a strictly partial sweep counts as a cone. For example, 90 is a cone, while 0 and
        /// 360 are treated as full circles.
        /// </summary>
        public bool IsCone { get { return DamageAngle > 0 && DamageAngle < 360; } }
        /// <summary>
        /// Cones start at the caster and have no throw range, so range is reported unused for them
        /// even if the ranged base uses it.
        /// </summary>
        public override bool IsRangeUsed { get { return base.IsRangeUsed && !IsCone; } }


        // Helpers:
        public float BlastRadius
        {
            get
            {
                // With Override the authored radius is used directly. Otherwise the enum's integer
                // value indexes the global table of default blast sizes.
                if (BlastSize == BlastSize.Override)
                {
                    return BlastRadiusOverride;
                }
                else
                {
                    return GlobalGameSettingsGameData.Instance.DefaultBlastSizes[(int)BlastSize].Radius;
                }
            }
        }

        public override bool CanShapeAdjust(GenericAbilityGameData abilityData)
        {
            // Shape adjustment needs a freely placed spell. Forced-target attacks and abilities
            // whose class disallows shaping are excluded.
            return !HasForcedTarget && abilityData.IsSpell && abilityData.AbilityClass.SpellsAreShapable; 
        }

        /// <summary>
        /// Builds the radius in three stages. It starts from BlastRadius, multiplies by the attack
        /// instance's ShapeAdjust when there is one, and then lets the character's stats adjust it.
        /// Each stage is recorded into the breakdown when one is given, so the UI can show how the
        /// total was reached. For example, a base of 2 with ShapeAdjust 1.5 gives 3 before
        /// character modifiers.
        /// </summary>
        public virtual AdjustedValue GetAdjustedBlastRadius(GameObject character, AttackBase attack, StatBreakdown breakdown = null)
        {
            // Effect size
            AdjustedValue adjustedEffectRadius = StatBreakdown.SetBaseValue(breakdown, BlastRadius);

            // Attack
            if (attack != null)
            {
                adjustedEffectRadius.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, attack.ShapeAdjust, string.Empty));
            }

            // Character
            CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(character);
            // Objects without CharacterStats, and a null character, keep the attack-only value.
            if (characterStats != null)
            {
                adjustedEffectRadius = characterStats.AdjustEffectRadius(adjustedEffectRadius, attack, this, breakdown);
            }

            return adjustedEffectRadius;
        }

        /// <summary>
        /// Entry point for a non-prefiltered search. It scans every active faction component and
        /// leaves validity checks to IsValidTarget.
        /// </summary>
        public virtual void FindAoeTargets(List<GameObject> targets, GameObject caster,
            AttackBase attackInstance, GenericAbility abilityOrigin, AttackBase parentAttack, Vector3 parentForward, Vector3 hitPosition, bool forUi)
        {
            FindAoeTargets(false, false, Faction.ActiveFactionComponents, targets, caster,
                attackInstance, abilityOrigin, parentAttack, parentForward, hitPosition);
        }

        /// <summary>
        /// Appends every faction within the blast to targets, so callers are expected to pass a
        /// cleared list. When prefiltered is true, validity checks are skipped.
        /// prefilteredHostilesOnly then tells the method whether the whole list is hostile, which
        /// decides which radius applies under TargetType.All. Checks run cheapest first, and line
        /// of sight, the costliest, runs only after the distance and cone tests pass.
        /// </summary>
        public virtual void FindAoeTargets(bool prefiltered, bool prefilteredHostilesOnly, List<Faction> potentialTargets, List<GameObject> targets, GameObject caster, 
            AttackBase attackInstance, GenericAbility abilityOrigin, AttackBase parentAttack, Vector3 parentForward, Vector3 hitPosition)
        {
            bool isTargetTypeAll;
            float innerRadius;
            float outerRadius;

            // Inner and outer radii differ only for TargetType.All attacks whose adjusted radius
            // exceeds the base radius. See GetAOECalculationParameters.
            GetAOECalculationParameters(caster, attackInstance, out isTargetTypeAll, out innerRadius, out outerRadius);

            for (int i = 0; i < potentialTargets.Count; ++i)
            {
                Faction targetetFaction = potentialTargets[i];  //grabbing target to minimize method calls

                //exclude null items
                if (targetetFaction == null) { continue; }

                // exclude caster if cone
                if (targetetFaction.gameObject == caster) { if (IsCone || ExcludeSelf) continue; }

                // exclude replicated from clients if cosmetic pet - we do this here to reduce an extra GetComponent call.
                if (targetetFaction.AIController != null &&
                    targetetFaction.AIController.IsPet &&
                    !targetetFaction.AIController.IsTargettablePet)
                {
                    continue;
                }

                // exclude targets beyond radius 
                Vector2 effectToTargetPosition = Onyx.Math.Subtract2D(targetetFaction.transform.position, hitPosition);
                // Distances stay squared and are compared against squared radii, which avoids a
                // square root per target. The test is 2D, so height differences are ignored.
                float thisTargetDistance = effectToTargetPosition.sqrMagnitude;
                // A target sitting exactly on the hit position counts as the primary target. This
                // relies on the hit position having been taken from that target's transform.
                bool isPrimaryTarget = thisTargetDistance < float.Epsilon;

                // exclude primary target
                if (ExcludePrimaryTarget) { if (isPrimaryTarget) continue; }

                // exclude original parent target
                if (IgnoreParentTarget) {
                    bool hasParentTarget = false;
                    // Walks the whole chain of parent attacks, so a chained blast skips every
                    // earlier target in the chain, not just the immediate parent's.
                    for(AttackBase checkAttack = parentAttack; checkAttack != null; checkAttack = checkAttack.ParentAttack)
                    {
                        if(checkAttack.TargetObject == targetetFaction.gameObject)
                        {
                            hasParentTarget = true;
                        }
                    }
                    if (hasParentTarget) { continue; }
                }

                // If it is inside the bounding circle of the max of our radii add it and see how it needs to get handled
                float aoeBoundingRadius = targetetFaction.CachedRadius;
                // The target's own radius is added to the blast radius, so a body that overlaps
                // the edge counts as inside. For example, an outer radius of 3 and a body radius
                // of 0.5 compare against 3.5², which is 12.25.
                float outerRadiusPlusRadius = (outerRadius + aoeBoundingRadius) * (outerRadius + aoeBoundingRadius);
                bool isInsideRadius = thisTargetDistance <= outerRadiusPlusRadius;

                if (!isInsideRadius)
                {
                    continue;
                }

                if (IsCone)
                {
                    effectToTargetPosition = effectToTargetPosition.normalized;
                    float targetAngle = Vector2.Angle(Onyx.Math.ToVector2(parentForward), effectToTargetPosition);
                    // The angle is measured from the parent's forward direction and half the
                    // damage angle is allowed on each side. For example, a 90-degree cone accepts
                    // up to 45 degrees. The primary target passes regardless, because its
                    // direction vector is zero.
                    bool inCone = isPrimaryTarget || targetAngle <= DamageAngle * 0.5f;
                    if (!inCone)
                    {
                        continue;
                    }
                }

                // Line of sight is traced from the blast centre rather than from the caster, so
                // walls between the blast and a target block it.
                if (!GameUtilities.LineofSight(hitPosition, targetetFaction.transform.position, 1.0f, false, true))
                {
                    continue;
                }

                bool inInnerAndOuterRadius = thisTargetDistance <= (innerRadius + aoeBoundingRadius) * (innerRadius + aoeBoundingRadius);
                // For All-type attacks, hostiles are accepted anywhere within the outer radius.
                // Everything else must also lie within the inner radius, which may be smaller.
                if (isTargetTypeAll)
                {
                    bool isHostile = prefiltered ? prefilteredHostilesOnly : IsValidTarget(targetetFaction.gameObject, caster, abilityOrigin, TargetType.Hostile);
                    if (isHostile)
                    {
                        targets.Add(targetetFaction.gameObject);
                        continue;
                    }
                }
                if (inInnerAndOuterRadius)
                {
                    // In the prefiltered case the list is already valid, so any non-hostile inside
                    // the inner radius is added without further checks.
                    if (prefiltered || IsValidTarget(targetetFaction.gameObject, caster, abilityOrigin))
                    {
                        targets.Add(targetetFaction.gameObject);
                        continue;
                    }
                }
            }
            // Non-distance based sorting of target list will put caster at the front.
            int casterIndex = targets.IndexOf(caster);
            // The caster is swapped with the element at index 0, so the previous first element
            // moves to the caster's old slot. The rest of the order is unchanged.
            if (casterIndex > 0)
            {
                targets[casterIndex] = targets[0];
                targets[0] = caster;
            }
        }

        /// <summary>
        /// Used for lists that were already filtered by side. It derives the centre and facing the
        /// same way the AI placement does, then runs the full search with validity checks skipped.
        /// </summary>
        public void FindAoeTargetsPrefiltered(bool prefilteredHostilesOnly, List<Faction> potentialTargets, List<GameObject> targets, GameObject caster, Faction target, AttackBase attackInstance)
        {
            Vector3 casterFacing;
            Vector3 aoeCenter;
            GetAOETargetingParameters(caster, target.gameObject, out casterFacing, out aoeCenter);

            FindAoeTargets(true, prefilteredHostilesOnly, potentialTargets, targets, caster,
                attackInstance, null, null, casterFacing, aoeCenter);
        }

        /// <summary>
        /// Picks a better aim point for an AI-cast AOE around its primary target. It returns false
        /// and leaves Vector3.zero when no adjustment applies. That happens for forced actions, for
        /// attacks that need a hit object, for destructibles, and when the filtered list on the
        /// primary target's side is empty.
        /// </summary>
        public bool GetAdjustedTargetLocation(AIController caster, Game.AI.Action action, out Vector3 adjustedTargetLocation)
        {
            adjustedTargetLocation = Vector3.zero;
            if (caster == null || action == null || action.IsForced) { return false; }
            GameObject primaryTarget = action.GetTarget();
            if (RequiresHitObject || primaryTarget == null) { return false; }

            Destructible destructible = ComponentUtils.GetComponent<Destructible>(primaryTarget);
            if (destructible != null) { return false; }

            adjustedTargetLocation = primaryTarget.transform.position;

            // Must run before GetPotentialTargets below, which reads the target collections this
            // call prepares for the caster.
            Game.AI.AIActionSelection.InitializeAllPotentialTargets(caster, false);
            // Passing null as the source makes this a general hostility test of the primary
            // target. The result decides which side is rewarded and which is penalised.
            bool isHostilePrimaryTarget = IsHostile(null, primaryTarget);

            // Get parameters that affect all target searches
            TargetType affectedTargetType = AffectedTargetType;
            // Three overlapping flags sort the affected type into self-or-friendly, other-allies
            // and hostile reach. For example, All sets all three, Hostile sets only the last, and
            // NotSelf sets the ally and hostile flags.
            bool affectedTarget = affectedTargetType == TargetType.All || affectedTargetType == TargetType.Self || affectedTargetType == TargetType.Ally || affectedTargetType == TargetType.Friendly;
            bool allyAffectedTarget = affectedTargetType == TargetType.All || affectedTargetType == TargetType.Ally || affectedTargetType == TargetType.AllyNotSelf || affectedTargetType == TargetType.AllyNotSelfOrHostile || affectedTargetType == TargetType.Friendly || affectedTargetType == TargetType.NotSelf;
            bool hostileAffectedTarget = affectedTargetType == TargetType.All || affectedTargetType == TargetType.AllyNotSelfOrHostile || affectedTargetType == TargetType.Hostile || affectedTargetType == TargetType.NotSelf;

            // Get the allies and hostiles that we will weigh against each other for this ability
            // Filter against caster faction, affected target type, affected death state. Note Game.AI.AIActionSelection.GetPotentialTargets(affectedTargetType) filters INCLUDING caster faction, we don't want that so we have to get a collection bigger than we ultimately use.
            List<Faction> potentialAllies = null;
            List<Faction> potentialHostiles = null;
            float alliesWeight;
            float hostilesWeight;
            if (affectedTarget || allyAffectedTarget)
            {
                AutoTargetingType allyAutotargetType;
                // Maps the flags to an auto-targeting list. Reaching both self and allies uses
                // Ally, reaching allies only uses AllyNotSelf, and reaching only self or friendly
                // uses Self.
                if (allyAffectedTarget && affectedTarget)
                {
                    allyAutotargetType = AutoTargetingType.Ally;
                }
                else if (allyAffectedTarget)
                {
                    allyAutotargetType = AutoTargetingType.AllyNotSelf;
                }
                else
                {
                    allyAutotargetType = AutoTargetingType.Self;
                }
                potentialAllies = Game.AI.AIActionSelection.GetPotentialTargets(allyAutotargetType, AffectedTargetDeathState);
                // The side the primary target belongs to scores +1 per hit and the other side
                // −1.1. The extra 0.1 means hitting one friend costs slightly more than hitting
                // one enemy gains.
                alliesWeight = isHostilePrimaryTarget ? -1.1f : 1;
            }
            else
            {
                // A zero weight means this side cannot be affected. It also selects the
                // single-list search further down.
                alliesWeight = 0;
            }
            if (hostileAffectedTarget)
            {
                potentialHostiles = Game.AI.AIActionSelection.GetPotentialTargets(AutoTargetingType.Hostile, AffectedTargetDeathState);
                hostilesWeight = isHostilePrimaryTarget ? 1 : -1.1f;
            }
            else
            {
                hostilesWeight = 0;
            }

            // Find potential AOE targets from our collected lists
            Vector3 casterFacing;
            Vector3 aoeCenter;
            GetAOETargetingParameters(caster.gameObject, primaryTarget, out casterFacing, out aoeCenter);

            // Both lists are filtered into the shared static buffers. A null source leaves its
            // buffer empty.
            FilterPotentialTargets(potentialAllies, s_filteredAllies, caster.gameObject, casterFacing, aoeCenter, action.Attack);
            FilterPotentialTargets(potentialHostiles, s_filteredHostiles, caster.gameObject, casterFacing, aoeCenter, action.Attack);
            if (isHostilePrimaryTarget && s_filteredHostiles.Count == 0) { return false; }
            if (!isHostilePrimaryTarget && s_filteredAllies.Count == 0) { return false; }

            // When only one side can be affected, only that side's list is scored. Otherwise both
            // lists are passed, with hostiles placed in the first slot.
            if (alliesWeight == 0)
            {
                // Optimize for hostiles hit while still trying to hit the primary allied target
                adjustedTargetLocation = MaximizeAOEWeight(s_filteredHostiles, hostilesWeight, true, null, 0, false,
                    caster.gameObject, primaryTarget, casterFacing, aoeCenter);
            }
            else if (hostilesWeight == 0)
            {
                // Optimize for allies hit while still trying to hit the primary hostile target
                adjustedTargetLocation = MaximizeAOEWeight(s_filteredAllies, alliesWeight, false, null, 0, false,
                    caster.gameObject, primaryTarget, casterFacing, aoeCenter);
            }
            else
            {
                // Optimize for allies and hostiles hit while still trying to hit the primary target
                adjustedTargetLocation = MaximizeAOEWeight(s_filteredHostiles, hostilesWeight, true, s_filteredAllies, alliesWeight, false, 
                caster.gameObject, primaryTarget, casterFacing, aoeCenter);
            }

            return true;
        }

        /// <summary>
        /// Coarse prefilter that keeps candidates that might fall inside the blast from any nearby
        /// placement. It uses twice the adjusted radius and twice the damage angle, so the later
        /// scoring works on a small, relevant list. The output list is cleared even when the input
        /// is null.
        /// </summary>
        private void FilterPotentialTargets(List<Faction> potentialTargets, List<Faction> filteredTargets, GameObject caster, Vector3 parentForward, Vector3 hitPosition, AttackBase attack)
        {
            filteredTargets.Clear();
            if (potentialTargets == null)
            {
                return;
            }

            // Filter list to the bounding box of max targetable distance +/- AOE distance
            float outerRadius = ((float)GetAdjustedBlastRadius(caster, attack)) * 2;
            // After the halving below, the full damage angle is allowed on each side of facing.
            // For example, a 90-degree setting accepts targets up to 90 degrees off facing.
            float outerAnglePlusHalf = this.DamageAngle * 2;

            for (int i = 0; i < potentialTargets.Count; ++i)
            {
                Faction targetetFaction = potentialTargets[i];  //grabbing target to minimize method calls

                //exclude null items
                if (targetetFaction == null) { continue; }

                // exclude caster if cone
                if (targetetFaction.gameObject == caster) { if (IsCone) continue; }

                // exclude targets beyond radius 
                Vector2 effectToTargetPosition = Onyx.Math.Subtract2D(targetetFaction.transform.position, hitPosition);
                float thisTargetDistance = effectToTargetPosition.sqrMagnitude;
                bool isPrimaryTarget = thisTargetDistance < float.Epsilon;

                // If it is outside the bounding circle of the max of our radii exclude it
                float aoeBoundingRadius = targetetFaction.CachedRadius;
                float outerRadiusPlusRadius = (outerRadius + aoeBoundingRadius) * (outerRadius + aoeBoundingRadius);
                bool isOutsideRadius = thisTargetDistance > outerRadiusPlusRadius;

                if (isOutsideRadius)
                {
                    continue;
                }

                effectToTargetPosition = effectToTargetPosition.normalized;
                float targetAngle = Vector2.Angle(Onyx.Math.ToVector2(parentForward), effectToTargetPosition);
                bool inCone = isPrimaryTarget || targetAngle <= outerAnglePlusHalf * 0.5f;
                if (!inCone)
                {
                    continue;
                }

                // This is a potential target
                filteredTargets.Add(targetetFaction);
            }
        }

        /// <summary>
        /// Cheaper variant of FindAoeTargets used while scoring many candidate positions. It skips
        /// line of sight, pet and parent exclusions, and validity checks. hostilesOnly tells it
        /// whether the list is hostile, which under TargetType.All decides whether the outer radius
        /// applies.
        /// </summary>
        private int FindAoeTargetsOptimized(List<Faction> potentialTargets, bool hostilesOnly, List<GameObject> targets, GameObject caster, Vector3 parentForward, Vector3 hitPosition, bool isTargetTypeAll, float innerRadius, float outerRadius)
        {
            int losChecks = 0;

            for (int i = 0; i < potentialTargets.Count; ++i)
            {
                Faction targetFaction = potentialTargets[i];  

                //exclude null items
                if (targetFaction == null) { continue; }

                // exclude caster if cone
                if (targetFaction.gameObject == caster) { if (IsCone) continue; }

                // exclude targets beyond radius 
                Vector2 effectToTargetPosition = Onyx.Math.Subtract2D(targetFaction.transform.position, hitPosition);
                float thisTargetSquareDistance = effectToTargetPosition.sqrMagnitude;

                // If it is inside the bounding circle of the max of our radii add it and see how it needs to get handled
                float aoeBoundingRadius = targetFaction.CachedRadius;
                float outerRadiusPlusRadius = (outerRadius + aoeBoundingRadius) * (outerRadius + aoeBoundingRadius);
                bool isInsideRadius = thisTargetSquareDistance <= outerRadiusPlusRadius;

                if (!isInsideRadius)
                {
                    continue;
                }

                if (IsCone)
                {
                    bool isPrimaryTarget = thisTargetSquareDistance < float.Epsilon;

                    effectToTargetPosition = effectToTargetPosition.normalized;
                    float targetAngle = Vector2.Angle(Onyx.Math.ToVector2(parentForward), effectToTargetPosition);
                    bool inCone = isPrimaryTarget || targetAngle <= DamageAngle * 0.5f;
                    if (!inCone)
                    {
                        continue;
                    }
                }

                //there is no los checking here, large penalty.  Only do at the end for the selected
                //position.  Essentially considering all targets are in los until proven otherwise.

                bool inInnerAndOuterRadius = thisTargetSquareDistance <= (innerRadius + aoeBoundingRadius) * (innerRadius + aoeBoundingRadius);
                if (isTargetTypeAll)
                {
                    if (hostilesOnly)
                    {
                        targets.Add(targetFaction.gameObject);
                        continue;
                    }
                }

                //note that we're bailing if we missed the outer radius already, there's no
                //need to compute the inner again..
                if (inInnerAndOuterRadius)
                {
                    targets.Add(targetFaction.gameObject);
                    continue;
                }
            }

            return losChecks;
        }

        /// <summary>
        /// Cones pivot around the caster, so only their direction is searched. Circles can be
        /// placed freely, so candidate centres are searched instead.
        /// </summary>
        private Vector3 MaximizeAOEWeight(List<Faction> potentialTargets1, float weight1, bool hostiles1, List<Faction> potentialTargets2, float weight2, bool hostiles2, GameObject caster, GameObject primaryTarget, Vector3 casterFacing, Vector3 aoeCenter)
        {
            if (IsCone)
            {
                return MaximizeConeAOEWeight(potentialTargets1, weight1, hostiles1, potentialTargets2, weight2, hostiles2, caster, primaryTarget, casterFacing, aoeCenter);
            }
            else
            {
                return MaximizeTargetedAOEWeight(potentialTargets1, weight1, hostiles1, potentialTargets2, weight2, hostiles2, caster, primaryTarget, casterFacing, aoeCenter);
            }
        }

        /// <summary>
        /// Tries 11 evenly spaced directions around the caster's current facing and keeps the one
        /// with the best weighted hit count. Each direction is passed as the cone's forward vector,
        /// with the caster-centred aoeCenter as apex. It returns the caster position plus the
        /// chosen unit direction, so the result is a point one unit away from the caster.
        /// </summary>
        private Vector3 MaximizeConeAOEWeight(List<Faction> potentialTargets1, float weight1, bool hostiles1, List<Faction> potentialTargets2, float weight2, bool hostiles2, GameObject caster, GameObject primaryTarget, Vector3 casterFacing, Vector3 aoeCenter)
        {
            bool isTargetTypeAll;
            float innerRadius;
            float outerRadius;
            GetAOECalculationParameters(caster, null, out isTargetTypeAll, out innerRadius, out outerRadius);

            // With cones, it is easiest to guess at ideal directions to point it in

            // Determine caster facing angle
            float initialAngle = Vector2.Angle(Onyx.Math.ToVector2(casterFacing), Vector2.right);
            Vector3 cross = Vector3.Cross(Onyx.Math.ToVector2(casterFacing), Vector2.right);
            if (cross.z > 0)
            {
                initialAngle = 360.0f - initialAngle;
            }

            // The sweep covers at most ±30 degrees, or 80% of the cone's half angle when that is
            // smaller. For example, a 90-degree cone gives min(30, 36) = 30, so the steps are
            // 60/10 = 6 degrees apart.
            float searchHalfAngle = Mathf.Min(30.0f, DamageAngle * 0.5f * 0.8f);
            int numSteps = 11;

            // Do a brute force search, eat the cost
            float bestAngle = initialAngle - searchHalfAngle;
            // Despite its name, this holds the angle of the best direction so far. The tie-break
            // below compares it against the initial facing.
            float bestScore = 0;
            Vector3 bestTargetLOC = Vector3.zero;
            // Starting at float.MinValue means the first direction is always accepted, even when
            // its score is negative.
            float bestMaxScore = float.MinValue;
            float stepDegrees = (2 * searchHalfAngle) / (numSteps - 1);

            for (int step = 0; step < numSteps; ++step)
            {
                Vector3 targetLoc = new Vector3(Mathf.Cos(Mathf.Deg2Rad * bestAngle), 0, Mathf.Sin(Mathf.Deg2Rad * bestAngle));

                // Get all the hostiles we would hit from this target location
                s_hitTargets1.Clear();
                if (potentialTargets1 != null)
                {
                    FindAoeTargetsOptimized(potentialTargets1, hostiles1, s_hitTargets1, caster, targetLoc, aoeCenter, isTargetTypeAll, innerRadius, outerRadius);
                }

                // And all the allies too
                s_hitTargets2.Clear();
                if (potentialTargets2 != null)
                {
                    FindAoeTargetsOptimized(potentialTargets2, hostiles2, s_hitTargets2, caster, targetLoc, aoeCenter, isTargetTypeAll, innerRadius, outerRadius);
                }

                // We should always hit the primary target
                if (!s_hitTargets1.Contains(primaryTarget) && !s_hitTargets2.Contains(primaryTarget))
                {
                    // Placement still proceeds after logging, and the direction is scored like any
                    // other.
                    Debug.LogError("Cone AOE placement calculations failure, test angle resulted in missing primary target");
                }

                // Apply weights and booleans to targets hit
                float score = (s_hitTargets1.Count) * weight1 + (s_hitTargets2.Count) * weight2;

                // If this is the best one yet, save the location
                if (score > bestMaxScore || (score == bestMaxScore && Mathf.Abs(bestAngle - initialAngle) < Mathf.Abs(bestScore - initialAngle)))
                {
                    bestScore = bestAngle;
                    bestTargetLOC = targetLoc;
                    bestMaxScore = score;
                }

                bestAngle += stepDegrees;
            }

            return caster.transform.position + bestTargetLOC;
        }

        /// <summary>
        /// Builds a small set of candidate circle centres from the nearest targets and keeps the
        /// best one. Candidates are scored with radii shrunk to 90%, so a chosen centre keeps some
        /// margin for targets that move. The list with the larger weight drives the first pass, and
        /// the other list drives an avoidance pass.
        /// </summary>
        private Vector3 MaximizeTargetedAOEWeight(List<Faction> potentialTargets1, float weight1, bool hostiles1, List<Faction> potentialTargets2, float weight2, bool hostiles2, GameObject caster, GameObject primaryTarget, Vector3 casterFacing, Vector3 aoeCenter)
        {
            bool isTargetTypeAll;
            float innerRadius;
            float outerRadius;
            GetAOECalculationParameters(caster, null, out isTargetTypeAll, out innerRadius, out outerRadius);
            float innerScaled = innerRadius * 0.9f;
            float outerScaled = outerRadius * 0.9f;

            // With targeted AOEs, it is easiest to focus on finding
            // good targets that are on the edge of the AOE

            // Use the higher weighted target as the one whose best spots we guess first
            // While providing at least 4 searches (or 5 if the otherwise not stored target would have more)
            List<Faction> highWeightTargets;
            float highWeight;
            bool highHostiles;
            List<Faction> lowWeightTargets;
            float lowWeight;
            bool lowHostiles;
            // Ties go to the second list. With a hostile primary target, hostiles weigh 1 and
            // allies −1.1, so the hostile list becomes the high-weight list.
            if (weight1 > weight2)
            {
                highWeightTargets = potentialTargets1;
                highWeight = weight1;
                highHostiles = hostiles1;
                lowWeightTargets = potentialTargets2;
                lowWeight = weight2;
                lowHostiles = hostiles2;
            }
            else
            {
                highWeightTargets = potentialTargets2;
                highWeight = weight2;
                highHostiles = hostiles2;
                lowWeightTargets = potentialTargets1;
                lowWeight = weight1;
                lowHostiles = hostiles1;
            }
            int numHighWeightSearches;
            int numLowWeightSearches;
            // Both lists present allows up to 4 seeds each. One list alone allows up to 5. If the
            // high-weight list is empty, no placement is possible and the method returns the
            // origin.
            if (highWeightTargets != null && highWeightTargets.Count > 0 && lowWeightTargets != null && lowWeightTargets.Count > 0)
            {
                numHighWeightSearches = Mathf.Min(highWeightTargets.Count, 4);
                numLowWeightSearches = Mathf.Min(lowWeightTargets.Count, 4);
            }
            else if (highWeightTargets != null && highWeightTargets.Count > 0)
            {
                numHighWeightSearches = Mathf.Min(highWeightTargets.Count, 5);
                numLowWeightSearches = 0;
            }
            else
            {
                Debug.LogError("Targeted AOE placement calculations failure, weight should be greater than 0 when we only care about one potential target list.");
                return Vector3.zero;
            }

            Vector3 bestTarget = Vector3.zero;
            float bestTargetScore = float.MinValue;
            float bestTargetSubScore = float.MinValue;

            // First we look at handcrafted targets
            // Generate a handcrafted candidate based on clostest to the primary target where we want to focus our AOE
            if (numHighWeightSearches > 0)
            {
                // Sort high and low target list by distance to primary target, closest to farthest
                highWeightTargets.Sort(
                    delegate (Faction x, Faction y)
                    {
                        return Onyx.Math.Distance2DSquared(x.transform.position, primaryTarget.transform.position).CompareTo(Onyx.Math.Distance2DSquared(y.transform.position, primaryTarget.transform.position));
                    }
                );
                // Each of the nearest high-weight targets gives a midpoint with the primary
                // target, and each pair gives a triangle centroid. With 4 seeds that is up to 4 +
                // 6 = 10 candidates. Pairs involving the primary target itself are skipped.
                for (int i = 0; i < numHighWeightSearches; ++i)
                {
                    Vector3 candidateTarget = (primaryTarget.transform.position + highWeightTargets[i].transform.position) / 2;
                    UpdateBestTarget(candidateTarget, highWeightTargets, highWeight, highHostiles, lowWeightTargets, lowWeight, lowHostiles, caster, casterFacing, isTargetTypeAll, innerScaled, outerScaled, ref bestTarget, ref bestTargetScore, ref bestTargetSubScore);

                    for (int j = i + 1; j < numHighWeightSearches; ++j)
                    {
                        // Generate a triangle center between the three targets
                        // Skip if one of the high weight targets is the primary target
                        if (highWeightTargets[i].gameObject == primaryTarget || highWeightTargets[j].gameObject == primaryTarget)
                        {
                            continue;
                        }
                        candidateTarget = (primaryTarget.transform.position + highWeightTargets[i].transform.position + highWeightTargets[j].transform.position) / 3;
                        UpdateBestTarget(candidateTarget, highWeightTargets, highWeight, highHostiles, lowWeightTargets, lowWeight, lowHostiles, caster, casterFacing, isTargetTypeAll, innerScaled, outerScaled, ref bestTarget, ref bestTargetScore, ref bestTargetSubScore);
                    }
                }
            }
            // Also generate the handcrafted candidate based on touching lowWeightTarget's radius inset such that the radii intersect in the far side at 180 blast radius
            if (numLowWeightSearches > 0)
            {
                // Sort high and low target list by distance to primary target, closest to farthest
                lowWeightTargets.Sort(
                    delegate (Faction x, Faction y)
                    {
                        return Onyx.Math.Distance2DSquared(x.transform.position, primaryTarget.transform.position).CompareTo(Onyx.Math.Distance2DSquared(y.transform.position, primaryTarget.transform.position));
                    }
                );
                for (int i = 0; i < numLowWeightSearches; ++i)
                {
                    // Unit direction from a low-weight target toward the primary target. The
                    // candidate is placed along this line, past the primary, to pull the blast
                    // away from that target.
                    Vector2 aoeFromOtherDir = Onyx.Math.Subtract2D(primaryTarget.transform.position, lowWeightTargets[i].transform.position);
                    float otherDistance = aoeFromOtherDir.magnitude;
                    aoeFromOtherDir /= otherDistance;
                    // The candidate sits 1.2 inner radii from the low-weight target, capped at 0.8
                    // outer radii beyond the primary target. For example, with radii 2 and the low
                    // target 1 away, the distance is 2.4, which is 1.4 past the primary. With the
                    // low target 0.5 away, the cap gives 0.5 + 1.6 = 2.1.
                    float approachDistance = 1.2f * innerRadius;
                    if (approachDistance - otherDistance > outerRadius * 0.8f)
                    {
                        approachDistance = otherDistance + outerRadius * 0.8f;
                    }
                    Vector3 candidateTarget = lowWeightTargets[i].transform.position + Onyx.Math.ToVector3(aoeFromOtherDir * approachDistance);
                    UpdateBestTarget(candidateTarget, highWeightTargets, highWeight, highHostiles, lowWeightTargets, lowWeight, lowHostiles, caster, casterFacing, isTargetTypeAll, innerScaled, outerScaled, ref bestTarget, ref bestTargetScore, ref bestTargetSubScore);

                    for (int j = i + 1; j < numLowWeightSearches; ++j)
                    {
                        // Skip if one of the low weight targets is the primary target
                        if (lowWeightTargets[i].gameObject == primaryTarget || lowWeightTargets[j].gameObject == primaryTarget)
                        {
                            continue;
                        }
                        // Generate the average between the two circle centers x primary target position * blasts radius
                        Vector2 aoeFromPrimTarget2 = Onyx.Math.Subtract2D(primaryTarget.transform.position, lowWeightTargets[j].transform.position).normalized;
                        // Bisects the away-directions from two low-weight targets and steps 0.7
                        // inner radii from the primary target along that bisector. This pushes the
                        // blast away from both at once.
                        Vector2 averageVector = ((aoeFromOtherDir + aoeFromPrimTarget2) / 2).normalized;
                        candidateTarget = primaryTarget.transform.position + Onyx.Math.ToVector3(averageVector * innerRadius * 0.7f);
                        UpdateBestTarget(candidateTarget, highWeightTargets, highWeight, highHostiles, lowWeightTargets, lowWeight, lowHostiles, caster, casterFacing, isTargetTypeAll, innerScaled, outerScaled, ref bestTarget, ref bestTargetScore, ref bestTargetSubScore);
                    }
                }
            }

            return bestTarget;
        }

        /// <summary>
        /// Scores one candidate centre against the current best and replaces the best by reference
        /// when it wins. The candidate is first snapped to walkable navmesh within 0.5 units and is
        /// discarded if none is found, so the returned point always lies on the navmesh.
        /// </summary>
        private void UpdateBestTarget(Vector3 target, List<Faction> positiveTargets, float positiveWeight, bool positiveHostiles, List<Faction> negativeTargets, float negativeWeight, bool negativeHostiles, GameObject caster, Vector3 casterFacing, bool isTargetTypeAll, float innerRadius, float outerRadius, ref Vector3 bestTarget, ref float bestTargetScore, ref float bestTargetSubScore)
        {
            NavMeshHit adjustedTargetLocPosition;
            if (NavMeshUtility.SamplePosition(target, out adjustedTargetLocPosition, .5f, NavMeshUtility.WalkableAreasMask))
            {
                target = adjustedTargetLocPosition.position;
            }
            else
            {
                return;
            }

            s_hitTargets1.Clear();
            if (positiveTargets != null && positiveTargets.Count > 0)
            {
                FindAoeTargetsOptimized(positiveTargets, positiveHostiles, s_hitTargets1, caster, casterFacing, target, isTargetTypeAll, innerRadius, outerRadius);
            }
            s_hitTargets2.Clear();
            if (negativeTargets != null && negativeTargets.Count > 0)
            {
                FindAoeTargetsOptimized(negativeTargets, negativeHostiles, s_hitTargets2, caster, casterFacing, target, isTargetTypeAll, innerRadius, outerRadius);
            }

            // If we don't have any allies hit, skip it
            if (s_hitTargets1.Count == 0)
            {
                return;
            }

            // Apply weights and booleans to targets hit
            float score = (s_hitTargets1.Count) * positiveWeight + (s_hitTargets2.Count) * negativeWeight;

            // If this is even a possiblity
            if (score > bestTargetScore || score == bestTargetScore)
            {
                float subScore = GetTargetSubScore(target, s_hitTargets1);
                // Only strict improvements replace the best, so on a full tie the earliest
                // candidate is kept.
                if (score > bestTargetScore || (score == bestTargetScore && subScore > bestTargetSubScore))
                {
                    bestTarget = target;
                    bestTargetSubScore = subScore;
                    bestTargetScore = score;
                }
            }
        }

        /// <summary>
        /// Adds up the negated squared distances from the centre to each hit target, so a higher
        /// value means the hits sit closer to the centre. For example, hits at distances 1 and 2
        /// give −5.
        /// </summary>
        private static float GetTargetSubScore(Vector3 target, List<GameObject> hitTargets)
        {
            float subScore = 0;

            foreach (GameObject hitTarget in hitTargets)
            {
                subScore -= Onyx.Math.Distance2DSquared(target, hitTarget.transform.position); //We add up the negative of the distances to the targets
            }

            return subScore;
        }

        /// <summary>
        /// By default the blast is centred on the target and faces along the 2D direction from
        /// caster to target. Cones and forced-self attacks are re-centred on the caster, but they
        /// keep the facing computed toward the target.
        /// </summary>
        private void GetAOETargetingParameters(GameObject caster, GameObject target, out Vector3 casterFacing, out Vector3 aoeCenter)
        {
            aoeCenter = target.transform.position;

            // Get the primary to caster vector as the initial estimate
            casterFacing = Onyx.Math.ToVector3(Onyx.Math.Subtract2D(aoeCenter, caster.transform.position).normalized);

            // If the skill affects only the caster or self we should try to center it on the caster
            if (IsCone || ForcedTarget == AttackForcedTarget.Self)
            {
                aoeCenter = caster.transform.position;
            }

            // Get the caster facing we should use based on the attack configuration (included for the knife jugglers shatter shards ability which changes caster facing in a deterministic fashion every time it is cast)
            if (TargetAngle != 0)
            {
                // Rotates the facing about the world up axis by the configured TargetAngle in
                // degrees.
                casterFacing = Quaternion.AngleAxis(TargetAngle, Vector3.up) * casterFacing;
            }
        }

        /// <summary>
        /// Both radii start at the adjusted blast radius. For TargetType.All attacks whose adjusted
        /// radius grew beyond the base, the inner radius falls back to the base value. For example,
        /// a base of 2.5 adjusted to 3 lets hostiles be hit out to 3, while other targets are only
        /// hit within 2.5.
        /// </summary>
        private void GetAOECalculationParameters(GameObject caster, AttackBase attackInstance, out bool isTargetTypeAll, out float innerRadius, out float outerRadius)
        {
            bool innerTargetTypeIsAll = GetAffectedTargetType(caster) == TargetType.All;
            float innerRadiusValue = (float)GetAdjustedBlastRadius(caster, attackInstance);
            innerRadius = innerRadiusValue;
            outerRadius = innerRadiusValue;

            if (innerTargetTypeIsAll && BlastRadius < (float)GetAdjustedBlastRadius(caster, attackInstance))
            {
                innerRadius = BlastRadius;
            }
            isTargetTypeAll = innerTargetTypeIsAll;
        }

        #region Stat Blocks

        protected override string GetRangeString(AttackBase instance, GameObject character, GenericAbilityGameData ability, StatBlockUtils.StringKeyColors color)
        {
            // Don't have a range on cone attacks
            if (IsCone)
            {
                // Cones have no range line in their stat block, matching IsRangeUsed.
                return string.Empty;
            }
            return base.GetRangeString(instance, character, ability, color);
        }

        protected override string GetAoeString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            StringBuilder builder = new StringBuilder();
            // The AOE line is only built when both radius and angle are positive. Otherwise only
            // the target-relative wrapper from FormatAoeFromTarget is produced.
            if (BlastRadius > 0 && DamageAngle > 0)
            {
                // The breakdown is formatted in meters and filled by GetAdjustedBlastRadius, so
                // the displayed radius includes the attack and character modifiers.
                StatBreakdown breakdown = new StatBreakdown(StringTableType.Gui, -1);
                breakdown.SetFormatMeters();
                breakdown.Total = GetAdjustedBlastRadius(character, instance, breakdown);
                string radiusString = TextUtils.FormatBase(breakdown);
                // Cones and circles use different GUI format strings. Cones also get their angle
                // appended after a space.
                builder.AppendGuiFormat(IsCone ? 1541 : 1593, radiusString);

                if (IsCone)
                {
                    builder.Append(" ");
                    builder.AppendGuiFormat(1536, DamageAngle.ToStringObfuscate("#0"));
                }
            }

            return FormatAoeFromTarget(character, builder.ToString());
        }

        public override FormattableTarget GetMainTargetString(AttackBase instance)
        {
            return StatBlockUtils.AOE_TARGET;
        }

        #endregion
    }

    [System.Serializable]
    public class AttackAOEGameDataReference : GameDataReference
    {
        /// <summary>
        /// Data types this reference accepts. The first entry equals AttackAOEGameData.DataTypeID.
        /// </summary>
        private static readonly Guid[] s_dataTypeIDs =
        {
            new Guid("e09ac534-b618-40e6-9cf1-9f3d145e2927"),
            new Guid("264e4564-e23c-468c-982c-d0a0962dbf2b"),
            new Guid("3a5027b5-a8e7-40b6-8366-de4c97c9ba14"),
            new Guid("582b0240-3cb5-4b48-9a12-9dbb81bcf1f2")
        };

        /// <summary>
        /// Null until the first access resolves it. After resolution it is either the looked-up
        /// object or the shared Empty instance.
        /// </summary>
        private AttackAOEGameData m_data;

        public AttackAOEGameDataReference() { }

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        #region Forward Data Properties

        /// <summary>
        /// Resolves the ID on first use and returns the cached object afterwards.
        /// </summary>
        public AttackAOEGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        // Everything else should be used through the original data.
        public static implicit operator AttackAOEGameData(AttackAOEGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// Looks the ID up in the ResourceManager. If that fails it falls back to Empty. In play
        /// mode it also clears the ID to Guid.Empty, so the reference reports as unset.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackAOEGameData;
            if (m_data == null)
            {
                m_data = AttackAOEGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// The component getters use the same resolve-on-first-access pattern as Data. Resolution
        /// always leaves m_data non-null, so the second dereference is safe.
        /// </summary>
        public AttackBaseComponent AttackBaseComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackBaseComponent;
                }
                AssignReference();
                return m_data.AttackBaseComponent;
            }
        }

        public AttackAOEComponent AttackAOEComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackAOEComponent;
                }
                AssignReference();
                return m_data.AttackAOEComponent;
            }
        }

        public AttackRangedComponent AttackRangedComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackRangedComponent;
                }
                AssignReference();
                return m_data.AttackRangedComponent;
            }
        }

        // Convenience accessors
        public BlastSize BlastSize { get { return AttackAOEComponent.BlastSize; } }
        public float BlastRadiusOverride { get { return AttackAOEComponent.BlastRadiusOverride; } }

        public float DamageAngle { get { return AttackAOEComponent.DamageAngle; } }
        public bool ExcludePrimaryTarget { get { return AttackAOEComponent.ExcludePrimaryTarget; } }
        public bool IgnoreParentTarget { get { return AttackAOEComponent.IgnoreParentTarget; } }
        public bool ExcludeSelf { get { return AttackAOEComponent.ExcludeSelf; } }

        public float BlastPhysicsForce { get { return AttackAOEComponent.BlastPhysicsForce; } }
        public bool PushFromCaster { get { return AttackAOEComponent.PushFromCaster; } }

        #endregion //Forward Data Properties
    }
}
