/*
 * Describes a query for creatures near a point and tests candidates against it. Callers build one
 * with the constructor, which sets the defaults, or with a static factory for friendly or hostile
 * queries, then adjust fields and call Match on each candidate Faction. Match rejects a candidate
 * at the first failed test, in this order: inactive or no AI, ignored target, pet, distance,
 * predicate, health, targetability, fog of war, relationship.
 */
using System;
using UnityEngine;

using Game.GameData;
using Onyx;

namespace Game
{
    /// <summary>
    /// Because this is a struct, assigning or passing it copies every field, so changing one copy
    /// never changes another.
    /// </summary>
    public struct CreaturesInRangeParams
    {
        public UnityEngine.Vector3 Center;
        /// <summary>
        /// Match adds each candidate's CachedRadius to this value, so Range is measured from Center
        /// to the creature's edge rather than to its position.
        /// </summary>
        public float Range;
        public bool AllowUnconscious;      // Should unconscious creatures count?
        public bool IncludeFowHidden;      // Should creatures be included if they're fog of war hidden?
        public bool IncludePets;           // Should our pets be included?

        public Faction CheckRelationshipTarget; // If set, ensures that this creature has the specified relationship with this target. IgnoreTarget is the default (and should be used where applicable).
        /// <summary>
        /// Read only when CheckRelationshipTarget is non-null, so the Neutral default matters only
        /// if a caller sets a target without also setting this.
        /// </summary>
        public Relationship CheckRelationship;

        // Extra settings
        public Faction IgnoreTarget;        // If set, this target will be skipped.
        public bool IncludeUntargetable;    // Should downed npcs that aren't yet vulnerable be added?
        public Predicate<Faction> Predicate;// If provided, each Faction will be subject to this predicate, and will only be added if it returns true.

        // Constructor. This gives all options default settings.
        public CreaturesInRangeParams(Vector3 center, float range)
        {
            Center = center;
            Range = range;
            IncludePets = false;
            AllowUnconscious = false;
            // With these defaults, fog-hidden and untargetable creatures are included, while pets
            // and unconscious creatures are excluded.
            IncludeFowHidden = true;
            CheckRelationshipTarget = null;
            CheckRelationship = Relationship.Neutral;

            IncludeUntargetable = true;
            Predicate = null;
            IgnoreTarget = null;
        }

        /// <summary>
        /// Get the list of friendlies in range around the specified character.
        /// </summary>
        public static CreaturesInRangeParams FriendliesInRange(GameObject character, float range)
        {
            if (character == null)
                throw new ArgumentNullException("character");

            // If the object has no Faction, this is null and the query gets no relationship
            // target, so Match then skips the relationship test entirely.
            var faction = character.GetComponent<Faction>();
            return FriendliesInRange(faction, character.transform.position, range);
        }

        /// <summary>
        /// Get the list of friendlies in range around the specified character.
        /// </summary>
        public static CreaturesInRangeParams FriendliesInRange(Faction character, float range)
        {
            if (character == null)
                throw new ArgumentNullException("character");
            // Centres the query on the character's own position.
            return FriendliesInRange(character, character.transform.position, range);
        }

        /// <summary>
        /// Get the list of friendlies in range around the specified character.
        /// </summary>
        public static CreaturesInRangeParams FriendliesInRange(Faction character, Vector3 center, float range)
        {
            return new CreaturesInRangeParams(center, range)
            {
                CheckRelationshipTarget = character,
                CheckRelationship = Relationship.Friendly
            };
        }

        /// <summary>
        /// Get the list of hostiles in range around the specified character.
        /// </summary>
        public static CreaturesInRangeParams HostilesInRange(GameObject character, float range)
        {
            return HostilesInRange(ComponentUtils.GetComponent<Faction>(character), range);
        }

        /// <summary>
        /// Get the list of hostiles in range around the specified character.
        /// </summary>
        public static CreaturesInRangeParams HostilesInRange(Faction character, float range)
        {
            // Centres the query on the character's own position.
            return HostilesInRange(character, character.transform.position, range);
        }

        /// <summary>
        /// Get the list of hostiles in range around the specified character.
        /// </summary>
        public static CreaturesInRangeParams HostilesInRange(Faction character, Vector3 center, float range)
        {
            return new CreaturesInRangeParams(center, range)
            {
                CheckRelationshipTarget = character,
                CheckRelationship = Relationship.Hostile
            };
        }

        /// <summary>
        /// Get the list of hostiles in range around the specified creature, that are also hostile to another character.
        /// </summary>
        public static CreaturesInRangeParams HostilesAround(GameObject target, GameObject character, float range)
        {
            // Both objects are resolved to Faction components before the Faction overload builds
            // the query.
            return HostilesAround(ComponentUtils.GetComponent<Faction>(target), ComponentUtils.GetComponent<Faction>(character), range);
        }

        /// <summary>
        /// Get the list of hostiles in range around the specified creature, that are also hostile to another character.
        /// </summary>
        public static CreaturesInRangeParams HostilesAround(Faction target, Faction character, float range)
        {
            // The search is centred on target and skips target itself, while hostility is judged
            // against character. For example, this finds enemies of the player standing around a
            // monster the player is fighting, without returning that monster.
            return new CreaturesInRangeParams(target.transform.position, range)
            {
                CheckRelationshipTarget = character,
                CheckRelationship = Relationship.Hostile,
                IgnoreTarget = target
            };
        }

        /// <summary>
        /// Check if the specified creature matches the settings in the class.
        /// </summary>
        public bool Match(Faction faction)
        {
            // Relevant?
            if (faction == null || !faction.gameObject.activeInHierarchy || faction.AIController == null)
                return false;

            // Check if we should ignore it.
            if (faction == IgnoreTarget)
                return false;

            // Check if it's a valid pet
            if (!IncludePets && faction.AIController.IsPet && !faction.AIController.IsTargettablePet)
                return false;

            // The two filters, distance and health, are always on.
            float radiusSquared = (faction.CachedRadius + Range);
            // Squaring the combined radius lets it be compared with a squared distance, so no
            // square root is needed. For example, CachedRadius 0.5 and Range 3 give 3.5, squared
            // 12.25; a creature 3.4 away gives 11.56, so it passes.
            radiusSquared *= radiusSquared;

            // The test rejects only a strictly greater distance, so a creature exactly on the edge
            // counts as in range.
            if (Onyx.Math.Distance2DSquared(Center, faction.transform.position) > radiusSquared)
                return false;

            // Predicate?
            if (Predicate != null && !Predicate(faction))
                return false;

            // Only check the health if we need to.
            var health = faction.Health;
            // Dead creatures and creatures without Health are always rejected; unconscious ones
            // pass only when AllowUnconscious is set.
            if (health == null || health.IsDead || (health.IsUnconscious && !AllowUnconscious))
                return false;

            // Should we include untargetable?
            if (!IncludeUntargetable && !health.MeetsTargetingRequirements())
                return false;

            // FOW visible?
            if (!IncludeFowHidden && !faction.IsFowVisible())
                return false;

            // Should this be in range?
            if (CheckRelationshipTarget != null)
            {
                // The relationship target itself never matches. Any other creature matches only
                // when its relationship to the target equals CheckRelationship exactly, so with
                // Hostile a neutral creature fails.
                if (faction == CheckRelationshipTarget || faction.GetRelationship(CheckRelationshipTarget) != CheckRelationship)
                    return false;
            }

            // All good?
            return true;
        }
    }
}
