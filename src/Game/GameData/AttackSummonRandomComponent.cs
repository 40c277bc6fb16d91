/*
 * Reads the maximum number of summons for a random-summon attack from a JSON object. Every other
 * attack setting, including the keyword and status effect lists, is forwarded to the
 * AttackBaseComponent found on the same GameDataObject. UpdateRequiredComponents has to run before
 * any forwarding property is read, because the stored component is otherwise null. A shared Empty
 * instance is created the first time it is requested.
 */
namespace Game.GameData
{
    using System;
    using System.Collections.Generic;

    using Onyx;

    using Newtonsoft.Json;

    /// <summary>
    /// Attack Summon Random game data component.
    /// </summary>
    public class AttackSummonRandomComponent : GameDataComponent
    {
        /// <summary>
        /// Shared instance behind Empty; it stays null until Empty is first read.
        /// </summary>
        private static AttackSummonRandomComponent s_empty;

        /// <summary>
        /// Set by UpdateRequiredComponents. It is null before that call, or when the GameDataObject
        /// has no AttackBaseComponent.
        /// </summary>
        private AttackBaseComponent m_attackBaseComponent;

        public AttackSummonRandomComponent()
        {
        }

        #region Properties

        /// <summary>
        /// Gets the Empty attack summon random component.
        /// </summary>
        /// <value>
        /// The empty attack summon random component.
        /// </value>
        public static AttackSummonRandomComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    // Built and passed through InitEmptyComponent only on the first read. Every
                    // later read returns the same object.
                    s_empty = new AttackSummonRandomComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the maximum summons.
        /// </summary>
        public int MaxSummons
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Reads tokens until the first EndObject and assigns only "MaxSummons" (exact case). When
        /// that property is missing, MaxSummons stays 0.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String s = jsonReader.Value as String;

                    #region Attack Summon Random

                    if (s.Equals("MaxSummons"))
                    {
                        // ReadAsInt32 gives a nullable int, so a JSON null makes .Value throw
                        // InvalidOperationException.
                        MaxSummons = jsonReader.ReadAsInt32().Value;
                    }
                    #endregion
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Leaves the reader on this object's closing brace for the caller.
                    return;
                }
            }
        }

        #region AttackBaseComponent Property Redirects

        /// <summary>
        /// Every property in this region, including the keyword and status effect lists, returns
        /// what m_attackBaseComponent reports at the moment of the call. None of them stores a
        /// value of its own.
        /// </summary>
        public List<KeywordGameData> Keywords { get { return m_attackBaseComponent.Keywords; } }
        public List<Guid> KeywordsIDs { get { return m_attackBaseComponent.KeywordsIDs; } }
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
        public List<KeywordGameData> StatusEffectKeywords { get { return m_attackBaseComponent.StatusEffectKeywords; } }
        public List<Guid> StatusEffectKeywordsIDs { get { return m_attackBaseComponent.StatusEffectKeywordsIDs; } }
        public List<StatusEffectGameData> StatusEffects { get { return m_attackBaseComponent.StatusEffects; } }
        public List<Guid> StatusEffectsIDs { get { return m_attackBaseComponent.StatusEffectsIDs; } }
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
            // Each forwarding getter above reads the field set here. An "as" cast that fails
            // leaves it null, and the getters then throw NullReferenceException.
            m_attackBaseComponent = gameDataObject.GetComponent(typeof(AttackBaseComponent)) as AttackBaseComponent;
        }
    }
}
