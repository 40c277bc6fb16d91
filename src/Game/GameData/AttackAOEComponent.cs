/*
 * Holds the area-of-effect settings of an attack, such as blast size, radius override, angle,
 * target exclusions and push force, parsed from JSON. It also exposes the attack's general
 * settings by forwarding to the AttackBaseComponent of the same game data object.
 * UpdateRequiredComponents must run before any forwarding accessor is read, because until then the
 * reference they use is null.
 */
namespace Game.GameData
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// This component is required for all AOE attacks.
    /// </summary>
    public class AttackAOEComponent : Onyx.GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty; stays null until the getter first runs.
        /// </summary>
        private static AttackAOEComponent s_empty;
        /// <summary>
        /// Created and initialised on first access, then the same instance is returned to every
        /// caller.
        /// </summary>
        public static AttackAOEComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackAOEComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// The values below are set only by Parse; any property absent from the JSON keeps its
        /// type's default, such as 0, false or the first enum value.
        /// </summary>
        public BlastSize BlastSize { get; private set; }
        public float BlastRadiusOverride { get; private set; }
        public float DamageAngle { get; private set; }
        public bool ExcludePrimaryTarget { get; private set; }
        public bool IgnoreParentTarget { get; private set; }
        public bool ExcludeSelf { get; private set; }
        public float BlastPhysicsForce { get; private set; }
        public bool PushFromCaster { get; private set; }

        /// <summary>
        /// Reads tokens until the EndObject closing this component. Enum.Parse throws for a blast
        /// size name not in the enum, and Boolean.Parse throws FormatException for anything other
        /// than "true" or "false".
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    var sName = jsonReader.Value as string;
                    if (sName.Equals("BlastSize"))
                        this.BlastSize = (BlastSize) Enum.Parse(typeof (BlastSize), jsonReader.ReadAsString());
                    else if (sName.Equals("BlastRadiusOverride"))
                        this.BlastRadiusOverride = (float) jsonReader.ReadAsDecimal();
                    else if (sName.Equals("DamageAngle"))
                        this.DamageAngle = (float) jsonReader.ReadAsDecimal();
                    else if (sName.Equals("ExcludePrimaryTarget"))
                        this.ExcludePrimaryTarget = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("IgnoreParentTarget"))
                        this.IgnoreParentTarget = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ExcludeSelf"))
                        this.ExcludeSelf = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("BlastPhysicsForce"))
                        this.BlastPhysicsForce = (float) jsonReader.ReadAsDecimal();
                    else if (sName.Equals("PushFromCaster"))
                        this.PushFromCaster = Boolean.Parse(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                    break;
            }
        }

        #region AttackBaseComponent Accessors
        /// <summary>
        /// These keyword lists, like the status effect lists further down, are auto-properties held
        /// on this component itself rather than forwarded to the base attack component.
        /// </summary>
        public List<KeywordGameData> Keywords { get; private set; }
        public List<System.Guid> KeywordsIDs { get; private set; }
        /// <summary>
        /// Each forwarding accessor reads straight from m_attackBaseComponent at call time, so it
        /// throws NullReferenceException if UpdateRequiredComponents has not run or found no
        /// AttackBaseComponent.
        /// </summary>
        public float AttackDistance { get { return this.m_attackBaseComponent.AttackDistance; } }
        public float MinAttackDistance { get { return this.m_attackBaseComponent.MinAttackDistance; } }
        public AttackVariationGameData AttackVariation { get { return this.m_attackBaseComponent.AttackVariation; } }
        public CastSpeedGameData CastSpeed { get { return this.m_attackBaseComponent.CastSpeed; } }
        public RecoveryTimeGameData RecoveryTime { get { return this.m_attackBaseComponent.RecoveryTime; } }
        public float ImpactDelay { get { return this.m_attackBaseComponent.ImpactDelay; } }
        public AttackForcedTarget ForcedTarget { get { return this.m_attackBaseComponent.ForcedTarget; } }
        public TargetType AffectedTargetType { get { return this.m_attackBaseComponent.AffectedTargetType; } }
        public PrerequisiteData AffectedTargetConditional { get { return this.m_attackBaseComponent.AffectedTargetConditional; } }
        public DeathState AffectedTargetDeathState { get { return this.m_attackBaseComponent.AffectedTargetDeathState; } }
        public HostilityType HostilityOverride { get { return this.m_attackBaseComponent.HostilityOverride; } }
        public float PushDistance { get { return this.m_attackBaseComponent.PushDistance; } }
        public bool FaceTarget { get { return this.m_attackBaseComponent.FaceTarget; } }
        public float AccuracyBonus { get { return this.m_attackBaseComponent.AccuracyBonus; } }
        public float PenetrationRating { get { return this.m_attackBaseComponent.PenetrationRating; } }
        public DamageData DamageData { get { return this.m_attackBaseComponent.DamageData; } }
        public bool RequiresHitObject { get { return this.m_attackBaseComponent.RequiresHitObject; } }
        public List<KeywordGameData> StatusEffectKeywords { get; private set;  }
        public List<Guid> StatusEffectKeywordsIDs { get; private set; }
        public List<StatusEffectGameData> StatusEffects { get; private set; }
        public List<Guid> StatusEffectsIDs { get; private set; }
        public bool RandomizeStatusEffect { get { return this.m_attackBaseComponent.RandomizeStatusEffect; } }
        public bool CanGraze { get { return this.m_attackBaseComponent.CanGraze; } }
        public bool CanCrit { get { return this.m_attackBaseComponent.CanCrit; } }
        public DefenseType DefendedBy { get { return this.m_attackBaseComponent.DefendedBy; } }
        public DefenseType AfflictionsDefendedBy { get { return this.m_attackBaseComponent.AfflictionsDefendedBy; } }
        public AfflictionModifier AfflictionApplicationModifier { get { return this.m_attackBaseComponent.AfflictionApplicationModifier; } }
        public string SubstituteHitVisualEffect { get { return this.m_attackBaseComponent.SubstituteHitVisualEffect; } }
        public AttackBaseVisualEffect[] VisualEffects { get { return this.m_attackBaseComponent.VisualEffects; } }
        public AttackBaseGameData AttackOnImpact { get { return this.m_attackBaseComponent.AttackOnImpact; } }
        public AttackBaseGameData ExtraAttack { get { return this.m_attackBaseComponent.ExtraAttack; } }
        public EffectAttachType LaunchBone { get { return this.m_attackBaseComponent.LaunchBone; } }
        public EffectAttachType HitBone { get { return this.m_attackBaseComponent.HitBone; } }
        public ScreenShakeType OnHitShakeDuration { get { return this.m_attackBaseComponent.OnHitShakeDuration; } }
        public ScreenShakeType OnHitShakeStrength { get { return this.m_attackBaseComponent.OnHitShakeStrength; } }
        public NoiseLevelGameData NoiseLevel { get { return this.m_attackBaseComponent.NoiseLevel; } }
        public bool AllReactNoise { get { return this.m_attackBaseComponent.AllReactNoise; } }
        public HitType InterruptsOn { get { return this.m_attackBaseComponent.InterruptsOn; } }
        public HitReactType InterruptType { get { return this.m_attackBaseComponent.InterruptType; } }
        public float TargetAngle { get { return this.m_attackBaseComponent.TargetAngle; } }
        public bool ApplyOnceOnly { get { return this.m_attackBaseComponent.ApplyOnceOnly; } }
        public bool PathsToTarget { get { return this.m_attackBaseComponent.PathsToTarget; } }
        public bool HideFromCombatLog { get { return this.m_attackBaseComponent.HideFromCombatLog; } }
        public bool DoesNotApplyDamage { get { return this.m_attackBaseComponent.DoesNotApplyDamage; } }
        public bool TreatAsWeapon { get { return this.m_attackBaseComponent.TreatAsWeapon; } }
        public BounceAttackData BounceData { get { return this.m_attackBaseComponent.BounceData; } }
        /// <summary>
        /// Set only by UpdateRequiredComponents; every forwarding accessor above depends on it.
        /// </summary>
        private AttackBaseComponent m_attackBaseComponent = null;

        /// <summary>
        /// Looks up the sibling AttackBaseComponent on the owning game data object and stores it
        /// for the accessors.
        /// </summary>
        public override void UpdateRequiredComponents(Onyx.GameDataObject gameDataObject)
        {
            // The "as" cast yields null when no component of that type is found, leaving the
            // accessors unusable rather than failing here.
            this.m_attackBaseComponent = gameDataObject.GetComponent(typeof(AttackBaseComponent)) as AttackBaseComponent;
        }
        #endregion // AttackBaseComponent Accessors
    }
}
