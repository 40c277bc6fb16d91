/*
 * Reads the settings of a ranged, projectile-launching attack from a JSON object into read-only
 * properties, and exposes the shared attack settings by forwarding them to the AttackBaseComponent
 * on the same GameDataObject. Parse fills the projectile fields (count, cone angle, prefab,
 * multi-hit limits, launch source and offsets) from one JSON object. UpdateRequiredComponents
 * stores the AttackBaseComponent that the forwarding properties read on every access. Those
 * forwarding properties throw NullReferenceException until that call has found an
 * AttackBaseComponent. The static Empty instance is created once and then shared by every caller.
 */
namespace Game.GameData
{
    using System;
    using System.Collections.Generic;

    using Onyx;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// Attack Ranged game data component.
    /// </summary>
    public class AttackRangedComponent : GameDataComponent
    {
        /// <summary>
        /// Shared instance behind Empty; it stays null until Empty is first read.
        /// </summary>
        private static AttackRangedComponent s_empty;

        /// <summary>
        /// The AttackBaseComponent of the owning GameDataObject, set by UpdateRequiredComponents.
        /// It is null before that call, and also after it when the object has no component of that
        /// type, because the lookup uses an "as" cast.
        /// </summary>
        private AttackBaseComponent m_attackBaseComponent;

        public AttackRangedComponent()
        {
        }

        #region Properties

