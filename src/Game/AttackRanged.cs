/*
 * Fires one or more projectiles for a ranged attack, or falls back to the base hit when no usable
 * projectile prefab is available. On the hit frame, HitFrameImpl works out a launch point and
 * direction and asks the game data for launch angles. For each angle, LaunchProjectile clones this
 * attack as an independent copy, spawns and fires a projectile for it, and adds a collider when a
 * weapon-fired multi-hit projectile lacks one. The original attack completes right away, while
 * each clone lives on with its projectile. The clones handle collisions through Bounce,
 * ProjectileBounce and ProjectileCleanup. Projectile settings come from the attack data but can be
 * replaced by the triggering weapon ability.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Game;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class AttackRanged : AttackBase
    {
        public static readonly Guid TypeID = new Guid("e78de0f0-3a9c-4f3e-a0c2-59e8d17588d0");

        /// <summary>
        /// Projectile carried by this attack. It is set only on the clones made in LaunchProjectile
        /// and is destroyed when the attack completes.
        /// </summary>
        public Projectile CurrentProjectile
        {
            get;
            private set;
        }

        /// <summary>
        /// The weapon ability can only switch multi-hit on. Its value replaces the data's value
        /// only when the weapon's value is true.
        /// </summary>
        public bool IsMultiHit
        {
            get 
            {
                bool result = AttackRangedData.IsMultiHit;

                if (TriggeringWeaponAttackAbility != null
                    && TriggeringWeaponAttackAbility.WeaponAttackAbilityData.IsMultiHit)
                {
                    result = TriggeringWeaponAttackAbility.WeaponAttackAbilityData.IsMultiHit;
                }

                return result;
            }
        }

        /// <summary>
        /// A weapon ability count above zero replaces the attack data's count.
        /// </summary>
        public int ProjectileCount
        {
            get
            {
                int result = AttackRangedData.ProjectileCount;

                if (TriggeringWeaponAttackAbility != null
                    && TriggeringWeaponAttackAbility.WeaponAttackAbilityData.ProjectileCount > 0)
                {
                    result = TriggeringWeaponAttackAbility.WeaponAttackAbilityData.ProjectileCount;
                }

                return result;
            }
        }

        /// <summary>
        /// A non-empty weapon ability prefab replaces the attack data's prefab.
        /// </summary>
        public string ProjectilePrefab
        {
            get
            {
                string result = AttackRangedData.ProjectilePrefab;

                if (TriggeringWeaponAttackAbility != null
                    && !String.IsNullOrEmpty(TriggeringWeaponAttackAbility.WeaponAttackAbilityData.ProjectilePrefab))
                {
                    result = TriggeringWeaponAttackAbility.WeaponAttackAbilityData.ProjectilePrefab;
                }

                return result;
            }
        }

        [Serializable]
        private class PersistentData
        {
        }

        public override string GetAnalyticName()
        {
            return "attack_ranged";
        }

        public AttackRangedGameData AttackRangedData
        {
            get { return AttackData as AttackRangedGameData; }
        }

        /// <summary>
        /// Warns designers on screen when the attack data's own projectile count is zero;
        /// initialization still goes ahead.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (AttackRangedData.ProjectileCount == 0)
            {
                UIDebug.LogOnScreenWarning("AttackRanged on '" + DebugName + "' has a projectile count of 0 (invalid).", UIDebug.Department.Design, 10.0f);
            }
        }

        /// <summary>
        /// True when no hit object is required and the attack is multi-hit but not a horizontal
        /// ranged attack, or when the base class says so.
        /// </summary>
        public override bool TargetDirectionOnly
        {
            get { return (!AttackData.RequiresHitObject && IsMultiHit && !(AttackData is AttackRangedHorizontalGameData)) || base.TargetDirectionOnly; }
        }
        /// <summary>
        /// True only when the owner is a valid target and this is not an AOE that excludes its
        /// primary target, and either the owner is the target object or, with no target object, the
        /// projectile has already bounced at least once.
        /// </summary>
        private bool CanHitOwner()
        {
            if (IsValidTarget(Owner))
            {
                bool excludePrimaryTarget = false;
                AttackAOE attackAOE = this as AttackAOE;

                if (attackAOE != null)
                {
                    excludePrimaryTarget = attackAOE.AttackAOEData.ExcludePrimaryTarget;
                }

                if (!excludePrimaryTarget)
                {
                    if (TargetObject == Owner)
                    {
                        return true;
                    }
                    if (TargetObject == null && m_bounceCount > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each early return hands the hit back to base.HitFrameImpl after an on-screen warning:
        /// when there is no prefab, when the prefab fails to load, or when it lacks a Projectile
        /// component.
        /// </summary>
        protected override void HitFrameImpl()
        {
            if (!AttackData.RequiresHitObject && CurrentTargetStyle == TargetStyle.Object)
            {
                TargetLocation = TargetLocation;
            }

            Vector3 launchPosition = GetProjectileLaunchPosition();

            if (String.IsNullOrEmpty(ProjectilePrefab))
            {
                if (this is AttackPulsedAOE)
                {
                    UIDebug.LogOnScreenWarning("AttackPulsedAoE '" + DebugName + "' requires a projectile and does not have one assigned.", UIDebug.Department.Design, 10.0f);
                }

                base.HitFrameImpl();
                return;
            }

            GameObject projectileGO = ResourceManager.GetProjectilePrefab(ProjectilePrefab);

            if (projectileGO == null)
            {
                UIDebug.LogOnScreenWarning("AttackRanged '" + DebugName + "' failed to load projectile '" + ProjectilePrefab + "'.", 
                    UIDebug.Department.Design, 10.0f);
                base.HitFrameImpl();
                return;
            }


            Projectile projectile = projectileGO.GetComponent<Projectile>();
            if (projectile == null)
            {
                UIDebug.LogOnScreenWarning("AttackRanged projectile '" + ProjectilePrefab + "' does not have a Projectile component.", UIDebug.Department.Design, 10.0f);
                base.HitFrameImpl();
                return;
            }

            Vector3 targetPosition;
            // Object targeting aims at the target's hit transform; location targeting aims at the
            // stored point.
            if (CurrentTargetStyle == TargetStyle.Object)
            {
                targetPosition = GetHitTransform(TargetObject).position;
            }
            else
            {
                targetPosition = TargetLocation;
            }
            Vector3 launchDir = targetPosition - launchPosition;

            // If launching a multi-hit projectile, make sure we have a direction 
            // that is parallel to the ground
            if (IsMultiHit)
            {
                // Flattening the vertical part before normalizing keeps the launch direction unit
                // length and level.
                launchDir.y = 0;
            }

            launchDir.Normalize();
            Quaternion launchAngle = Quaternion.FromToRotation(Vector3.forward, launchDir);

            // A reflected attack sends back a single projectile at index 0 instead of the
            // configured spread.
            if (ReflectedAttack)
            {
                LaunchProjectile(projectile, launchPosition, targetPosition, launchAngle, 0);
            }
            else
            {
                // LaunchAngles fills the shared static list, and one projectile is launched per
                // angle. The list is cleared afterwards so the next caller starts empty.
                AttackRangedData.LaunchAngles(this, launchAngle, Empowered, s_quaternionList);
                for (int i = 0, count = s_quaternionList.Count; i < count; ++i)
                {
                    LaunchProjectile(projectile, launchPosition, targetPosition, s_quaternionList[i], i);
                }
                s_quaternionList.Clear();
            }

            // The originating attack completes here; the clones made in LaunchProjectile carry on
            // with their projectiles.
            CompleteAttack();
        }

        /// <summary>
        /// Scratch list shared by all instances, preallocated for 20 angles.
        /// </summary>
        static private List<Quaternion> s_quaternionList = new List<Quaternion>(20);

        /// <summary>
        /// Clones this attack, points the clone at a destination, spawns the projectile at
        /// launchPosition and fires it along angle. index numbers the projectile within the volley.
        /// </summary>
        protected void LaunchProjectile(Projectile projectilePrefab, Vector3 launchPosition, Vector3 desiredDestination, Quaternion angle, int index)
        {
            Vector3 target = desiredDestination;
            AttackRanged dupe = Clone() as AttackRanged;

            if (IsMultiHit)
            {
                // A multi-hit projectile flies a fixed distance along its own angle instead of to
                // the target. Example: a multi-hit distance of 10 gives a point 10 units out along
                // that angle.
                target = launchPosition + angle * Vector3.forward * AdjustedMultiHitDist;
            }

            // Independent state lets the clone keep running after the parent attack completes.
            dupe.CurrentState = State.Independent;
            // The computed destination is used only for location targeting; object targeting keeps
            // following the target object.
            if (CurrentTargetStyle == TargetStyle.Location)
            {
                dupe.TargetLocation = target;
            }
            else
            {
                dupe.TargetObject = TargetObject;
            }

            Projectile projectile =
                ResourceManager.InstantiateObject<Projectile>(projectilePrefab,
                                                              launchPosition,
                                                              Quaternion.identity,
                                                              RootObjectContainer.ContainerType.LocalScene);


            Collider firstProjectileCollider = projectile.GetComponentInChildren<Collider>();

            // Applies only when the attack comes from a weapon ability, the weapon's own ranged
            // data is multi-hit, and the spawned projectile has no collider of its own.
            if (TriggeringWeaponAttackAbility != null && WeaponOrigin != null && firstProjectileCollider == null)
            {
                AttackRangedGameData wepAttackRangedData = WeaponOrigin.WeaponGameData.Attack as AttackRangedGameData;

                if (wepAttackRangedData != null && wepAttackRangedData.IsMultiHit)
                {
                    // We know the weapon is a rapidfire weapon with multiple projectiles, but the projectile
                    // does not have a collider.  We need to add one here so we can collide with targets
                    GameObject collisionObject = new GameObject("ImpactTrigger");
                    collisionObject.layer = LayerMask.NameToLayer("ProjectileTrigger");
                    collisionObject.transform.SetParent(projectile.transform);
                    collisionObject.transform.localPosition = Vector3.zero;
                    collisionObject.transform.localScale = Vector3.one;
                    collisionObject.transform.rotation = Quaternion.identity;
                    firstProjectileCollider = ResourceManager.AddComponent<SphereCollider>(collisionObject);
                    firstProjectileCollider.isTrigger = true;
                    ((SphereCollider)firstProjectileCollider).radius = 0.25f;
                    ResourceManager.AddComponent<ProjectileImpactTrigger>(collisionObject);
                }
            }

            // Adds a three-digit index to the name, so index 2 becomes the suffix 002.
            projectile.name += index.ToStringInvariant("000");
            // The projectile is tied to the clone, not to this attack; the clone owns it through
            // CurrentProjectile.
            projectile.Initialize(dupe, index);
            dupe.CurrentProjectile = projectile;

            GameUtilities.SetVFXFadeOnChildParticleSystemMaterials(projectile.gameObject);

            projectile.Fire(launchPosition, angle * Vector3.forward);

            // Plays the weapon's projectile sound, then one extra sound for each status effect
            // currently applied to the owner.
            if (WeaponOrigin != null && Owner != null)
            {
                WeaponAudioManager.Instance.PlayProjectileActive(WeaponOrigin, Owner, projectile);

                if(m_ownerStats != null)
                {
                    IList<StatusEffectInstance> statusEffects = m_ownerStats.StatusEffectManager.StatusEffects;

                    foreach(StatusEffectInstance effect in statusEffects)
                    {
                        if(effect.IsApplied)
                        {
                            WeaponAudioManager.Instance.PlayStatusEffectProjectileActive(effect, Owner, projectile);
                        }
                    }
                }
            }

            // Asks the camera to follow projectiles fired by active party members.
            if (PartyManager.Instance && PartyManager.Instance.IsActivePartyMember(Owner) && SmartCamera.Instance)
            {
                SmartCamera.Instance.AddAdditionalGameObjectToFollow(SmartCamera.TrackingTargetType.Projectile, projectile.gameObject);
            }

        }

        /// <summary>
        /// Resolves the impact attack at the current target first, then either refires the existing
        /// projectile at the new target or lets the base class handle the bounce when no projectile
        /// exists.
        /// </summary>
        protected override void Bounce(GameObject newTarget)
        {
            if (AttackRangedData.LaunchAttackOnCollision && AttackOnImpact != null)
            {
                InitChild(AttackOnImpact);

                if (CurrentTargetStyle == TargetStyle.Location)
                {
                    AttackOnImpact.CloneAndResolveImmediately(TargetLocation);
                }
                else
                {
                    AttackOnImpact.CloneAndResolveImmediately(TargetObject);
                }
            }

            if (CurrentProjectile != null)
            {
                // The location is read before TargetObject is replaced, so Refire receives the
                // position from before the switch.
                Vector3 targetLocation = TargetLocation;
                TargetObject = newTarget;
                CurrentProjectile.Refire(targetLocation);
            }
            else
            {
                base.Bounce(newTarget);
            }
        }

        /// <summary>
        /// Destroys the carried projectile after the base completion has run.
        /// </summary>
        protected override void CompleteImpl()
        {
            base.CompleteImpl();

            if (CurrentProjectile != null)
            {
                CurrentProjectile.Destroy(false);
            }
        }

        /// <summary>
        /// Called on a projectile collision. It fires the impact attack on every call, even when
        /// the bouncing then stops. It returns false once BounceCount reaches the data's maximum;
        /// otherwise it increments the bounce counter and returns true.
        /// </summary>
        public virtual bool ProjectileBounce()
        {
            if (AttackRangedData.LaunchAttackOnCollision && AttackOnImpact != null)
            {
                InitChild(AttackOnImpact);

                if (CurrentTargetStyle == TargetStyle.Location)
                {
                    AttackOnImpact.CloneAndResolveImmediately(TargetLocation);
                }
                else
                {
                    AttackOnImpact.CloneAndResolveImmediately(TargetObject);
                }
            }

            if (BounceCount >= AttackData.GetMaxBounces(this, Empowered))
            {
                //stop the bouncing
                return false;
            }

            // Increment bounce counter
            ++m_bounceCount;
            return true;
        }

        /// <summary>
        /// Ends the attack by calling Exit.
        /// </summary>
        public virtual void ProjectileCleanup()
        {
            Exit();
        }

        /// <summary>
        /// Travel distance for multi-hit projectiles, taken from the attack data for this attack.
        /// </summary>
        public float AdjustedMultiHitDist
        {
            get { return AttackRangedData.GetMultiHitTravelDist(this); }
        }

        /// <summary>
        /// Caster's position used by projectile logic. An override transform comes first, then a
        /// reflecting owner, then the owner's own transform.
        /// </summary>
        public Vector3 GetProjectileCasterPosition()
        {
            if (OverrideLaunchTransform)
            {
                return OverrideLaunchTransform.position;
            }

            if (ReflectedAttack && ReflectedOwner != null)
            {
                return ReflectedOwner.transform.position;
            }

            return Owner.transform.position;
        }
        /// <summary>
        /// Same precedence as the caster position, but a reflecting owner uses its hit transform,
        /// and the default case lets the attack data compute the launch point.
        /// </summary>
        public Vector3 GetProjectileLaunchPosition()
        {
            if (OverrideLaunchTransform)
            {
                return OverrideLaunchTransform.position;
            }

            if (ReflectedAttack && ReflectedOwner != null)
            {
                return GetHitTransform(ReflectedOwner).position;
            }

            return AttackRangedData.GetProjectileLaunchPosition(Owner, this, Origin, TargetLocation);
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Writes the base save version and then the base data; LoadVersion1 reads them in the same
        /// order.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        /// <summary>
        /// Only save version 1 is accepted; anything else throws.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default: throw new System.Exception("Invalid version number " + version + " passed into " + "AttackRanged" + ".");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        /// <summary>
        /// Reads the base version written by Save and passes it to the base loader.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);

            base.Load(reader, version);
        }
    }
}
