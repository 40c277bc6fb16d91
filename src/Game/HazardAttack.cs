/*
 * Implements an attack whose impact leaves a trap on the ground at the target point. Initialize
 * resolves the configured trap prefab name to a Trap component, and ImpactImpl then either
 * instantiates that prefab through PlaceTrap or, when none resolved, builds a bare Trap object
 * that self-destructs after the hazard's maximum duration. The placed trap takes its owner's
 * faction, and CleanupOtherTraps removes overlapping or superseded traps that belong to active
 * party members. Serialization only writes a version number ahead of the base attack data.
 */
namespace Game
{
    using Game.GameData;
    using Onyx;
    using System;

    [Serializable]
    public class HazardAttack : AttackBase
    {
        /// <summary>
        /// Identifier returned by GetTypeID for this attack class.
        /// </summary>
        public static readonly Guid TypeID = new Guid("45ddfcc0-df84-4519-8c4a-4c805923b1a6");
        public const int SaveVersion = 1;
        /// <summary>
        /// Excluded from serialization; holds the version passed to the last Load call.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Null when no prefab name is configured or the name failed to resolve, which sends
        /// ImpactImpl down the spawned-object path.
        /// </summary>
        public Game.Trap TrapPrefab { get; private set; }

        public HazardAttackGameData HazardAttackData =>
            (base.AttackData as HazardAttackGameData);

        public override string GetAnalyticName() => 
            "attack_hazard";

        public override Guid GetTypeID() => 
            TypeID;

        public override void Initialize()
        {
            base.Initialize();
            // An empty prefab name is allowed and simply leaves TrapPrefab null.
            if (!string.IsNullOrEmpty(this.HazardAttackData.TrapPrefab))
            {
                UnityEngine.GameObject trapPrefab = ResourceManager.GetTrapPrefab(this.HazardAttackData.TrapPrefab);
                if (trapPrefab == null)
                {
                    UnityEngine.Debug.LogError("HazardAttack '" + this.DebugName + "' specifies trap prefab '" + this.HazardAttackData.TrapPrefab + "' but that prefab couldn't be found.");
                }
                else
                {
                    this.TrapPrefab = trapPrefab.GetComponent<Game.Trap>();
                    if (this.TrapPrefab == null)
                    {
                        UnityEngine.Debug.LogError("HazardAttack '" + this.DebugName + "' specifies trap prefab '" + this.HazardAttackData.TrapPrefab + "' but that object doesn't have a Trap component.");
                    }
                }
            }
        }

        protected override void ImpactImpl()
        {
            float? radiusOverride = null;
            // Starts one unit above the target and casts 10 units down on the Walkable layer. On a
            // hit the trap snaps to the ground: a target at y 2 over a floor at y 0 ends at y 0. A
            // miss keeps the raised point.
            UnityEngine.Vector3 position = this.TargetLocation + UnityEngine.Vector3.up;
            UnityEngine.RaycastHit hitInfo = new UnityEngine.RaycastHit();
            int layerMask = LayerUtility.FindLayerMask("Walkable");
            if (GameUtilities.Raycast(position, -UnityEngine.Vector3.up, out hitInfo, 10f, layerMask))
            {
                position = hitInfo.point;
            }
            Game.Trap placedTrap = null;
            if (this.TrapPrefab != null)
            {
                placedTrap = this.PlaceTrap(position);
            }
            else
            {
                // Fallback trap: an empty object carrying only a Trap, removed after the hazard's
                // maximum duration and given a fading effect.
                placedTrap = ResourceManager.AddComponent<Game.Trap>(ResourceManager.CreateEmptyGameObject(this.DebugName + "_spawned_hazard"));
                placedTrap.transform.position = position;
                int hazardMaximumDuration = this.HazardAttackData.GetHazardMaximumDuration(this);
                placedTrap.SetSelfDestruct(hazardMaximumDuration);
                GameUtilities.AddFadingEffect(placedTrap.gameObject);
            }
            // GetOrAddComponent covers the fallback object, which starts without a Faction; the
            // selection circle and tooltips are hidden for the hazard.
            Faction component = ResourceManager.GetOrAddComponent<Faction>(placedTrap.gameObject);
            component.ModifyToMatch(base.Owner.GetComponent<Faction>());
            component.DrawSelectionCircle = false;
            component.ShowTooltips = false;
            float defaultValue = 1f;
            if (m_ownerStats != null)
            {
                defaultValue = (float) m_ownerStats.AdjustEffectRadius(defaultValue, this, base.AttackData);
            }
        }

        protected virtual Game.Trap PlaceTrap(UnityEngine.Vector3 position)
        {
            // Traps that originate from a consumable are treated as item traps, which changes both
            // where their level comes from and how cleanup treats them.
            bool fromItem = IStatusEffectOriginUtility.HasOriginOfType<Consumable>(base.Origin);
            Game.Trap trap = this.PlaceTrap(this.TrapPrefab, position, fromItem);
            trap.Empowered = base.Empowered;
            if ((trap != null) && (base.Owner != null))
            {
                if (m_ownerStats != null)
                {
                    if (fromItem)
                    {
                        // Item traps use the owner's character level; ability traps use the power
                        // level related to this attack and its empowerment.
                        trap.TrapLevel = m_ownerStats.Level;
                    }
                    else
                    {
                        trap.TrapLevel = m_ownerStats.GetRelatedPowerLevel(this, base.Empowered);
                    }
                }
                // A priest spell trap replaces every other non-item trap that the same owner has
                // active, each destroyed after a 0.1 second delay.
                if ((!fromItem && ((base.AbilityOrigin != null) && base.AbilityOrigin.IsSpell)) && (base.AbilityOrigin.AbilityClass == GlobalReferencesGameData.Instance.PriestClass))
                {
                    for (int i = 0; i < Game.Trap.ActiveTraps.Count; i++)
                    {
                        Game.Trap otherTrap = Game.Trap.ActiveTraps[i];
                        if (((otherTrap != null) && (otherTrap != trap)) && (!otherTrap.FromItem && (otherTrap.Owner == base.Owner)))
                        {
                            ResourceManager.DestroyGameObject(otherTrap.gameObject, 0.1f);
                        }
                    }
                }
            }
            // The overlap cleanup pass follows the priest replacement pass.
            this.CleanupOtherTraps(trap);
            return trap;
        }

