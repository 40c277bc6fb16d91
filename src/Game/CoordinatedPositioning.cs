/*
 * Moves the victim of this ability's own attack when that attack's hit frame lands. Either the
 * owner and the victim trade positions, or, when the game data asks for abduction, both are moved
 * to the farthest suitable abduction waypoint: the owner first, then the victim beside the owner.
 * After either move, ResetStates clears pending behaviours of the owner's attackers and breaks
 * threats on the owner and the victim. Save writes the base save version before the base data,
 * LoadVersion1 reads them back in that order, and the JSON load reads nothing.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using Onyx;
using Game.GameData;

namespace Game
{
    [System.Serializable]
    public class CoordinatedPositioning : GenericAbility
    {
        public CoordinatedPositioning()
        {
        }

        //---------------
        // Persistence
        //---------------
        public const int SaveVersion = 1;

        /// <summary>
        /// Set from the version passed to Load. It is never written by Save and only selects the
        /// load path.
        /// </summary>
        [System.NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Squared horizontal distances, compared with Distance2DSquared so no square root is
        /// taken. 400 is 20 units and 25 is 5 units, so a waypoint at 12 units (144) qualifies,
        /// while one at 4 units (16) or at 25 units (625) does not, unless range is unlimited for
        /// the upper bound.
        /// </summary>
        private const float MaxAbductionDistanceSq = 400.0f;
        private const float MinAbductionDistanceSq = 25.0f;
        /// <summary>
        /// Radius passed to Mover.AreaOccupiedBy; a waypoint with anyone inside this radius is
        /// skipped.
        /// </summary>
        private const float AbductionPointRequiredSpace = 2.5f;

        /// <summary>
        /// Fixed identity returned by GetTypeID for this ability type.
        /// </summary>
        public static readonly System.Guid TypeID = new Guid("ad26a577-9da6-4b58-b25e-77bcd88cd842"); // CoordinatedPositioning

        //------------------------------------------
        public override Guid GetTypeID()
        {
            return TypeID;
        }

        //------------------------------------------
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        //------------------------
        [System.Serializable]
        private class PersistentData
        {
        }

        //------------------------------------------
        public override void Save(System.IO.BinaryWriter writer)
        {
            // The base class's save version is written ahead of its data; LoadVersion1 reads this
            // int first, so the two must stay in the same order.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        //------------------------------------------
        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        //------------------------------------------
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion: LoadVersion1(reader); break;
                // Any version other than 1 aborts the load with an exception instead of reading an
                // unknown layout.
                default: throw new Exception("Invalid version number " + version + " passed into CoordinatedPositioning.");
            }
        }

        //------------------------------------------
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            //EMPTY
        }

        //------------------------------------------
        void LoadVersion1(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, baseVersion);
        }

        //---------------

        public CoordinatedPositioningAbilityGameData CoordinatedPositioningAbilityData
        {
            // Null when the ability's game data is not CoordinatedPositioningAbilityGameData; the
            // hit-frame handler reads it without a check, so this data type is a precondition.
            get { return GenericAbilityData as CoordinatedPositioningAbilityGameData; }
        }
        
        protected override void InitializeImpl()
        {
            base.InitializeImpl();
            
            if(Attack != null)
            {
            }
        }

        /// <summary>
        /// Runs on the hit frame of every attack the owner makes. The base handler runs first, and
        /// everything below applies only to this ability's own Attack.
        /// </summary>
        protected override void HandleStatsOnAttackHitFrame(GameObject source, CombatEventArgs args)
        {
            base.HandleStatsOnAttackHitFrame(source, args);

            if (args.Damage.Attack != Attack)
            {
                return; // Not the same.
            }

            // A null victim skips all relocation and only reaches ResetHostility.
            if (args.Victim != null)
            {
                Faction faction = args.Victim.GetComponent<Faction>();
                // Only a hostile victim is spared on a miss or graze. A friendly victim, or one
                // without a Faction, is still moved when the roll missed.
                if (faction != null && faction.IsHostile(Owner))
                {
                    if (args.Damage.IsMiss || args.Damage.IsGraze)
                    {
                        ResetHostility(); 
                        return;
                    }
                }

                if (!CoordinatedPositioningAbilityData.TeleportToAbductionWaypoint)
                {
                    // Swap characters.
                    Vector3 ourPosition = Owner.transform.position;
                    // ourPosition was captured before the owner moves, because the victim must
                    // receive the owner's old position.
                    Owner.transform.position = args.Victim.transform.position;
                    args.Victim.transform.position = ourPosition;

                    // Both combatants now stand somewhere else, so attacker behaviours and threats
                    // are reset for them.
                    ResetStates(args.Victim);
                }
                else
                {
                    Mover mover = Owner.GetComponent<Mover>();
                    Mover victimMover = args.Victim.GetComponent<Mover>();
                    
                    if(mover == null || victimMover == null)
                    {
                        ResetHostility();
                        return; // Lets just not abduct characters for this purpose. Also prevents Infinity from causing errors with calculating distances.
                    }

                    // Spawn at abduction location.
                    Waypoint bestWp = null;
                    // Starts below every qualifying distance, so the first waypoint that passes
                    // the range filters always becomes the candidate.
                    float bestWpDistance = -0.0f;
                    // Keeps the farthest waypoint that passes every filter. Example with limited
                    // range: abduction waypoints at 4, 12 and 19 units give 16, 144 and 361. 16
                    // fails the minimum, 144 becomes best, and 361 replaces it if it has line of
                    // sight and an empty area.
                    foreach (Waypoint wp in Waypoint.ActiveWaypoints)
                    {
                        if (wp.InteractionType == Waypoint.WaypointInteractionType.Abduction)
                        {
                            float distance = Onyx.Math.Distance2DSquared(Owner.transform.position, wp.transform.position);

                            if (CoordinatedPositioningAbilityData.UnlimitedAbductionRange || distance < MaxAbductionDistanceSq) // Abduction point is within range.
                            {
                                if (distance > MinAbductionDistanceSq)  // Abduction point is further than 5 meters.
                                {
                                    // The line-of-sight and occupancy tests run only for waypoints
                                    // farther than the current best, so nearer waypoints never
                                    // cost those checks.
                                    if (distance > bestWpDistance)
                                    {
                                        // With unlimited range, line of sight is not required.
                                        if (!CoordinatedPositioningAbilityData.UnlimitedAbductionRange && !GameUtilities.LineofSight(Owner.transform.position, wp.transform.position))
                                        {
                                            continue; //LOS failure
                                        }

                                        float abductOccupiedDistance = 0.0f;
                                        if (Mover.AreaOccupiedBy(wp.transform.position, null, AbductionPointRequiredSpace, out abductOccupiedDistance) != null) // Sanity check
                                        {
                                            continue; 
                                        }

                                        bestWp = wp;
                                        bestWpDistance = distance;
                                    }
                                }
                            }
                        }
                    }

                    // When no waypoint qualifies, nobody is moved and only ResetHostility runs.
                    if (bestWp != null)
                    {
                        // The owner is placed first, at the nearest unoccupied navmesh spot to the
                        // waypoint. The victim is then placed relative to the owner's new
                        // position, and this order keeps the two together at the destination.
                        Owner.transform.position = NavMeshUtility.NearestUnoccupiedLocation(bestWp.transform.position, 20.0f, mover);
                        args.Victim.transform.position = NavMeshUtility.NearestUnoccupiedLocation(Owner.transform.position, 20.0f, victimMover);

                        ResetStates(args.Victim);

                        AIController ownerController = Owner.GetComponent<AIController>();
                        if (ownerController != null)
                        {
                            // Remove any lingering behaviors (suggested we use SafePopAllBehaviors to prevent huge queues overtaking the attacker some time later.)
                            ownerController.SafePopAllBehaviors(true);
                        }
                        AIController victimController = args.Victim.GetComponent<AIController>();
                        if (victimController != null)
                        {
                            // Remove move onto wp.
                            AIBehavior wpMove = victimController.GetBehavior(AIBehaviorType.Move);
                            // Only the victim's Move behaviour is removed; its other behaviours
                            // stay on the stack.
                            if (wpMove != null)
                            {
                                victimController.BehaviorStack.PopBehavior(wpMove);
                            }
                        }
                    }
                }
            }

            ResetHostility();
        }

        protected void ResetHostility()
        {
            if (Attack != null)
            {
            }
        }

        /// <summary>
        /// Called after every relocation with the moved victim. Attackers on the owner's
        /// ThreatenedBy list that are preparing to act lose all behaviours; the others keep their
        /// current behaviour and lose only the queued ones. Threats on the owner and the victim are
        /// then broken. A victim without an AIController is left as it is.
        /// </summary>
        protected void ResetStates(GameObject victim)
        {
            // Kill off any current attackers aiming for the target and reset them. 
            if (OwnerAI != null)
            {
                for (int i = 0; i < OwnerAI.ThreatenedBy.Count; i++) // Loop over attackers.
                {
                    AIController attacker = OwnerAI.ThreatenedBy[i];
                    if (attacker == null)
                    {
                        continue; //Null attackers are possible
                    }

                    if (attacker.GetCurrentBehaviorType() == AIBehaviorType.PreparingToAct)
                    {
                        attacker.SafePopAllBehaviors(true);
                    }
                    else
                    {
                        attacker.BehaviorStack.ClearQueuedBehaviors(true);
                    }
                }
            }

            if (OwnerAI != null)
            {
                OwnerAI.BreakAllThreats(false);
            }
            AIController victimAI = ComponentUtils.GetComponent<AIController>(victim);
            if (victimAI != null)
            {
                victimAI.BreakAllThreats(false);
            }
        }


        protected override void HandleStatsOnAttackEnter(GameObject source, CombatEventArgs args)
        {
            base.HandleStatsOnAttackEnter(source, args);
            if (!Owner)
                return;

            Faction faction = Owner.GetComponent<Faction>();
            if (Attack != null && faction.GetRelationship(args.Victim) == Game.GameData.Relationship.Friendly)
            {
            }
        }
    }
} // namespace Game
