/*
 * The settings every attack shares, read from the attack's game data: its range, speed and
 * recovery, whom it may target, how it rolls (defense, accuracy, penetration, graze and crit), its
 * damage, the status effects it applies and the attacks it chains to, its visual effects, noise and
 * interrupts. Parse reads the component's JSON object; UpdateReferences resolves the IDs it names.
 */
namespace Game.GameData
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Onyx;

    /// <summary>
    /// Holds one attack's settings in pairs of IDs and the game data they name: Parse fills the ID
    /// properties and plain values from JSON, and UpdateReferences must run after it to turn those
    /// IDs into objects. Every setter is private, so these two methods and InitEmptyComponent are
    /// the only writers.
    /// </summary>
    public class AttackBaseComponent : GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty; it stays null until Empty is first read.
        /// </summary>
        private static AttackBaseComponent s_empty;

        /// <summary>
        /// One shared instance built on first read and reused for every later read. Callers receive
        /// the same object, so its lists are shared and must not be changed.
        /// </summary>
        public static AttackBaseComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackBaseComponent();
                    // Without this step the shared instance's lists and nested data would still be
                    // null.
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Filled only by UpdateReferences from KeywordsIDs; until then it holds either null or the
        /// empty list from InitEmptyComponent.
        /// </summary>
        public List<KeywordGameData> Keywords { get; private set; }
        /// <summary>
        /// Set by Parse and read by UpdateReferences; it stays null when the JSON has no
        /// KeywordsIDs, which ResolveList turns into an empty list.
        /// </summary>
        public List<Guid> KeywordsIDs { get; private set; }
        public float AttackDistance { get; private set; }
        public float MinAttackDistance { get; private set; }
        /// <summary>
        /// Resolved from AttackVariationID; UpdateReferences never leaves it null and falls back to
        /// AttackVariationGameData.Empty.
        /// </summary>
        public AttackVariationGameData AttackVariation { get; private set; }
        public Guid AttackVariationID { get; private set; }
        public bool UseParentEquippableHand { get; private set; }
        public CastSpeedGameData CastSpeed { get; private set; }
        public Guid CastSpeedID { get; private set; }
        public RecoveryTimeGameData RecoveryTime { get; private set; }
        public Guid RecoveryTimeID { get; private set; }
        public TacticalActionType OverrideTacticalActionType { get; private set; }
        public float ImpactDelay { get; private set; }
        public AttackForcedTarget ForcedTarget { get; private set; }
        public TargetType AffectedTargetType { get; private set; }
        public PrerequisiteData AffectedTargetConditional { get; private set; }
        public DeathState AffectedTargetDeathState { get; private set; }
        public HostilityType HostilityOverride { get; private set; }
        public float PushDistance { get; private set; }
        public bool FaceTarget { get; private set; }
        public float AccuracyBonus { get; private set; }
        public float PenetrationRating { get; private set; }
        public DamageData DamageData { get; private set; }
        public bool RequiresHitObject { get; private set; }
        public List<KeywordGameData> StatusEffectKeywords { get; private set; }
        public List<Guid> StatusEffectKeywordsIDs { get; private set; }
        public List<StatusEffectGameData> StatusEffects { get; private set; }
        public List<Guid> StatusEffectsIDs { get; private set; }
        public bool RandomizeStatusEffect { get; private set; }
        public bool CanGraze { get; private set; }
        public bool CanCrit { get; private set; }
        public DefenseType DefendedBy { get; private set; }
        public DefenseType AfflictionsDefendedBy { get; private set; }
        public AfflictionModifier AfflictionApplicationModifier { get; private set; }
        public string SubstituteHitVisualEffect { get; private set; }
        public AttackBaseVisualEffect[] VisualEffects { get; private set; }
        /// <summary>
        /// Unlike the other single references, this one and ExtraAttack become null in
        /// UpdateReferences when their ID does not resolve to an AttackBaseGameData, so readers
        /// must check them for null.
        /// </summary>
        public AttackBaseGameData AttackOnImpact { get; private set; }
        public Guid AttackOnImpactID { get; private set; }
        public AttackBaseGameData ExtraAttack { get; private set; }
        public Guid ExtraAttackID { get; private set; }
        public EffectAttachType LaunchBone { get; private set; }
        public EffectAttachType HitBone { get; private set; }
        /// <summary>
        /// Duration and strength both use ScreenShakeType, and each is parsed from its own JSON
        /// property.
        /// </summary>
        public ScreenShakeType OnHitShakeDuration { get; private set; }
        public ScreenShakeType OnHitShakeStrength { get; private set; }
        public NoiseLevelGameData NoiseLevel { get; private set; }
        public Guid NoiseLevelID { get; private set; }
        public bool AllReactNoise { get; private set; }
        public HitType InterruptsOn { get; private set; }
        public HitReactType InterruptType { get; private set; }
        public float TargetAngle { get; private set; }
        public bool ApplyOnceOnly { get; private set; }
        public bool PathsToTarget { get; private set; }
        public bool HideFromCombatLog { get; private set; }
        public bool AdditionalAttackOnTooltip { get; private set; }
        public bool DoesNotApplyDamage { get; private set; }
        public bool TreatAsWeapon { get; private set; }
        public BounceAttackData BounceData { get; private set; }
        public PrerequisiteData AttackValidityConditional { get; private set; }

        /// <summary>
        /// Gives every list an empty instance and every single reference its type's shared Empty
        /// object, so an empty component can be read without null checks. The ID properties,
        /// numbers, flags and enums keep their defaults: null lists, Guid.Empty, zero, false and
        /// each enum's zero value.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            Keywords = new List<KeywordGameData>();
            AttackVariation = AttackVariationGameData.Empty;
            CastSpeed = CastSpeedGameData.Empty;
            RecoveryTime = RecoveryTimeGameData.Empty;
            AffectedTargetConditional = new PrerequisiteData();
            DamageData = new DamageData();
            StatusEffectKeywords = new List<KeywordGameData>();
            StatusEffects = new List<StatusEffectGameData>();
            VisualEffects = new AttackBaseVisualEffect[0];
            NoiseLevel = NoiseLevelGameData.Empty;
            BounceData = new BounceAttackData();
            AttackValidityConditional = new PrerequisiteData();
        }

        /// <summary>
        /// Reads only the ID properties that Parse set, so it must be called after Parse, and it
        /// replaces every list with a new one. CastSpeed, RecoveryTime, NoiseLevel and
        /// AttackVariation fall back to their Empty objects when a lookup gives null or another
        /// type. Example: if CastSpeedID names a RecoveryTimeGameData, the "as" cast yields null
        /// and CastSpeed becomes CastSpeedGameData.Empty.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A null KeywordsIDs gives an empty list here rather than null, because ResolveList
            // handles that case.
            Keywords = ResolveList<KeywordGameData>(gameDataManager, KeywordsIDs);
            AttackVariation = gameDataManager.GetGameDataObject(AttackVariationID) as AttackVariationGameData ?? AttackVariationGameData.Empty;
            CastSpeed = gameDataManager.GetGameDataObject(CastSpeedID) as CastSpeedGameData ?? CastSpeedGameData.Empty;
            RecoveryTime = gameDataManager.GetGameDataObject(RecoveryTimeID) as RecoveryTimeGameData ?? RecoveryTimeGameData.Empty;
            StatusEffectKeywords = ResolveList<KeywordGameData>(gameDataManager, StatusEffectKeywordsIDs);
            StatusEffects = ResolveList<StatusEffectGameData>(gameDataManager, StatusEffectsIDs);
            // The "?? null" adds nothing, so a missing or mistyped target simply leaves
            // AttackOnImpact null.
            AttackOnImpact = gameDataManager.GetGameDataObject(AttackOnImpactID) as AttackBaseGameData ?? null;
            ExtraAttack = gameDataManager.GetGameDataObject(ExtraAttackID) as AttackBaseGameData ?? null;
            NoiseLevel = gameDataManager.GetGameDataObject(NoiseLevelID) as NoiseLevelGameData ?? NoiseLevelGameData.Empty;
        }

        /// <summary>
        /// Builds a fresh list in the order of the IDs. It skips Guid.Empty without a lookup and
        /// drops any ID whose object is missing or not a T. Duplicates are kept. Example: IDs [A,
        /// Guid.Empty, B, A], with A a T and B another type, gives [a, a].
        /// </summary>
        private static List<T> ResolveList<T>(IGameDataProvider gameDataManager, List<Guid> ids) where T : GameDataObject
        {
            List<T> result = new List<T>();
            // Always returns a list, never null, so callers can iterate without a check.
            if (ids == null) return result;
            for (int i = 0; i < ids.Count; i++)
            {
                T data = ids[i] != Guid.Empty ? gameDataManager.GetGameDataObject(ids[i]) as T : null;
                if (data != null) result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// Reads tokens until the first EndObject that this loop sees and treats it as the end of
        /// the component's object. A property name it does not know is passed over, and the value
        /// that follows is read as an ordinary token on the next pass. When a name appears twice,
        /// the later value overwrites the earlier one. Properties absent from the JSON keep
        /// whatever they held before the call.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // string.Equals here is ordinal and case-sensitive, so a JSON name must match
                    // exactly; for example, "attackDistance" would be ignored.
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("KeywordsIDs"))
                    {
                        // ParseGuidArray reads the array that follows the name, so the reader
                        // moves past the whole array before the loop continues.
                        KeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("AttackDistance"))
                    {
                        // ReadAsDecimal gives a nullable decimal, and .Value throws
                        // InvalidOperationException when the JSON value is null. The cast to float
                        // can round decimals that float cannot hold exactly.
                        AttackDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("MinAttackDistance"))
                    {
                        MinAttackDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("AttackVariationID"))
                    {
                        // The Guid constructor throws ArgumentNullException for a JSON null and
                        // FormatException for malformed text, so one bad ID aborts the whole
                        // parse.
                        AttackVariationID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("UseParentEquippableHand"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case, trimming
                        // whitespace, and throws FormatException on anything else, including null.
                        UseParentEquippableHand = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("CastSpeedID"))
                    {
                        CastSpeedID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("RecoveryTimeID"))
                    {
                        RecoveryTimeID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("OverrideTacticalActionType"))
                    {
                        // Enum.Parse is case-sensitive by default. It throws ArgumentException for
                        // a name the enum does not define and also accepts a numeric string as a
                        // member's value.
                        OverrideTacticalActionType = (TacticalActionType)Enum.Parse(typeof(TacticalActionType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ImpactDelay"))
                    {
                        ImpactDelay = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("ForcedTarget"))
                    {
                        ForcedTarget = (AttackForcedTarget)Enum.Parse(typeof(AttackForcedTarget), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AffectedTargetType"))
                    {
                        AffectedTargetType = (TargetType)Enum.Parse(typeof(TargetType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AffectedTargetConditional"))
                    {
                        // A new instance replaces the one from InitEmptyComponent or an earlier
                        // occurrence, and GameDataStructure.Parse then fills it from the nested
                        // object. That call has to consume the object's closing brace, or this
                        // loop would stop at it.
                        AffectedTargetConditional = new PrerequisiteData();
                        GameDataStructure.Parse(jsonReader, AffectedTargetConditional);
                    }
                    else if (propertyName.Equals("AffectedTargetDeathState"))
                    {
                        AffectedTargetDeathState = (DeathState)Enum.Parse(typeof(DeathState), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HostilityOverride"))
                    {
                        HostilityOverride = (HostilityType)Enum.Parse(typeof(HostilityType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("PushDistance"))
                    {
                        PushDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("FaceTarget"))
                    {
                        FaceTarget = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AccuracyBonus"))
                    {
                        AccuracyBonus = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("PenetrationRating"))
                    {
                        PenetrationRating = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("DamageData"))
                    {
                        // A new instance is created here for the same reason as
                        // AffectedTargetConditional, so values from an earlier DamageData are not
                        // merged into the new one.
                        DamageData = new DamageData();
                        GameDataStructure.Parse(jsonReader, DamageData);
                    }
                    else if (propertyName.Equals("RequiresHitObject"))
                    {
                        RequiresHitObject = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("StatusEffectKeywordsIDs"))
                    {
                        StatusEffectKeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("StatusEffectsIDs"))
                    {
                        StatusEffectsIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("RandomizeStatusEffect"))
                    {
                        RandomizeStatusEffect = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("CanGraze"))
                    {
                        CanGraze = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("CanCrit"))
                    {
                        CanCrit = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DefendedBy"))
                    {
                        DefendedBy = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AfflictionsDefendedBy"))
                    {
                        AfflictionsDefendedBy = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AfflictionApplicationModifier"))
                    {
                        AfflictionApplicationModifier = (AfflictionModifier)Enum.Parse(typeof(AfflictionModifier), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SubstituteHitVisualEffect"))
                    {
                        // ReadAsString gives null for a JSON null, so this string can be null as
                        // well as empty.
                        SubstituteHitVisualEffect = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("VisualEffects"))
                    {
                        // Replaces the empty array from InitEmptyComponent with the elements
                        // parsed from the JSON array.
                        VisualEffects = GameDataObject.ParseArray<AttackBaseVisualEffect>(jsonReader);
                    }
                    else if (propertyName.Equals("AttackOnImpactID"))
                    {
                        // Only the ID is stored here; the attack it names is looked up in
                        // UpdateReferences.
                        AttackOnImpactID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ExtraAttackID"))
                    {
                        ExtraAttackID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("LaunchBone"))
                    {
                        LaunchBone = (EffectAttachType)Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HitBone"))
                    {
                        HitBone = (EffectAttachType)Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("OnHitShakeDuration"))
                    {
                        OnHitShakeDuration = (ScreenShakeType)Enum.Parse(typeof(ScreenShakeType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("OnHitShakeStrength"))
                    {
                        OnHitShakeStrength = (ScreenShakeType)Enum.Parse(typeof(ScreenShakeType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("NoiseLevelID"))
                    {
                        NoiseLevelID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AllReactNoise"))
                    {
                        AllReactNoise = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("InterruptsOn"))
                    {
                        InterruptsOn = (HitType)Enum.Parse(typeof(HitType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("InterruptType"))
                    {
                        InterruptType = (HitReactType)Enum.Parse(typeof(HitReactType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("TargetAngle"))
                    {
                        TargetAngle = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("ApplyOnceOnly"))
                    {
                        ApplyOnceOnly = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("PathsToTarget"))
                    {
                        PathsToTarget = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HideFromCombatLog"))
                    {
                        HideFromCombatLog = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AdditionalAttackOnTooltip"))
                    {
                        AdditionalAttackOnTooltip = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DoesNotApplyDamage"))
                    {
                        DoesNotApplyDamage = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("TreatAsWeapon"))
                    {
                        TreatAsWeapon = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("BounceData"))
                    {
                        // This is rebuilt on each occurrence, like the other nested structures, so
                        // earlier values are not mixed in.
                        BounceData = new BounceAttackData();
                        GameDataStructure.Parse(jsonReader, BounceData);
                    }
                    else if (propertyName.Equals("AttackValidityConditional"))
                    {
                        AttackValidityConditional = new PrerequisiteData();
                        GameDataStructure.Parse(jsonReader, AttackValidityConditional);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returning here leaves the reader on the component's closing brace, which the
                    // caller continues from.
                    return;
                }
            }
        }
    }
}
