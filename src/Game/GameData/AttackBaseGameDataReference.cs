using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AttackBaseGameDataReference : GameDataReference
    {
        AttackBaseGameData m_data = null;

        public AttackBaseGameDataReference() : base() { }

        public override System.Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public AttackBaseGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();

                return m_data;
            }
        }

        public static implicit operator AttackBaseGameData(AttackBaseGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackBaseGameData;
            if (m_data == null)
            {
                m_data = AttackBaseGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public AttackBaseComponent AttackBaseComponent { get { if (m_data != null) return m_data.AttackBaseComponent; else { AssignReference(); return m_data.AttackBaseComponent; } } }

        /// <summary>
        /// Any keywords associated with this attack
        /// </summary>
        public List<KeywordGameData> Keywords { get { return AttackBaseComponent.Keywords; } }

        /// <summary>
        /// The distance the attack can reach
        /// </summary>
        public float AttackDistance { get { return AttackBaseComponent.AttackDistance; } }

        /// <summary>
        /// The minimum required distance this attack can be activated from the target
        /// </summary>
        public float MinAttackDistance { get { return AttackBaseComponent.MinAttackDistance; } }

        /// <summary>
        /// The attack variation this attack uses
        /// </summary>
        public AttackVariationGameData AttackVariation { get { return AttackBaseComponent.AttackVariation; } }

        /// <summary>
        /// The attack variation this attack uses
        /// </summary>
        public System.Guid AttackVariationID { get { return AttackBaseComponent.AttackVariationID; } }

        /// <summary>
        /// If this flag is set, this attack will use the parent equippable hand, when playing animations and doing auto skill combat
        /// </summary>
        public bool UseParentEquippableHand { get { return AttackBaseComponent.UseParentEquippableHand; } }

        /// <summary>
        /// The speed at which the attack action is performed
        /// NOTE: Only used when cast speed is enabled
        /// </summary>
        public CastSpeedGameData CastSpeed { get { return AttackBaseComponent.CastSpeed; } }

        /// <summary>
        /// The ID of the cast speed this attack uses
        /// </summary>
        public Guid CastSpeedID { get { return AttackBaseComponent.CastSpeedID; } }

        /// <summary>
        /// The recovery time this attack uses
        /// </summary>
        public RecoveryTimeGameData RecoveryTime { get { return AttackBaseComponent.RecoveryTime; } }

        /// <summary>
        /// The ID of the recovery time this attack uses
        /// </summary>
        public Guid RecoveryTimeID { get { return AttackBaseComponent.RecoveryTimeID; } }

        /// <summary>
        /// This will be used instead of the standard tactical type for this attack
        /// NOTE: Damage will still use the attack's type, since this only affects the Combat Manager's Rhythm Combat system
        /// </summary>
        public TacticalActionType OverrideTacticalActionType { get { return AttackBaseComponent.OverrideTacticalActionType; } }

        /// <summary>
        /// The amount of time from cast to impact, in seconds
        /// NOTE: This value doesnt need to take the cast or attack time, as that will be calculated when cast speed is invoked
        ///       It is an absolute value that takes place between the cast completion and impact
        /// </summary>
        public float ImpactDelay { get { return AttackBaseComponent.ImpactDelay; } }

        /// <summary>
        /// The target that this attack will use, when the element is forced to use the main target
        /// </summary>
        public AttackForcedTarget ForcedTarget { get { return AttackBaseComponent.ForcedTarget; } }

        /// <summary>
        /// The target type of what units will be affected by this attack
        /// </summary>
        public TargetType AffectedTargetType { get { return AttackBaseComponent.AffectedTargetType; } }

        /// <summary>
        /// This conditional is evaluated on the target that is receiving the effect(s) of this attack
        /// </summary>
        public PrerequisiteData AffectedTargetConditional { get { return AttackBaseComponent.AffectedTargetConditional; } }

        /// <summary>
        /// Describes the effect target life state for this attack.
        /// </summary>
        public DeathState AffectedTargetDeathState { get { return AttackBaseComponent.AffectedTargetDeathState; } }

        /// <summary>
        /// Temporarily overrides hostility type during this attack.
        /// </summary>
        public HostilityType HostilityOverride { get { return AttackBaseComponent.HostilityOverride; } }

        /// <summary>
        /// The distance that the hit subjects will be moved when hit
        /// </summary>
        public float PushDistance { get { return AttackBaseComponent.PushDistance; } }

        /// <summary>
        /// Tells this unit to face its target while performing this attack
        /// </summary>
        public bool FaceTarget { get { return AttackBaseComponent.FaceTarget; } }

        /// <summary>
        /// The accuracy bonus that will adjust the context accuracy when this attack hits a target
        /// </summary>
        public float AccuracyBonus { get { return AttackBaseComponent.AccuracyBonus; } }

        /// <summary>
        /// The armor penetration rating for this attack
        /// </summary>
        public float PenetrationRating { get { return AttackBaseComponent.PenetrationRating; } }

        /// <summary>
        /// The damage data for this attack
        /// </summary>
        public DamageData DamageData { get { return AttackBaseComponent.DamageData; } }

        /// <summary>
        /// Whether this attack requires a hit object
        /// </summary>
        public bool RequiresHitObject { get { return AttackBaseComponent.RequiresHitObject; } }

        /// <summary>
        /// The Status Effect Keywords that this attack provides when this attack hits a target
        /// </summary>
        public List<KeywordGameData> StatusEffectKeywords { get { return AttackBaseComponent.StatusEffectKeywords; } }

        /// <summary>
        /// The Status Effects that this attack provides when this attack hits a target
        /// </summary>
        public List<StatusEffectGameData> StatusEffects { get { return AttackBaseComponent.StatusEffects; } }

        /// <summary>
        /// If this attack has many status effects, this will tell the attack to randomly choose one and only one to perform
        /// </summary>
        public bool RandomizeStatusEffect { get { return AttackBaseComponent.RandomizeStatusEffect; } }

        /// <summary>
        /// Whether this attack can graze
        /// </summary>
        public bool CanGraze { get { return AttackBaseComponent.CanGraze; } }

        /// <summary>
        /// Whether this attack can critically hit
        /// </summary>
        public bool CanCrit { get { return AttackBaseComponent.CanCrit; } }

        /// <summary>
        /// The type of defense this attack uses to prevent damage from occuring
        /// </summary>
        public DefenseType DefendedBy { get { return AttackBaseComponent.DefendedBy; } }

        /// <summary>
        /// The type of defense this attack's status effects use to prevent the aliement from being attached when the target is hit
        /// </summary>
        public DefenseType AfflictionsDefendedBy { get { return AttackBaseComponent.AfflictionsDefendedBy; } }

        /// <summary>
        /// Mult for getting the modified chance to apply negative afflictions when the attack lands successfully
        /// </summary>
        public AfflictionModifier AfflictionApplicationModifier { get { return AttackBaseComponent.AfflictionApplicationModifier; } }

        /// <summary>
        /// The substitute visual effect that will be used on hit, instead of the standard one.
        /// </summary>
        public string SubstituteHitVisualEffect { get { return AttackBaseComponent.SubstituteHitVisualEffect; } }

        /// <summary>
        /// The visual effects this attack needs to play for the attacker and/or target
        /// </summary>
        public AttackBaseVisualEffect[] VisualEffects { get { return AttackBaseComponent.VisualEffects; } }

        /// <summary>
        /// This attack will be performed as a consequence of causing this attack's damage
        /// </summary>
        public AttackBaseGameData AttackOnImpact { get { return AttackBaseComponent.AttackOnImpact; } }

        /// <summary>
        /// This attack will be performed as a consequence of causing this attack's damage
        /// </summary>
        public Guid AttackOnImpactID { get { return AttackBaseComponent.AttackOnImpactID; } }

        /// <summary>
        /// This extra attack will be tied to this attack, and will trigger every time this attack is performed
        /// NOTE: The extra attack component will be required and must be setup to do this'
        /// </summary>
        public AttackBaseGameData ExtraAttack { get { return AttackBaseComponent.ExtraAttack; } }

        /// <summary>
        /// This extra attack will be tied to this attack, and will trigger every time this attack is performed
        /// NOTE: The extra attack component will be required and must be setup to do this'
        /// </summary>
        public Guid ExtraAttackID { get { return AttackBaseComponent.ExtraAttackID; } }

        /// <summary>
        /// The bone that the launch effect should be spawned
        /// NOTE: If the source should be from the main object, set this to "None"
        /// </summary>
        public EffectAttachType LaunchBone { get { return AttackBaseComponent.LaunchBone; } }

        /// <summary>
        /// The bone that the hit effect should be spawned on
        /// NOTE: If the effect is to be spawned at the target's feet, set this to "None"
        /// </summary>
        public EffectAttachType HitBone { get { return AttackBaseComponent.HitBone; } }

        /// <summary>
        /// How long the screenshake lasts when the attack hits
        /// </summary>
        public ScreenShakeType OnHitShakeDuration { get { return AttackBaseComponent.OnHitShakeDuration; } }

        /// <summary>
        /// How intense the screenshake is when the attack hits
        /// </summary>
        public ScreenShakeType OnHitShakeStrength { get { return AttackBaseComponent.OnHitShakeStrength; } }

        /// <summary>
        /// A reference to a noise level that is to be used when this attack is performed
        /// </summary>
        public NoiseLevelGameData NoiseLevel { get { return AttackBaseComponent.NoiseLevel; } }

        /// <summary>
        /// A reference ID to a noise level that is to be used when this attack is performed
        /// </summary>
        public Guid NoiseLevelID { get { return AttackBaseComponent.NoiseLevelID; } }

        /// <summary>
        /// If this flag is active, then all characters have the potential to react to this attack regardless of stealth state so long as they are in noise range.
        /// </summary>
        public bool AllReactNoise { get { return AttackBaseComponent.AllReactNoise; } }

        /// <summary>
        /// This parameter is used to determine if the target's current action should be interrupted when their state matches this parameter
        /// </summary>
        public HitType InterruptsOn { get { return AttackBaseComponent.InterruptsOn; } }

        /// <summary>
        /// The method by which this attack will try to interrupt a target.
        /// </summary>
        public HitReactType InterruptType { get { return AttackBaseComponent.InterruptType; } }

        /// <summary>
        /// The angle from the forward direction that the target can be in and still be hit by this attack, used only by certain attack types
        /// </summary>
        public float TargetAngle { get { return AttackBaseComponent.TargetAngle; } }

        /// <summary>
        /// This attack can only hit each unit that it activates for one time and then it will be removed
        /// </summary>
        public bool ApplyOnceOnly { get { return AttackBaseComponent.ApplyOnceOnly; } }

        /// <summary>
        /// This indicates that if we're using destructible cover, the attack effect will pass through cover that's in the way.
        /// </summary>
        public bool PathsToTarget { get { return AttackBaseComponent.PathsToTarget; } }

        /// <summary>
        /// When active, this attack will be hidden from the combat log (such as for 0 damage attacks that will just spam the log, but still want to show targeting)
        /// </summary>
        public bool HideFromCombatLog { get { return AttackBaseComponent.HideFromCombatLog; } }

        /// <summary>
        /// If this attack is an attack for the purpose of appearing on the item's tooltip (this is just so that the damage doesnt appear twice for items that have secondary effect attacks that do damage)
        /// </summary>
        public bool AdditionalAttackOnTooltip { get { return AttackBaseComponent.AdditionalAttackOnTooltip; } }

        /// <summary>
        /// When active, this attack will do all the normal effects, but not apply any damage to the target
        /// </summary>
        public bool DoesNotApplyDamage { get { return AttackBaseComponent.DoesNotApplyDamage; } }

        /// <summary>
        /// Whether or not this attack should be treated as a weapon
        /// </summary>
        public bool TreatAsWeapon { get { return AttackBaseComponent.TreatAsWeapon; } }

        /// <summary>
        /// Data for the attack bounce mechanic
        /// </summary>
        public BounceAttackData BounceData { get { return AttackBaseComponent.BounceData; } }

        /// <summary>
        /// The conditional that this ability will check to determine if the effect(s) of this ability go off or not
        /// </summary>
        public PrerequisiteData AttackValidityConditional { get { return AttackBaseComponent.AttackValidityConditional; } }

        /// <summary>
        /// List of <see cref="GameDataReference.DataTypes"/> for all objects of type <see cref="AttackBaseGameData"/>
        /// </summary>
        static System.Guid[] s_dataTypeIDs = new System.Guid[] {
            new System.Guid("78969bd4-db6f-4684-8cb5-c55f8758c36f"),
            new System.Guid("415f1393-b3fb-4d3b-84bd-fbba593d607e"),
            new System.Guid("d6326a25-b739-41a5-89a5-61d86b726818"),
            new System.Guid("84332dc5-cf4d-4e44-8641-4837c5795043"),
            new System.Guid("464913a1-dea9-4cd1-b431-044d9c53e772"),
            new System.Guid("1d7bfda0-6a63-4659-b117-a3bdd2ee656a"),
            new System.Guid("4bf636a3-9ee8-44f6-b1ae-5fc664419bef"),
            new System.Guid("50f126b7-2fd5-41a9-a357-2bef574dada5"),
            new System.Guid("f895abaa-3ddf-4075-b6b3-0fbefdd6e5ec"),
            new System.Guid("b0e1f51f-b146-42bf-bba4-b9c7b58e1571"),
            new System.Guid("74b69548-1ef2-46c1-a551-2d988c006eb3"),
            new System.Guid("0dc6d0c3-fd70-41f0-a556-d2e45ea2e06c"),
            new System.Guid("e09ac534-b618-40e6-9cf1-9f3d145e2927"),
            new System.Guid("264e4564-e23c-468c-982c-d0a0962dbf2b"),
            new System.Guid("3a5027b5-a8e7-40b6-8366-de4c97c9ba14"),
            new System.Guid("582b0240-3cb5-4b48-9a12-9dbb81bcf1f2"),
            new System.Guid("8d62b7eb-ecbe-4289-ae66-a271e6db496d"),
            new System.Guid("d503a3c1-1848-4305-9315-6be18aa6caf4"),
            new System.Guid("1f464e63-6f1a-4c61-9690-1bb097a59c73"),
            new System.Guid("e0fa32c0-c4a9-4a27-91f5-111c3a88319f"),
        };
    }
}
