/*
 * Holds the settings of a pulsed area attack, which Parse reads from JSON: duration, pulse
 * interval, per-pulse targeting, pulse and linger visual effects, linger attachment, and a scale
 * flag. Area settings are forwarded to the object's AttackAOEComponent and general attack settings
 * to its AttackBaseComponent. Both references are filled by UpdateRequiredComponents, which must
 * run before any forwarding getter is read, since a null reference makes that getter throw. A
 * shared Empty instance is created on first access.
 */
namespace Game.GameData
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Onyx;
	
	public class AttackPulsedAOEComponent : GameDataComponent
	{
		public AttackPulsedAOEComponent()
		{
		}
	
		private static AttackPulsedAOEComponent s_empty;
		public static AttackPulsedAOEComponent Empty
		{
			get
			{
				// The first read creates the instance and runs InitEmptyComponent on it; later
				// reads return that same object.
				if (s_empty == null)
				{
					s_empty = new AttackPulsedAOEComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
	
		/// <summary>
		/// These are set only by Parse; absent properties keep their defaults (0f, false, null
		/// strings, enum zero values).
		/// </summary>
		public float Duration { get; private set; }
		public float PulseIntervalRate { get; private set; }
		public bool OneValidTargetPerPulse { get; private set; }
		public string PulsedVisualEffect { get; private set; }
		public string LingerVisualEffect { get; private set; }
		public EffectAttachMode LingerEffectAttachMode { get; private set; }
		public EffectAttachType LingerEffectAttachPoint { get; private set; }
		public bool Scale { get; private set; }
	
		/// <summary>
		/// Loops from the reader's current token until the first EndObject; names match
		/// case-sensitively, and unknown names assign nothing.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string sProperty = jsonReader.Value as string;
					if (sProperty.Equals("Duration"))
					{
						// The decimal read is narrowed to float, so 4.0 becomes 4f; a JSON null
						// makes the cast throw.
						Duration = (float)jsonReader.ReadAsDecimal();
					}
					else if (sProperty.Equals("PulseIntervalRate"))
					{
						// Narrowed to float in the same way as Duration.
						PulseIntervalRate = (float)jsonReader.ReadAsDecimal();
					}
					else if (sProperty.Equals("OneValidTargetPerPulse"))
					{
						// bool.Parse takes "true" or "false" in any letter case and throws on
						// other text or null.
						OneValidTargetPerPulse = bool.Parse(jsonReader.ReadAsString());
					}
					else if (sProperty.Equals("PulsedVisualEffect"))
					{
						// Stored as read; a JSON null leaves the string null.
						PulsedVisualEffect = jsonReader.ReadAsString();
					}
					else if (sProperty.Equals("LingerVisualEffect"))
					{
						LingerVisualEffect = jsonReader.ReadAsString();
					}
					else if (sProperty.Equals("LingerEffectAttachMode"))
					{
						// Enum.Parse throws ArgumentException when the text names no member;
						// numeric text is taken as the underlying value.
						LingerEffectAttachMode = (EffectAttachMode)System.Enum.Parse(typeof(EffectAttachMode), jsonReader.ReadAsString());
					}
					else if (sProperty.Equals("LingerEffectAttachPoint"))
					{
						// Parsed as EffectAttachType, a different enum from LingerEffectAttachMode
						// above, under the same Enum.Parse rules.
						LingerEffectAttachPoint = (EffectAttachType)System.Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString());
					}
					else if (sProperty.Equals("Scale"))
					{
						// Same bool parsing rules as OneValidTargetPerPulse.
						Scale = bool.Parse(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Returning here leaves the reader on this object's EndObject for the caller.
					return;
				}
			}
		}
	
		/// <summary>
		/// Set by UpdateRequiredComponents from the object's AttackAOEComponent; if it is null
		/// before that call or because there is none, these eight getters throw.
		/// </summary>
		private AttackAOEComponent m_attackAOEComponent;
		public BlastSize BlastSize { get { return m_attackAOEComponent.BlastSize; } }
		public float BlastRadiusOverride { get { return m_attackAOEComponent.BlastRadiusOverride; } }
		public float DamageAngle { get { return m_attackAOEComponent.DamageAngle; } }
		public bool ExcludePrimaryTarget { get { return m_attackAOEComponent.ExcludePrimaryTarget; } }
		public bool IgnoreParentTarget { get { return m_attackAOEComponent.IgnoreParentTarget; } }
		public bool ExcludeSelf { get { return m_attackAOEComponent.ExcludeSelf; } }
		public float BlastPhysicsForce { get { return m_attackAOEComponent.BlastPhysicsForce; } }
		public bool PushFromCaster { get { return m_attackAOEComponent.PushFromCaster; } }
	
		/// <summary>
		/// Same lifecycle, but for the AttackBaseComponent; the forwarding getters below read
		/// through it at call time.
		/// </summary>
		private AttackBaseComponent m_attackBaseComponent;
		public List<KeywordGameData> Keywords { get; private set; }
		public List<Guid> KeywordsIDs { get; private set; }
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
	
		/// <summary>
		/// The two lookups are independent: each as-cast leaves its field null when its component
		/// is absent, and the other field is still set.
		/// </summary>
		public override void UpdateRequiredComponents(GameDataObject gameDataObject) 
		{
			m_attackAOEComponent = gameDataObject.GetComponent(typeof(AttackAOEComponent)) as AttackAOEComponent;
			m_attackBaseComponent = gameDataObject.GetComponent(typeof(AttackBaseComponent)) as AttackBaseComponent;
		}
	}
}