        public Game.Trap PlaceTrap(Game.Trap trapPrefab, UnityEngine.Vector3 position, bool fromItem = false)
        {
            // LookRotation needs a non-zero direction, so a trap placed exactly on the owner is
            // nudged 0.01 along x to give it a facing away from the owner.
            if (position == base.Owner.transform.position)
            {
                position.x += 0.01f;
            }
            UnityEngine.Quaternion rotation = UnityEngine.Quaternion.LookRotation((position - base.Owner.transform.position).normalized);
            // A fresh random non-negative ID; uniqueness against existing traps is not checked
            // here.
            int trapID = PlacedTrapID();
            return this.PlaceTrap(trapPrefab, position, rotation, trapID, fromItem);
        }

        public Game.Trap PlaceTrap(Game.Trap trapPrefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, int trapID, bool fromItem = false)
        {
            // A null prefab yields null, which is passed back to the caller.
            if (trapPrefab == null)
            {
                return null;
            }
            // Instantiated into the local scene container at the given pose; the clone's Trap
            // component is configured below.
            Game.Trap component = ResourceManager.InstantiateObject<UnityEngine.GameObject>(trapPrefab.gameObject, position, rotation, RootObjectContainer.ContainerType.LocalScene).GetComponent<Game.Trap>();
            component.Owner = base.Owner;
            Faction faction = component.GetComponent<Faction>();
            Faction ownerFaction = base.Owner.GetComponent<Faction>();
            // Faction matching is skipped when either side lacks a Faction component.
            if ((faction != null) && (ownerFaction != null))
            {
                faction.ModifyToMatch(ownerFaction);
            }
            component.FromItem = fromItem;
            component.IsFromHazardAttack = true;
            component.TrapID = trapID;
            return component;
        }

        public void CleanupOtherTraps(Game.Trap newTrap)
        {
            // Nothing is removed unless the new trap's owner is an active party member.
            if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(base.Owner))
            {
                float triggerRadius = newTrap.TriggerRadius;
                // Walks the list from the end, so removing an entry at or after the current index
                // does not shift any entry still to be visited.
                for (int i = Game.Trap.ActiveTraps.Count - 1; i >= 0; i--)
                {
                    Game.Trap trap = Game.Trap.ActiveTraps[i];
                    if ((trap != null) && (trap != newTrap))
                    {
                        float overlapDistance;
                        // Two wall traps never displace each other.
                        if (newTrap.IsWallTrap && trap.IsWallTrap)
                        {
                            continue;
                        }
                        // A new item trap disarms every other item trap of the same owner,
                        // regardless of distance.
                        if (newTrap.FromItem && (trap.FromItem && (trap.Owner == base.Owner)))
                        {
                            trap.Disarm(base.Owner, true);
                            continue;
                        }
                        else
                        {
                            // Traps count as overlapping when their centres lie within the summed
                            // trigger radii less 0.3. Radii 1 and 1.5 give 2.2, which is compared
                            // as a squared distance of 4.84 to avoid a square root.
                            overlapDistance = (triggerRadius + trap.TriggerRadius) - 0.3f;
                        }
                        if (((trap.transform.position - newTrap.transform.position).sqrMagnitude <= (overlapDistance * overlapDistance)) && SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(trap.Owner))
                        {
                            // Overlapped item traps are disarmed and other traps are destroyed
                            // after 0.1 seconds; only traps whose owner is an active party member
                            // are affected.
                            if (trap.FromItem)
                            {
                                trap.Disarm(base.Owner, false);
                            }
                            else
                            {
                                trap.DestroyTrap(0.1f);
                            }
                        }
                    }
                }
            }
        }

        public static int PlacedTrapID() => 
            OEIRandom.NonNegativeInt();

        public override int GetSaveVersion() => 
            1;

        /// <summary>
        /// Only version 1 is accepted; any other value throws.
        /// </summary>
        public override void Load(System.IO.BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            switch (this.m_loadVersion)
            {
                case 1:
                {
                    this.LoadVersion1(reader);
                    break;
                }
                default:
                {
                    throw new Exception("Invalid version number " + version.ToString() + " passed into HazardAttack.");
                }
            }
        }

        /// <summary>
        /// JSON load reads nothing for this class, and SaveJson likewise writes only base data.
        /// </summary>
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        public override void Save(System.IO.BinaryWriter writer)
        {
            // Writes a version int ahead of the base data, which LoadVersion1 reads back before
            // delegating to base.Load.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(System.Text.StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);
        }

        [Serializable]
        private class PersistentData
        {
        }
    }
}