        /// <summary>
        /// Gets the Empty AttackRanged component.
        /// </summary>
        /// <value>
        /// The empty attack ranged component.
        /// </value>
        public static AttackRangedComponent Empty
        {
            get
            {
                // Lazy creation: the first read builds the instance and runs InitEmptyComponent on
                // it, and every later read returns that same object.
                if (s_empty == null)
                {
                    s_empty = new AttackRangedComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="AttackRangedComponent"/> should launch its attack when colliding with its target
        /// </summary>
        public bool LaunchAttackOnCollision
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Projectile count.
        /// </summary>
        public int ProjectileCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether the Projectile should ignore magic defense.
        /// </summary>
        public bool IgnoreMagicDefense
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Projectile cone angle for this ranged attack
        /// </summary>
        public float ProjectileConeAngle
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Projectile prefab.
        /// </summary>
        public String ProjectilePrefab
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether the Projectile is multi-hit.
        /// </summary>
        public bool IsMultiHit
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Projectile maximum travel distance for multi-hit.
        /// </summary>
        public float MultiHitTravelDist
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Projectile maximum number of hits for multi-hit.
        /// </summary>
        public int MultiHitMaxHits
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Launch source
        /// </summary>
        public EffectAttachObject LaunchSource
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the offset from the launch point
        /// </summary>
        public Vector3 LaunchOffset
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the random offset from the launch point
        /// </summary>
        public Vector3 LaunchOffsetRandom
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Reads property name and value pairs until the EndObject token of the current object, and
        /// assigns only the names listed below. Properties absent from the JSON keep their
        /// defaults, such as 0 for ProjectileCount and a zero vector for LaunchOffset. A name that
        /// matches no branch sets nothing, and the next Read moves on to the token after it.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String s = jsonReader.Value as String;

                    #region Attack Ranged

                    // Names are compared with String.Equals, which is exact and case-sensitive, so
                    // "projectileCount" would not match "ProjectileCount".
                    if (s.Equals("LaunchAttackOnCollision"))
                    {
                        // Boolean.Parse takes "true" or "false" in any letter case. Any other text
                        // throws FormatException, and a JSON null throws ArgumentNullException.
                        LaunchAttackOnCollision = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("ProjectileCount"))
                    {
                        // ReadAsInt32 returns a nullable int. A JSON null makes .Value throw
                        // InvalidOperationException, so the value has to be a number.
                        ProjectileCount = jsonReader.ReadAsInt32().Value;
                    }
                    else if (s.Equals("IgnoreMagicDefense"))
                    {
                        IgnoreMagicDefense = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("ProjectileConeAngle"))
                    {
                        // The number is read as a decimal and then narrowed to float. For example,
                        // 22.5 becomes 22.5m and then 22.5f, while a value such as 0.1 ends up as
                        // the nearest float.
                        ProjectileConeAngle = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("ProjectilePrefab"))
                    {
                        // A JSON null value leaves ProjectilePrefab null rather than empty.
                        ProjectilePrefab = jsonReader.ReadAsString();
                    }
                    else if (s.Equals("IsMultiHit"))
                    {
                        IsMultiHit = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("MultiHitTravelDist"))
                    {
                        MultiHitTravelDist = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MultiHitMaxHits"))
                    {
                        MultiHitMaxHits = jsonReader.ReadAsInt32().Value;
                    }
                    else if (s.Equals("LaunchSource"))
                    {
                        // Enum.Parse is case-sensitive here. It accepts a member name of
                        // EffectAttachObject or a numeric string, and throws ArgumentException for
                        // any other name.
                        LaunchSource = (EffectAttachObject)Enum.Parse(typeof(EffectAttachObject), jsonReader.ReadAsString());
                    }
                    else if (s.Equals("LaunchOffset"))
                    {
                        // The reader is handed over positioned on the property name, and
                        // ParseVector3 reads the vector value from it.
                        LaunchOffset = Onyx.GameDataObject.ParseVector3(jsonReader);
                    }
                    else if (s.Equals("LaunchOffsetRandom"))
                    {
                        LaunchOffsetRandom = Onyx.GameDataObject.ParseVector3(jsonReader);
                    }
                    #endregion
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Stops at the first EndObject token, so the reader is left on the closing
                    // brace of this component's object for the caller.
                    return;
                }
            }
        }

        #region AttackBaseComponent Property Redirects

        public List<KeywordGameData> Keywords { get; private set; }
        public List<Guid> KeywordsIDs { get; private set; }
        /// <summary>
        /// Each getter from here on reads m_attackBaseComponent at call time and stores no copy, so
        /// it reports whatever that component holds at that moment.
        /// </summary>
        public float AttackDistance { get { return m_attackBaseComponent.AttackDistance; } }
        public float MinAttackDistance { get { return m_attackBaseComponent.MinAttackDistance; } }
        public AttackVariationGameData AttackVariation { get { return m_attackBaseComponent.AttackVariation; } }
        public CastSpeedGameData CastSpeed { get { return m_attackBaseComponent.CastSpeed; } }
        public RecoveryTimeGameData RecoveryTime { get { return m_attackBaseComponent.RecoveryTime; } }
        public float ImpactDelay { get { return m_attackBaseComponent.ImpactDelay; } }
        public AttackForcedTarget ForcedTarget { get { return m_attackBaseComponent.ForcedTarget; } }
        public TargetType AffectedTargetType { get { return m_attackBaseComponent.AffectedTargetType; } }
        public PrerequisiteData AffectedTargetConditional { get { return m_attackBaseComponent.AffectedTargetConditional; } }
        public DeathState AffectedTargetDeathState { get { return m_attackBaseComponent.AffectedTargetDeathState; } }
        public HostilityType HostilityOverride { get { return m_attackBaseComponent.HostilityOverride; } }
        public float PushDistance { get { return m_attackBaseComponent.PushDistance; } }
        public bool FaceTarget { get { return m_attackBaseComponent.FaceTarget; } }
        public float AccuracyBonus { get { return m_attackBaseComponent.AccuracyBonus; } }
        public float PenetrationRating { get { return m_attackBaseComponent.PenetrationRating; } }
        public DamageData DamageData { get { return m_attackBaseComponent.DamageData; } }
        public bool RequiresHitObject { get { return m_attackBaseComponent.RequiresHitObject; } }
        public List<KeywordGameData> StatusEffectKeywords { get; private set; }
        public List<Guid> StatusEffectKeywordsIDs { get; private set; }
        public List<StatusEffectGameData> StatusEffects { get; private set; }
        public List<Guid> StatusEffectsIDs { get; private set; }
        public bool RandomizeStatusEffect { get { return m_attackBaseComponent.RandomizeStatusEffect; } }
        public bool CanGraze { get { return m_attackBaseComponent.CanGraze; } }
        public bool CanCrit { get { return m_attackBaseComponent.CanCrit; } }
        public DefenseType DefendedBy { get { return m_attackBaseComponent.DefendedBy; } }
        public DefenseType AfflictionsDefendedBy { get { return m_attackBaseComponent.AfflictionsDefendedBy; } }
        public AfflictionModifier AfflictionApplicationModifier { get { return m_attackBaseComponent.AfflictionApplicationModifier; } }
        public string SubstituteHitVisualEffect { get { return m_attackBaseComponent.SubstituteHitVisualEffect; } }
        public AttackBaseVisualEffect[] VisualEffects { get { return m_attackBaseComponent.VisualEffects; } }
        public AttackBaseGameData AttackOnImpact { get { return m_attackBaseComponent.AttackOnImpact; } }
        public AttackBaseGameData ExtraAttack { get { return m_attackBaseComponent.ExtraAttack; } }
        public EffectAttachType LaunchBone { get { return m_attackBaseComponent.LaunchBone; } }
        public EffectAttachType HitBone { get { return m_attackBaseComponent.HitBone; } }
        public ScreenShakeType OnHitShakeDuration { get { return m_attackBaseComponent.OnHitShakeDuration; } }
        public ScreenShakeType OnHitShakeStrength { get { return m_attackBaseComponent.OnHitShakeStrength; } }
        public NoiseLevelGameData NoiseLevel { get { return m_attackBaseComponent.NoiseLevel; } }
        public bool AllReactNoise { get { return m_attackBaseComponent.AllReactNoise; } }
        public HitType InterruptsOn { get { return m_attackBaseComponent.InterruptsOn; } }
        public HitReactType InterruptType { get { return m_attackBaseComponent.InterruptType; } }
        public float TargetAngle { get { return m_attackBaseComponent.TargetAngle; } }
        public bool ApplyOnceOnly { get { return m_attackBaseComponent.ApplyOnceOnly; } }
        public bool PathsToTarget { get { return m_attackBaseComponent.PathsToTarget; } }
        public bool HideFromCombatLog { get { return m_attackBaseComponent.HideFromCombatLog; } }
        public bool DoesNotApplyDamage { get { return m_attackBaseComponent.DoesNotApplyDamage; } }
        public bool TreatAsWeapon { get { return m_attackBaseComponent.TreatAsWeapon; } }
        public BounceAttackData BounceData { get { return m_attackBaseComponent.BounceData; } }

        #endregion

        public override void UpdateRequiredComponents(Onyx.GameDataObject gameDataObject)
        {
            // Must run before any forwarding property is read. If GetComponent returns null or an
            // object of another type, the field is set to null.
            m_attackBaseComponent = gameDataObject.GetComponent(typeof(AttackBaseComponent)) as AttackBaseComponent;
        }
    }
}
