/*
 * Gives game code one ability's data, taking nearly every field from a GenericAbilityComponent
 * that AssignComponentLinks looks up and that falls back to a shared empty component when none is
 * found. Derived flags such as IsSpell and MakeNoise combine those fields with class data and
 * keywords. The Adjust methods find the power-level delta against the first level of the
 * UpgradedFrom chain and pass it to the ability's own scaling or to the global ability settings.
 * GetTooltipContentHelper, GetString and GetStatBlockHelper all build text through GetIntroBlock
 * and then GetEffectsString, and subclasses extend that text through virtual hooks.
 * AssignComponentLinks must run before any pass-through property is read.
 */
using Game.UI;
using OEIFormats.FlowCharts;
using Onyx;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Game.GameData
{
  /// <summary>
  /// Holds almost no state of its own: apart from the cached sprite key, every value is read
  /// through the linked component. The many interfaces all read that shared data.
  /// </summary>
  public class GenericAbilityGameData :
    ProgressionUnlockableGameData,
    IStatusEffectContextDataSource,
    IStatusEffectContextSource,
    IKeywordSource,
    IStatusEffectOriginLite,
    IAbilityTooltipContentLive,
    IAbilityTooltipContent,
    IInspectable,
    IDisplayName,
    IIcon
  {
    //STATIC DATA

    public new const string DataTypeID = "07e64617-1712-4cc0-b72a-d513a5dbcfae";
    /// <summary>
    /// Declared with new, so it hides the base class constant of the same name when reached through
    /// this type.
    /// </summary>
    public new const string BundleName = "abilities";
    static GenericAbilityGameData s_empty;
    /// <summary>
    /// Created the first time it is read and set up with InitEmptyGameDataObject. Every later read
    /// returns that same instance.
    /// </summary>
    public static GenericAbilityGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new GenericAbilityGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }

    /// <summary>
    /// Starts empty so that GetSpriteIcon resolves the key on its first call and reuses it after
    /// that.
    /// </summary>
    SpriteKey m_spriteIcon = SpriteKey.Empty;

    /// <summary>
    /// Stays null until AssignComponentLinks runs. Reading any pass-through property below before
    /// then dereferences null and throws a NullReferenceException.
    /// </summary>
    public GenericAbilityComponent GenericAbilityComponent { get; private set; }

    /// <summary>
    /// Holds only the keywords set on the ability itself. GetKeywords and HasKeyword also search
    /// the status effects and the attack.
    /// </summary>
    public List<KeywordGameData> Keywords
    {
      get
      {
        return GenericAbilityComponent.Keywords;
      }
    }

    public int DisplayName
    {
      get
      {
        return GenericAbilityComponent.DisplayName;
      }
    }

    public string GetDisplayName()
    {
      return GenericAbilityComponent.GetDisplayName();
    }

    public string GetDisplayName(Gender gender)
    {
      return GenericAbilityComponent.GetDisplayName(gender);
    }

    /// <summary>
    /// GetFullDescription treats a negative value as having no description at all.
    /// </summary>
    public int Description
    {
      get
      {
        return GenericAbilityComponent.Description;
      }
    }

    public string GetDescription()
    {
      return GenericAbilityComponent.GetDescription();
    }

    public string GetDescription(Gender gender)
    {
      return GenericAbilityComponent.GetDescription(gender);
    }

    /// <summary>
    /// GetFullDescription uses this text in place of Description only while tactical mode is on and
    /// this value is non-negative.
    /// </summary>
    public int DescriptionTactical
    {
      get
      {
        return GenericAbilityComponent.DescriptionTactical;
      }
    }

    public string GetDescriptionTactical()
    {
      return GenericAbilityComponent.GetDescriptionTactical();
    }

    public string GetDescriptionTactical(Gender gender)
    {
      return GenericAbilityComponent.GetDescriptionTactical(gender);
    }

    /// <summary>
    /// GetFullDescription appends each entry after the main text, separated by a blank line.
    /// </summary>
    public AbilityDatabaseString[] UpgradeDescriptions
    {
      get
      {
        return GenericAbilityComponent.UpgradeDescriptions;
      }
    }

    /// <summary>
    /// GetBaseAbilityLevel walks this link back to the first ability in an upgrade chain.
    /// </summary>
    public GenericAbilityGameData UpgradedFrom
    {
      get
      {
        return GenericAbilityComponent.UpgradedFrom;
      }
    }

    public System.Guid UpgradedFromID
    {
      get
      {
        return GenericAbilityComponent.UpgradedFromID;
      }
    }

    public ChatterAbilityVocalization Vocalization
    {
      get
      {
        return GenericAbilityComponent.Vocalization;
      }
    }

    public string Icon
    {
      get
      {
        return GenericAbilityComponent.Icon;
      }
    }

    /// <summary>
    /// Drives the IsSpellUsageType family of flags and picks the cost format in GetCostString.
    /// </summary>
    public CooldownType UsageType
    {
      get
      {
        return GenericAbilityComponent.UsageType;
      }
    }

    /// <summary>
    /// Gives the unadjusted cost. GetUsageValue applies instance mods and the owner's status
    /// effects on top of it.
    /// </summary>
    public int UsageValue
    {
      get
      {
        return GenericAbilityComponent.UsageValue;
      }
    }

    public CharacterClassGameData AbilityClass
    {
      get
      {
        return GenericAbilityComponent.AbilityClass;
      }
    }

    public System.Guid AbilityClassID
    {
      get
      {
        return GenericAbilityComponent.AbilityClassID;
      }
    }

    /// <summary>
    /// The intro block shows this as an ordinal only when it is above zero. For scaling, the
    /// reference level comes from the start of the upgrade chain instead.
    /// </summary>
    public int AbilityLevel
    {
      get
      {
        return GenericAbilityComponent.AbilityLevel;
      }
    }

    /// <summary>
    /// A passive ability always uses PowerLevelScaling in the Adjust methods, makes no noise, and
    /// gets no free-action line when it has no attack.
    /// </summary>
    public bool IsPassive
    {
      get
      {
        return GenericAbilityComponent.IsPassive;
      }
    }

    public EffectStackingOverride StackingRuleOverride
    {
      get
      {
        return GenericAbilityComponent.StackingRuleOverride;
      }
    }

    public bool TriggerOnHit
    {
      get
      {
        return GenericAbilityComponent.TriggerOnHit;
      }
    }

    public bool IsModal
    {
      get
      {
        return GenericAbilityComponent.IsModal;
      }
    }

    public ModalGroupGameData ModalGroup
    {
      get
      {
        return GenericAbilityComponent.ModalGroup;
      }
    }

    public System.Guid ModalGroupID
    {
      get
      {
        return GenericAbilityComponent.ModalGroupID;
      }
    }

    /// <summary>
    /// The intro block shows a line for this flag only in the inspect window.
    /// </summary>
    public bool IsCombatOnly
    {
      get
      {
        return GenericAbilityComponent.IsCombatOnly;
      }
    }

    public bool IsNonCombatOnly
    {
      get
      {
        return GenericAbilityComponent.IsNonCombatOnly;
      }
    }

    public bool HideFromUI
    {
      get
      {
        return GenericAbilityComponent.HideFromUI;
      }
    }

    public bool HideFromCombatLog
    {
      get
      {
        return GenericAbilityComponent.HideFromCombatLog;
      }
    }

    public AbilityUniqueSetType UniqueSet
    {
      get
      {
        return GenericAbilityComponent.UniqueSet;
      }
    }

    /// <summary>
    /// Shown in the effects text only when MakeNoise is true.
    /// </summary>
    public NoiseLevelGameData NoiseLevel
    {
      get
      {
        return GenericAbilityComponent.NoiseLevel;
      }
    }

    public System.Guid NoiseLevelID
    {
      get
      {
        return GenericAbilityComponent.NoiseLevelID;
      }
    }

    public float DurationOverride
    {
      get
      {
        return GenericAbilityComponent.DurationOverride;
      }
    }

    public EmpowerOverride OverrideEmpower
    {
      get
      {
        return GenericAbilityComponent.OverrideEmpower;
      }
    }

    public bool ClearsOnMovement
    {
      get
      {
        return GenericAbilityComponent.ClearsOnMovement;
      }
    }
    public bool CannotActivateWhileInStealth
    {
      get
      {
        return GenericAbilityComponent.CannotActivateWhileInStealth;
      }
    }

    public bool CannotActivateWhileInvisible
    {
      get
      {
        return GenericAbilityComponent.CannotActivateWhileInvisible;
      }
    }

    public PrerequisiteData ActivationPrerequisites
    {
      get
      {
        return GenericAbilityComponent.ActivationPrerequisites;
      }
    }
    public PrerequisiteData ApplicationPrerequisites
    {
      get
      {
        return GenericAbilityComponent.ApplicationPrerequisites;
      }
    }
    public PrerequisiteData DeactivationPrerequisites
    {
      get
      {
        return GenericAbilityComponent.DeactivationPrerequisites;
      }
    }

    public GenericAbilityLevelScaling PowerLevelScaling
    {
      get
      {
        return GenericAbilityComponent.PowerLevelScaling;
      }
    }

    public List<KeywordGameData> StatusEffectKeywords
    {
      get
      {
        return GenericAbilityComponent.StatusEffectKeywords;
      }
    }

    public List<StatusEffectGameData> StatusEffects
    {
      get
      {
        return GenericAbilityComponent.StatusEffects;
      }
    }

    public GenericAbilityVisualEffect[] VisualEffects
    {
      get
      {
        return GenericAbilityComponent.VisualEffects;
      }
    }

    public MaterialReplacementGameData SelfMaterialReplacement
    {
      get
      {
        return GenericAbilityComponent.SelfMaterialReplacement;
      }
    }

    public System.Guid SelfMaterialReplacementID
    {
      get
      {
        return GenericAbilityComponent.SelfMaterialReplacementID;
      }
    }

    public AttackBaseGameData Attack
    {
      get
      {
        return GenericAbilityComponent.Attack;
      }
    }

    public System.Guid AttackID
    {
      get
      {
        return GenericAbilityComponent.AttackID;
      }
    }

    public ConditionalScript AITargetingConditional
    {
      get
      {
        return GenericAbilityComponent.AITargetingConditional;
      }
    }

    public AbilityAudioEventListGameData AudioEventList
    {
      get
      {
        return GenericAbilityComponent.AudioEventList;
      }
    }

    public System.Guid AudioEventListID
    {
      get
      {
        return GenericAbilityComponent.AudioEventListID;
      }
    }

    public bool GrantedViaScript
    {
      get
      {
        return GenericAbilityComponent.GrantedViaScript;
      }
    }

    //load dependent data  
    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();

      GenericAbilityComponent = GetComponent(typeof(GenericAbilityComponent)) as GenericAbilityComponent;

      if (GenericAbilityComponent == null)
      {
        GenericAbilityComponent = Game.GameData.GenericAbilityComponent.Empty;
      }
    }

    //EDITOR ACCESSORS
    public virtual FormattableTarget GetSelfTarget()
    {
      if (IsSpell)
      {
        return StatBlockUtils.TARGET_CASTER;
      }
      else
      {
        return StatBlockUtils.TARGET_SELF;
      }
    }

    /// <summary>
    /// The base version ignores the AI controller and returns the data attack. Subclasses can
    /// choose a different one.
    /// </summary>
    public virtual AttackBaseGameData GetAttackData(AIController aiController)
    {
      return Attack;
    }

    //GENERIC ABILITY ACCESSORS
    public bool IsSpell
    {
      // && binds tighter than ||, so the result is true in three cases: the usage type is Spell;
      // or the usage type is an accrued resource and the class marks those abilities as spells; or
      // HasKeyword finds the global spell keyword on the ability, its attack or its status
      // effects.
      get { return IsSpellUsageType || IsAccruedResourceUsageType && this.AbilityClass.AccruedResourceAbilitiesAreSpells || HasKeyword(GlobalReferencesGameData.Instance.SpellKeyword); }
    }

    public bool MakeNoise
    {
      // Only active, non-modal abilities report a noise level in the effects text.
      get { return !IsPassive && !IsModal; }
    }

    public bool IsSpellUsageType
    {
      get { return UsageType == CooldownType.Spell; }
    }

    public bool IsClassPoolUsageType
    {
      get { return UsageType == CooldownType.ClassPowerPool; }
    }

    public bool IsAccruedResourceUsageType
    {
      get { return UsageType == CooldownType.ClassAccruedResource; }
    }

    /// <summary>
    /// Builds the cost in steps and rounds up at the end. For example, a base of 2 with an
    /// AdditionalUse mod of +1 gives 3. A ModifyResourceCost of -1 then gives 2, and a multiplier
    /// of 1.25 gives 2.5, which CeilToInt turns into 3.
    /// </summary>
    public int GetUsageValue(GenericAbility instance, GameObject owner)
    {
      AdjustedValue val = UsageValue;
      // TreatAsInt is cleared before any adjustment, so the steps below work on the value before
      // the final CeilToInt.
      val.TreatAsInt = false;

      if (instance != null)
      {
        // Applied only when a live instance exists. Data-only tooltips pass null and show the cost
        // without ability mods.
        val = instance.AdjustValueByAbilityMods(val, AbilityModType.AdditionalUse);
      }

      // Owners without CharacterStats skip the status-effect adjustments and keep the mod-adjusted
      // value.
      CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(owner);
      if (stats != null)
      {
        // The flat change is added before the multiplier is applied, so the multiplier also scales
        // that flat change: (base + add) * mult. Both queries pass this ability as the keyword
        // source and its class, so only matching effects count.
        val.Add(stats.StatusEffectManager.CalculateValueForStat(StatusEffectType.ModifyResourceCost, new StatusEffectQueryParams() { KeywordSource = this, Class = AbilityClass }));
        val.Multiply(stats.StatusEffectManager.CalculateValueForStat(StatusEffectType.ModifyResourceCostMult, new StatusEffectQueryParams() { KeywordSource = this, Class = AbilityClass }));
      }

      return Mathf.CeilToInt(val);
    }

    /// <summary>
    /// Returns an empty string when Description is negative, even if a tactical description exists,
    /// because the tactical check sits inside that branch.
    /// </summary>
    public string GetFullDescription()
    {
      if (Description >= 0)
      {
        string desc;

        if (TacticalModeManager.IsTacticalModeEnabled && DescriptionTactical >= 0)
        {
          desc = GetDescriptionTactical();
        }
        else
        {
          desc = GetDescription();
        }

        for (int i = 0; i < UpgradeDescriptions.Length; ++i)
        {
          desc = desc + "\n\n" + UpgradeDescriptions[i].GetFullDescription();
        }
        return desc;
      }
      else
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Checks the ability's own effects first for UseDurationTime, then asks a non-empty attack.
    /// </summary>
    public bool HasStatusEffectWithDuration
    {
      get
      {
        List<StatusEffectGameData> effectsList = StatusEffects;
        for (int i = 0, count = effectsList.Count; i < count; ++i)
        {
          if (effectsList[i].DurationType == StatusEffectDurationType.UseDurationTime)
          {
            return true;
          }
        }
        if (!DataObject.IsNullOrEmpty(Attack) && Attack.HasStatusEffectWithDuration())
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Depends only on the attack. Without an attack the result is false.
    /// </summary>
    public bool HasOffensiveDamageDealingStatusEffect
    {
      get
      {
        return !DataObject.IsNullOrEmpty(Attack) && Attack.HasOffensiveDamageDealingStatusEffect;
      }
    }

    /// <summary>
    /// Scans the ability's own effects first, then the attack's status-effect list directly, and
    /// stops at the first healing effect.
    /// </summary>
    public bool HasHealingStatusEffect
    {
      get
      {
        List<StatusEffectGameData> effectsList = StatusEffects;
        for (int i = 0, count = effectsList.Count; i < count; ++i)
        {
          if (effectsList[i].IsHealing)
          {
            return true;
          }
        }
        if (!DataObject.IsNullOrEmpty(Attack))
        {
          List<StatusEffectGameData> attackEffectsList = Attack.StatusEffects;
          for (int i = 0, count = attackEffectsList.Count; i < count; ++i)
          {
            if (attackEffectsList[i].IsHealing)
            {
              return true;
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Delegates to the attack and passes this ability so that the attack can check it.
    /// </summary>
    public bool CanShapeAdjust
    {
      get
      {
        return Attack != null &&
          Attack.CanShapeAdjust(this);
      }
    }

    //adjusters
    public virtual TacticalActionType GetActionType(GameObject owner)
    {
      // An ability with no attack counts as a free action. The attack is asked with a null first
      // argument and the owner.
      return DataObject.IsNullOrEmpty(Attack) ? TacticalActionType.Free : Attack.GetActionType(null, owner);
    }

    /// <summary>
    /// Recurses down the UpgradedFrom chain until it finds an ability with no source. For example,
    /// if C (level 5) is upgraded from B (level 3), and B from A (level 1) with no source, the
    /// result for C is 1.
    /// </summary>
    int GetBaseAbilityLevel()
    {
      return DataObject.IsNullOrEmpty(UpgradedFrom) ? AbilityLevel : UpgradedFrom.GetBaseAbilityLevel();
    }

    /// <summary>
    /// For example, a current power level of 4 on an ability whose chain starts at level 1 gives a
    /// delta of 3.
    /// </summary>
    int GetPowerLevelDelta(int currentPowerLevel)
    {
      return currentPowerLevel - GetBaseAbilityLevel();
    }

    /// <summary>
    /// Uses the ability's own PowerLevelScaling when the ability is passive or that scaling is
    /// non-empty; passive abilities use it even when it is empty. Otherwise the global
    /// AbilitySettingsGameData applies its default curve. The same delta and choice apply to every
    /// Adjust method below.
    /// </summary>
    public AdjustedValue AdjustDamage(AdjustedValue baseValue, int currentPowerLevel, StatBreakdown breakdown = null)
    {
      if (IsPassive || !LevelScaling.IsNullOrEmpty(PowerLevelScaling))
      {
        return PowerLevelScaling.AdjustDamage(baseValue, GetPowerLevelDelta(currentPowerLevel), this, breakdown);
      }
      else
      {
        return AbilitySettingsGameData.Instance.AdjustDamage(this, baseValue, GetPowerLevelDelta(currentPowerLevel), breakdown);
      }
    }

    /// <summary>
    /// Uses the same scaling choice as AdjustDamage.
    /// </summary>
    public AdjustedValue AdjustDuration(AdjustedValue baseValue, int currentPowerLevel, StatBreakdown breakdown = null)
    {
      if (IsPassive || !LevelScaling.IsNullOrEmpty(PowerLevelScaling))
      {
        return PowerLevelScaling.AdjustDuration(baseValue, GetPowerLevelDelta(currentPowerLevel), this, breakdown);
      }
      else
      {
        return AbilitySettingsGameData.Instance.AdjustDuration(this, baseValue, GetPowerLevelDelta(currentPowerLevel), breakdown);
      }
    }

    /// <summary>
    /// Uses the same scaling choice as AdjustDamage.
    /// </summary>
    public AdjustedValue AdjustBounceCount(AdjustedValue baseValue, int currentPowerLevel, StatBreakdown breakdown = null)
    {
      if (IsPassive || !LevelScaling.IsNullOrEmpty(PowerLevelScaling))
      {
        return PowerLevelScaling.AdjustBounceCount(baseValue, GetPowerLevelDelta(currentPowerLevel), this, breakdown);
      }
      else
      {
        return AbilitySettingsGameData.Instance.AdjustBounceCount(this, baseValue, GetPowerLevelDelta(currentPowerLevel), breakdown);
      }
    }

    /// <summary>
    /// Uses the same scaling choice as AdjustDamage.
    /// </summary>
    public AdjustedValue AdjustProjectileCount(AdjustedValue baseValue, int currentPowerLevel, StatBreakdown breakdown = null)
    {
      if (IsPassive || !LevelScaling.IsNullOrEmpty(PowerLevelScaling))
      {
        return PowerLevelScaling.AdjustProjectileCount(baseValue, GetPowerLevelDelta(currentPowerLevel), this, breakdown);
      }
      else
      {
        return AbilitySettingsGameData.Instance.AdjustProjectileCount(this, baseValue, GetPowerLevelDelta(currentPowerLevel), breakdown);
      }
    }

    /// <summary>
    /// Uses the same scaling choice as AdjustDamage.
    /// </summary>
    public AdjustedValue AdjustAccuracy(AdjustedValue baseValue, int currentPowerLevel, StatBreakdown breakdown = null)
    {
      if (IsPassive || !LevelScaling.IsNullOrEmpty(PowerLevelScaling))
      {
        return PowerLevelScaling.AdjustAccuracy(baseValue, GetPowerLevelDelta(currentPowerLevel), this, breakdown);
      }
      else
      {
        return AbilitySettingsGameData.Instance.AdjustAccuracy(this, baseValue, GetPowerLevelDelta(currentPowerLevel), breakdown);
      }
    }

    /// <summary>
    /// Uses the same scaling choice as AdjustDamage.
    /// </summary>
    public AdjustedValue AdjustPenetration(AdjustedValue baseValue, int currentPowerLevel, StatBreakdown breakdown = null)
    {
      if (IsPassive || !LevelScaling.IsNullOrEmpty(PowerLevelScaling))
      {
        return PowerLevelScaling.AdjustPenetration(baseValue, GetPowerLevelDelta(currentPowerLevel), this, breakdown);
      }
      else
      {
        return AbilitySettingsGameData.Instance.AdjustPenetration(this, baseValue, GetPowerLevelDelta(currentPowerLevel), breakdown);
      }
    }

    /// <summary>
    /// Appends to the caller's buffer without clearing it, so entries already there are kept.
    /// </summary>
    public void GetContextStatusEffectData(List<StatusEffectGameData> buffer)
    {
      buffer.AddRange(StatusEffects);
    }

    //IABILITYTOOLTIPCONTENT

    public string GetTooltipContent(GameObject owner, bool advancedMode)
    {
      // Passes no instance, so the readiness line, the class line and instance cost mods are all
      // left out.
      return GetTooltipContentHelper(null, owner, StatusEffectFormatMode.Tooltip, advancedMode);
    }

    /// <summary>
    /// Assembles the text in this order: intro block, a blank line, trimmed flavor text if any, the
    /// right-click hint, then the shift hint only when clicky is true. The trailing TrimEnd removes
    /// the final newlines.
    /// </summary>
    public string GetTooltipContentHelper(GenericAbility instance, GameObject owner, StatusEffectFormatMode mode = StatusEffectFormatMode.Tooltip, bool advancedMode = false)
    {
      StringBuilder builder = new StringBuilder();

      // clicky holds GetIntroBlock's result, which is true when a listed own or opposing keyword
      // passes HasNameAndIconLambda.
      bool clicky = GetIntroBlock(builder, instance, owner, mode, advancedMode, StatBlockUtils.StringKeyColors.Default);
      builder.AppendLine();
      string flean = IInspectableUtility.GetFlavorTextObfuscated(this);

      if (!string.IsNullOrEmpty(flean))
      {
        builder.AppendLine(flean.Trim());
        builder.AppendLine();
      }

      builder.AppendLine(GuiStringTable.RightClickForDetails());
      if (clicky)
      {
        builder.AppendLine(GuiStringTable.HoldShiftForMore());
      }

      return builder.ToString().TrimEnd();
    }

    //IABILITYTOOLTIPCONTENTLIVE
    public string GetStringFlat(GenericAbility instance, GameObject owner, StatusEffectFormatMode mode)
    {
      StringEffects buffer;
      var builder = new StringBuilder();

      builder.AppendLine(GetString(instance, owner, (buffer = new StringEffects()), mode, StatBlockUtils.StringKeyColors.Default));

      if (buffer.Count > 0)
      {
        builder.AppendLine(GuiStringTable.GetText(1604));
        builder.AppendLine(StatBlockUtils.StringEffects(buffer, true));
      }

      return builder.ToString();
    }

    /// <summary>
    /// Writes the intro block and then the effects into one builder. The intro's return value is
    /// dropped, and advancedMode is passed as false.
    /// </summary>
    public string GetString(GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode,
      StatBlockUtils.StringKeyColors color)
    {
      StringBuilder stringbuilder = new StringBuilder();
      GetIntroBlock(stringbuilder, instance, owner, mode, false, color);
      GetEffectsString(stringbuilder, instance, owner, mode, stringEffects, color);

      return stringbuilder.ToString();
    }

    /// <summary>
    /// Writes the header lines of the tooltip in a fixed order: readiness or combat-only line,
    /// class and level, upgrade source, keywords, opposing keywords, cost and prerequisites.
    /// Returns whether any shown keyword passes HasNameAndIconLambda.
    /// </summary>
    bool GetIntroBlock(StringBuilder stringBuilder, GenericAbility instance,
      GameObject owner, StatusEffectFormatMode mode, bool advancedMode,
      StatBlockUtils.StringKeyColors color)
    {
      if (mode == StatusEffectFormatMode.InspectWindow)
      {
        advancedMode = true;
      }

      bool hadAssetCheckerMarker = false;

      // Outside the inspect window, a live instance that is not ready adds a red reason line.
      // Inside the inspect window, only the combat-only notice can appear here.
      if (mode != StatusEffectFormatMode.InspectWindow)
      {
        if (instance != null)
        {
          var notReadyString = GuiStringTable.GetNotReadyString(instance.WhyNotReady, Gender.Neuter, instance.AbilityClass);
          bool showNotReadyString = !instance.Ready && !string.IsNullOrEmpty(notReadyString);
          if (showNotReadyString)
          {
            stringBuilder.AppendLine(TextTagging.ColorizeText(notReadyString, Color.red));
          }
        }
      }
      else if (IsCombatOnly)
      {
        stringBuilder.AppendLine(GuiStringTable.GetText(457));
      }

      if (mode != StatusEffectFormatMode.PartyBar && !DataObject.IsNullOrEmpty(AbilityClass))
      {
        // This line also needs a live instance, and it uses the instance's class rather than the
        // data class.
        if (instance != null)
        {
          var abilityClass = instance.AbilityClass;

          // Checks spell first, then modal, then passive, so a passive spell is labelled with the
          // class's spell identifier.
          string spellTypeString = IsSpell ?
            abilityClass.GetSpellIdentifierString() :
            IsModal ?
            GuiStringTable.GetText(3057) :
            IsPassive ?
            GuiStringTable.GetText(3053) :
            GuiStringTable.GetText(3054);

          // A level of 0 or below uses format 3937 without an ordinal. Higher levels use format
          // 1485 with one.
          if (AbilityLevel <= 0)
          {
            stringBuilder.AppendGuiFormat(3937, spellTypeString.Format(abilityClass.GetDisplayName(Gender.Neuter)));
          }
          else
          {
            stringBuilder.AppendGuiFormat(1485, Ordinal.Get(AbilityLevel), spellTypeString.Format(abilityClass.GetDisplayName(Gender.Neuter)));
          }
          stringBuilder.AppendLine();
        }
      }

      if (mode != StatusEffectFormatMode.PartyBar && !DataObject.IsNullOrEmpty(UpgradedFrom))
      {
        stringBuilder.AppendGuiFormat(2650, GameDataUtility.GetDisplayNameWithLink(UpgradedFrom));
        stringBuilder.AppendLine();
      }

      // The inspect window lists names, advanced mode lists icon and name, and the plain tooltip
      // prefers icons. Each join is given the comma separator and true.
      if (mode != StatusEffectFormatMode.PartyBar && Keywords.Count > 0)
      {
        // Get keywords and their icons.
        hadAssetCheckerMarker = Keywords.Any(KeywordGameData.HasNameAndIconLambda);

        // Create keyword string.
        string keywordsString;
        if (mode == StatusEffectFormatMode.InspectWindow)
        {
          keywordsString = TextUtils.FuncJoin(GetKeywordName, Keywords, GuiStringTable.Comma(), true);
        }
        else if (advancedMode)
        {
          keywordsString = TextUtils.FuncJoin(GetKeywordDescAdvanced, Keywords, GuiStringTable.Comma(), true);
        }
        else
        {
          keywordsString = TextUtils.FuncJoin(GetKeywordDesc, Keywords, GuiStringTable.Comma(), true);
        }

        if (!string.IsNullOrEmpty(keywordsString))
        {
          stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3055),
            color, keywordsString));
        }
      }

      // opposes keywords
      var opposingKeywords = AbilitySettingsGameData.Instance.GetOpposingKeywords(Attack.GetKeywords());

      // Opposing keywords come from the attack's keywords through the global settings. Unlike the
      // ability's own keywords, they are shown in every mode, party bar included.
      if (opposingKeywords.Any())
      {
        // Get keywords and their icons.
        hadAssetCheckerMarker |= opposingKeywords.Any(KeywordGameData.HasNameAndIconLambda);

        // Create keyword string.
        string keywordsString;
        if (mode == StatusEffectFormatMode.InspectWindow)
        {
          keywordsString = TextUtils.FuncJoin(GetKeywordName, opposingKeywords, GuiStringTable.Comma(), true);
        }
        else if (advancedMode)
        {
          keywordsString = TextUtils.FuncJoin(GetKeywordDescAdvanced, opposingKeywords, GuiStringTable.Comma(), true);
        }
        else
        {
          keywordsString = TextUtils.FuncJoin(GetKeywordDesc, opposingKeywords, GuiStringTable.Comma(), true);
        }

        if (!string.IsNullOrEmpty(keywordsString))
        {
          stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3069), color, keywordsString));
        }
      }

      // The party bar omits the cost but still shows prerequisites below.
      if (mode != StatusEffectFormatMode.PartyBar)
      {
        string costString = GetCostString(instance, owner);
        if (!string.IsNullOrEmpty(costString))
        {
          stringBuilder.AppendLine(costString.Trim());
        }
      }

      string prereqString = GetPrerequisiteString(instance, owner);
      if (!string.IsNullOrEmpty(prereqString))
      {
        stringBuilder.AppendLine(prereqString.Trim());
      }

      return hadAssetCheckerMarker;
    }

    private static string GetKeywordName(KeywordGameData keyword)
    {
      // A keyword without a name adds an empty entry to the join.
      if (keyword.HasName())
      {
        return keyword.GetName();
      }

      return string.Empty;
    }

    /// <summary>
    /// A keyword with an icon shows only a sprite tag. One without an icon falls back to its name.
    /// </summary>
    private static string GetKeywordDesc(KeywordGameData keyword)
    {
      if (string.IsNullOrEmpty(keyword.Icon))
      {
        return GetKeywordName(keyword);
      }
      else
      {
        return TextTagging.CreateSpriteTag(keyword.GetSpriteIcon().SpriteName);
      }
    }

    /// <summary>
    /// With an icon, shows the sprite tag followed by the name when one exists. Without an icon,
    /// shows only the name.
    /// </summary>
    private static string GetKeywordDescAdvanced(KeywordGameData keyword)
    {
      if (string.IsNullOrEmpty(keyword.Icon))
      {
        if (keyword.HasName())
        {
          return keyword.GetName();
        }

        return string.Empty;
      }
      else
      {
        if (keyword.HasName())
        {
          var spriteKey = keyword.GetSpriteIcon();
          return TextTagging.CreateSpriteTag(spriteKey.SpriteName) + " " + keyword.GetName();
        }
        else
        {
          return TextTagging.CreateSpriteTag(keyword.GetSpriteIcon().SpriteName);
        }
      }
    }

    /// <summary>
    /// Text 451 is used only when a live instance has a different number of uses left than the
    /// cost. For example, 1 left of 3 passes 1 and 3 to it. Accrued-resource and power-pool costs
    /// replace that text with the cost plus the resource name. Usage types with no case here, such
    /// as Spell, return an empty string, so no cost line is shown.
    /// </summary>
    public virtual string GetCostString(GenericAbility instance, UnityEngine.GameObject owner)
    {
      string usesString;

      int value = GetUsageValue(instance, owner);

      if (instance == null || instance.UsesLeft() == value)
      {
        usesString = value.ToStringObfuscate();
      }
      else
      {
        usesString = GuiStringTable.GetText(451).Format(instance.UsesLeft().ToStringObfuscate(), value.ToStringObfuscate());
      }

      switch (UsageType)
      {
        case CooldownType.Charged:
          return StatBlockUtils.FormatWC(GuiStringTable.GetText(448), StatBlockUtils.StringKeyColors.Default, usesString);

        case CooldownType.ClassAccruedResource:
          usesString = value.ToStringObfuscate() + " " + AbilityClass.GetAccruedResourceName();

          return StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3056), StatBlockUtils.StringKeyColors.Default, usesString);

        case CooldownType.ClassPowerPool:
          usesString = value.ToStringObfuscate() + " " + AbilityClass.GetPowerPoolName();

          return StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3056), StatBlockUtils.StringKeyColors.Default, usesString);

        case CooldownType.PerEncounter:
          return StatBlockUtils.FormatWC(GuiStringTable.GetText(448), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format(449, usesString));

        case CooldownType.PerRest:
          return StatBlockUtils.FormatWC(GuiStringTable.GetText(448), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format(450, usesString));

        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Subclasses return true from OverrideActivationPrerequisiteDisplay to suppress this line.
    /// </summary>
    protected virtual string GetPrerequisiteString(GenericAbility instance, UnityEngine.GameObject owner)
    {
      if (OverrideActivationPrerequisiteDisplay)
      {
        return string.Empty;
      }
      return Prerequisites.GetPrerequisiteString(ActivationPrerequisites);
    }

    public void GetEffectsString(StringBuilder stringBuilder,
      GenericAbility instance, GameObject owner,
      StatusEffectFormatMode mode, StatBlockUtils.StringKeyColors color)
    {
      // Passes null for stringEffects.
      GetEffectsString(stringBuilder, instance, owner, mode, null, color);
    }

    public virtual void GetEffectsString(StringBuilder stringBuilder,
      GenericAbility instance, GameObject owner,
      StatusEffectFormatMode mode, StringEffects stringEffects, StatBlockUtils.StringKeyColors color)
    {
      // Uses the live instance's attack when there is one, so the data attack can format with
      // runtime values. With no instance it stays null.
      AttackBase attack = (instance == null) ? null : instance.Attack;

      string attackString;
      if (!DataObject.IsNullOrEmpty(Attack))
      {
        attackString = Attack.GetString(attack, this, false, owner, stringEffects, null, color);
        if (!string.IsNullOrEmpty(attackString))
        {
          stringBuilder.AppendLine(attackString);
        }
      }
      else if (!IsPassive)
      {
        AttackBaseGameData.AddActionTypeString(stringBuilder, TacticalActionType.Free, StatBlockUtils.StringKeyColors.Default);
        stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3058), color, GuiStringTable.GetText(1507)));
      }

      if (MakeNoise)
      {
        // The ability's own noise is always listed. When an attack exists, its noise is added
        // after a slash.
        var noiseTrait = GuiStringTable.Format(4785, NoiseLevel.GetName());

        if (!DataObject.IsNullOrEmpty(Attack))
        {
          var attackNoiseTrait = GuiStringTable.Format(4786, Attack.NoiseLevel.GetName());
          noiseTrait = noiseTrait + " / " + attackNoiseTrait;
        }

        stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3073), color, noiseTrait));
      }

      // Used only by the MarkedPrey step at the end.
      CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(owner);

      if (!OverrideStatusEffectDisplay)
      {
        // Sends the ability's status effects into stringEffects, targeting through the virtual
        // GetAbilityTarget and GetTargetType. Subclasses can turn this step off.
        StatusEffectTextUtility.ListToStringEffects(
        new StatusEffectListFormatProvider(mode, instance), StatusEffects,
        this, GetAbilityTarget(), string.Empty, GetTargetType(), stringEffects);
      }

      GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

      // display additional effects of MarkedPrey keyword
      if (stats != null && attack != null && attack.HasStatusEffect(StatusEffectType.MarkedPrey))
      {
        foreach (GenericAbility markedAbility in stats.AbilityList.Abilities)
        {
          markedAbility.GenericAbilityData.GetMarkedPreyEffects(stringBuilder, instance, owner, stringEffects);
        }
      }
    }

    protected virtual string FormatAbilityStringEffects(StringEffects stringEffects)
    {
      return
        StatBlockUtils.StringEffects
        (
          stringEffects,
          true,
          "\r",
          "\n"
        );
    }

    /// <summary>
    /// Does nothing here. Subclasses override it to add lines after the status effects.
    /// </summary>
    public virtual void GetAdditionalEffects(StringBuilder stringBuilder,
      GenericAbility instance, GameObject owner,
      StringEffects stringEffects, StatusEffectFormatMode mode) { }

    public virtual void GetMarkedPreyEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects) { }

    /// <summary>
    /// The default target type passed when listing status effects.
    /// </summary>
    public virtual TargetType GetTargetType()
    {
      return TargetType.Self;
    }

    public virtual bool OverrideStatusEffectDisplay
    {
      get
      {
        return false;
      }
    }

    public virtual bool OverrideActivationPrerequisiteDisplay
    {
      get
      {
        return false;
      }
    }

    public virtual FormattableTarget GetAbilityTarget()
    {
      return GetSelfTarget();
    }


    //IDISPLAYNAME
    public virtual string GetName(Gender gender)
    {
      return GetDisplayName(gender);
    }

    //IICON
    public virtual SpriteKey GetSpriteIcon()
    {
      if (m_spriteIcon.IsEmpty)
      {
        string spriteName = System.IO.Path.GetFileNameWithoutExtension(Icon);
        m_spriteIcon = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, spriteName);
      }
      return m_spriteIcon;
    }

    //IINSPECTABLE
    public virtual string GetStatBlock(GameObject owner)
    {
      return GetStatBlockHelper(null, owner);
    }

    /// <summary>
    /// Renders in inspect-window mode without collecting effects, then strips color symbols from
    /// the text.
    /// </summary>
    public string GetStatBlockHelper(GenericAbility instance, GameObject owner)
    {
      return NGUITools.StripColorSymbols(GetString(instance, owner, null, StatusEffectFormatMode.InspectWindow, StatBlockUtils.StringKeyColors.Default));
    }

    public virtual string GetTypeBlock()
    {
      return string.Empty;
    }

    /// <summary>
    /// The flavor text is the full description, upgrade texts included.
    /// </summary>
    public virtual string GetFlavorText()
    {
      return GetFullDescription();
    }

    public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
    {
      return GetStatBlockEffectsHelper(null, owner, stringEffects);
    }

    /// <summary>
    /// Runs GetString only to fill the caller's stringEffects. The text is discarded and the same
    /// object is returned.
    /// </summary>
    public StringEffects GetStatBlockEffectsHelper(GenericAbility instance, GameObject owner, StringEffects stringEffects)
    {
      GetString(instance, owner, stringEffects, StatusEffectFormatMode.InspectWindow, StatBlockUtils.StringKeyColors.Default);
      return stringEffects;
    }

    public virtual InspectWindowType GetInspectWindowType()
    {
      return InspectWindowType.Large;
    }

    //IKEYWORDSOURCE
    public IEnumerable<KeywordGameData> GetKeywords()
    {
      for (int i = 0; i < Keywords.Count; ++i)
      {
        yield return Keywords[i];
      }

      if (StatusEffects != null)
      {
        for (int i = 0; i < StatusEffects.Count; ++i)
        {
          var keywords = StatusEffects[i].Keywords;
          for (int j = 0; j < keywords.Count; ++j)
            yield return keywords[j];
        }
      }

      foreach (KeywordGameData keyword in Attack.GetKeywords())
      {
        yield return keyword;
      }
    }

    /// <summary>
    /// Checks the ability's own list and the attack's Keywords list, then asks each status effect.
    /// Duplicates don't matter here, because the first match returns true.
    /// </summary>
    public bool HasKeyword(KeywordGameData keyword)
    {
      if (Keywords.Contains(keyword) || Attack.Keywords.Contains(keyword))
      {
        return true;
      }

      if (StatusEffects != null)
      {
        int count = StatusEffects.Count;
        for (int i = 0; i < count; ++i)
        {
          if (StatusEffects[i].HasKeyword(keyword))
          {
            return true;
          }
        }
        return false;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Scans the ability's own effects first, then asks the attack.
    /// </summary>
    public bool HasStatusEffectOfType(StatusEffectType effectType)
    {
      if (StatusEffects != null)
      {
        int count = StatusEffects.Count;
        for (int i = 0; i < count; ++i)
        {
          if (StatusEffects[i].StatusEffectType == effectType)
          {
            return true;
          }
        }
      }

      if (Attack.HasStatusEffectOfType(effectType))
      {
        return true;
      }

      return false;
    }

    // IStatusEffectOriginLite
    public string GetKeywordsDebugDisplay()
    {
      string keywordsDisplay = "[";

      keywordsDisplay += TextTagging.CreateColorTag("00FFFF");
      for (int i = 0; i < Keywords.Count; ++i)
      {
        keywordsDisplay += Keywords[i].DebugName + " ";
      }
      keywordsDisplay += "</color>";

      keywordsDisplay += TextTagging.CreateColorTag("FFFF00");
      if (StatusEffects != null)
      {
        for (int i = 0; i < StatusEffects.Count; ++i)
        {
          for (int j = 0; j < StatusEffects[i].Keywords.Count; ++j)
          {
            keywordsDisplay += StatusEffects[i].Keywords[j].DebugName + " ";
          }
        }
      }
      keywordsDisplay += "</color>";

      keywordsDisplay += TextTagging.CreateColorTag("FF0000");
      foreach (KeywordGameData keyword in Attack.GetKeywords())
      {
        keywordsDisplay += keyword.DebugName + " ";
      }
      keywordsDisplay += "</color>";

      keywordsDisplay += "]";

      return keywordsDisplay;
    }



  }
}
