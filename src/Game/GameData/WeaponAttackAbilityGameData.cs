using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Game.UI;
using Onyx;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Game.GameData
{
    public class WeaponAttackAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "60809004-1575-40cb-8d57-de27a7bebd1b";
        public const string BundleName = "abilities";

        private static WeaponAttackAbilityGameData s_empty;

        public WeaponAttackAbilityGameData()
        {
        }

        public static WeaponAttackAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponAttackAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public WeaponAttackAbilityComponent WeaponAttackAbilityComponent { get; private set; }
        
        public AbilityWeaponType Type { get { return WeaponAttackAbilityComponent.Type; } }
        public AttackRangeCategory Range { get { return WeaponAttackAbilityComponent.Range; } }
        public AttackVariationGameData AttackVariation { get { return WeaponAttackAbilityComponent.AttackVariation; } }
        public Guid AttackVariationID { get { return WeaponAttackAbilityComponent.AttackVariationID; } }
        public RecoveryTimeGameData RecoveryTime { get { return WeaponAttackAbilityComponent.RecoveryTime; } }
        public Guid RecoveryTimeID { get { return WeaponAttackAbilityComponent.RecoveryTimeID; } }
        public float BonusDamageMultiplier { get { return WeaponAttackAbilityComponent.BonusDamageMultiplier; } }
        public float BonusAccuracy { get { return WeaponAttackAbilityComponent.BonusAccuracy; } }
        public float BonusPenetration { get { return WeaponAttackAbilityComponent.BonusPenetration; } }
        public float BonusPushDistance { get { return WeaponAttackAbilityComponent.BonusPushDistance; } }
        public DefenseType DefendedBy { get { return WeaponAttackAbilityComponent.DefendedBy; } }
        public DefenseType AfflictionsDefendedBy { get { return WeaponAttackAbilityComponent.AfflictionsDefendedBy; } }
        public HitType InterruptsOn { get { return WeaponAttackAbilityComponent.InterruptsOn; } }
        public HitReactType InterruptType { get { return WeaponAttackAbilityComponent.InterruptType; } }
        public bool ApplyEffectsToPrimaryOnly { get { return WeaponAttackAbilityComponent.ApplyEffectsToPrimaryOnly; } }
        public List<KeywordGameData> AttackKeywords { get { return WeaponAttackAbilityComponent.AttackKeywords; } }
        public List<StatusEffectGameData> AttackStatusEffects { get { return WeaponAttackAbilityComponent.AttackStatusEffects; } }
        public AttackBaseVisualEffect[] AttackVisualEffects { get { return WeaponAttackAbilityComponent.AttackVisualEffects; } }
        public bool IsMultiHit { get { return WeaponAttackAbilityComponent.IsMultiHit; } }
        public string ProjectilePrefab { get { return WeaponAttackAbilityComponent.ProjectilePrefab; } }
        public int ProjectileCount { get { return WeaponAttackAbilityComponent.ProjectileCount; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
                        
            this.WeaponAttackAbilityComponent = GetComponent(typeof(WeaponAttackAbilityComponent)) as WeaponAttackAbilityComponent;
            if (this.WeaponAttackAbilityComponent == null)
            {
                this.WeaponAttackAbilityComponent = Game.GameData.WeaponAttackAbilityComponent.Empty;
            }
        }

        public override TacticalActionType GetActionType(GameObject owner)
        {
            return TacticalActionType.Standard;
        }

        public override AttackBaseGameData GetAttackData(AIController aiController)
        {
            AttackBase primaryAttack = aiController.GetPrimaryAttack();
            if (primaryAttack != null && AttackUtils.MatchesRangeType(primaryAttack, Range))
            {
                return primaryAttack.AttackData;
            }

            AttackBase secondaryAttack = aiController.GetSecondaryAttack();
            if (secondaryAttack != null && AttackUtils.MatchesRangeType(secondaryAttack, Range))
            {
                return secondaryAttack.AttackData;
            }
            
            return base.GetAttackData(aiController);
        }

        public override void GetEffectsString(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StatusEffectFormatMode mode, StringEffects stringEffects, StatBlockUtils.StringKeyColors color)
        {
            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(444),
                                                                    StatBlockUtils.StringKeyColors.Default,
                                                                    GuiStringTable.GetAttackRangeText(Range)));

            switch (Type)
            {
                case AbilityWeaponType.FullAttack:
                    {
                        var effect = new StringEffect(GuiStringTable.GetText(1615), DefendedBy, AfflictionsDefendedBy, BonusAccuracy, true, false);
                        effect.IsPrimaryAttackWeaponAttack = true;
                        StatBlockUtils.AddStringEffect(StatBlockUtils.GENERAL_TARGET.GetText(), effect, stringEffects);
                        break;
                    }
                case AbilityWeaponType.Primary:
                    {
                        var effect = new StringEffect(GuiStringTable.GetText(1616), DefendedBy, AfflictionsDefendedBy, BonusAccuracy, true, false);
                        effect.IsPrimaryAttackWeaponAttack = true;
                        StatBlockUtils.AddStringEffect(StatBlockUtils.GENERAL_TARGET.GetText(), effect, stringEffects);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }


            if (IsMultiHit)
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatWC(GuiStringTable.GetText(1590), color, GuiStringTable.GetText(5014)));
            }

            if (BonusAccuracy != 0)
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(4325), color, FloatUtils.ToStringObfuscate(BonusAccuracy, "#0.#")));
            }

            if (BonusDamageMultiplier != 1)
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(4326), color, TextUtils.MultiplierAsPercentBonus(BonusDamageMultiplier)));
            }

            if (BonusPenetration != 0)
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(4324), color, FloatUtils.ToStringObfuscate(BonusPenetration, "#0.#")));
            }

            if (InterruptsOn != HitType.None)
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2587), color, GuiStringTable.GetHitTypeString(InterruptsOn)));
            }
            
            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3073), color, NoiseLevel.GetName()));

            if (!OverrideStatusEffectDisplay)
            {
                StatusEffectTextUtility.ListToStringEffects(new StatusEffectListFormatProvider(mode, instance ?? this as IStatusEffectOriginLite),
                                                            StatusEffects,
                                                            this,
                                                            GetAbilityTarget(),
                                                            string.Empty,
                                                            TargetType.Self,
                                                            stringEffects);
                
                StatusEffectTextUtility.ListToStringEffects(new StatusEffectListFormatProvider(mode, instance ?? this as IStatusEffectOriginLite),
                                                            AttackStatusEffects,
                                                            this,
                                                            StatBlockUtils.GENERAL_TARGET,
                                                            string.Empty,
                                                            TargetType.All,
                                                            stringEffects);
            }

            GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);
        }

    }

    [System.Serializable]
    public class WeaponAttackAbilityGameDataReference : GameDataReference
    {
        new static private Guid[] s_dataTypeIDs = { new Guid(WeaponAttackAbilityGameData.DataTypeID),
            new Guid("31f5ae49-613b-4e91-9ed2-abb408c6cff4"), new Guid("b9cd66c4-a5e9-458b-925a-a4e7702814ba") };

        private WeaponAttackAbilityGameData m_data;

        public WeaponAttackAbilityGameDataReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public WeaponAttackAbilityGameData Data
        {
            get
            {
                if (m_data == null)
                {
                    AssignReference();
                }

                return m_data;
            }
        }

        public static implicit operator WeaponAttackAbilityGameData(WeaponAttackAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as WeaponAttackAbilityGameData;

            if (m_data == null)
            {
                m_data = WeaponAttackAbilityGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.GenericAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.GenericAbilityComponent;
                }
            }
        }

        public WeaponAttackAbilityComponent WeaponAttackAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.WeaponAttackAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.WeaponAttackAbilityComponent;
                }
            }
        }

        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.ProgressionUnlockableComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.ProgressionUnlockableComponent;
                }
            }
        }


        public AbilityWeaponType Type { get { return WeaponAttackAbilityComponent.Type; } }
        public AttackRangeCategory Range { get { return WeaponAttackAbilityComponent.Range; } }
        public AttackVariationGameData AttackVariation { get { return WeaponAttackAbilityComponent.AttackVariation; } }
        public Guid AttackVariationID { get { return WeaponAttackAbilityComponent.AttackVariationID; } }
        public RecoveryTimeGameData RecoveryTime { get { return WeaponAttackAbilityComponent.RecoveryTime; } }
        public Guid RecoveryTimeID { get { return WeaponAttackAbilityComponent.RecoveryTimeID; } }
        public float BonusDamageMultiplier { get { return WeaponAttackAbilityComponent.BonusDamageMultiplier; } }
        public float BonusAccuracy { get { return WeaponAttackAbilityComponent.BonusAccuracy; } }
        public float BonusPenetration { get { return WeaponAttackAbilityComponent.BonusPenetration; } }
        public float BonusPushDistance { get { return WeaponAttackAbilityComponent.BonusPushDistance; } }
        public DefenseType DefendedBy { get { return WeaponAttackAbilityComponent.DefendedBy; } }
        public DefenseType AfflictionsDefendedBy { get { return WeaponAttackAbilityComponent.AfflictionsDefendedBy; } }
        public HitType InterruptsOn { get { return WeaponAttackAbilityComponent.InterruptsOn; } }
        public HitReactType InterruptType { get { return WeaponAttackAbilityComponent.InterruptType; } }
        public bool ApplyEffectsToPrimaryOnly { get { return WeaponAttackAbilityComponent.ApplyEffectsToPrimaryOnly; } }
        public List<KeywordGameData> AttackKeywords { get { return WeaponAttackAbilityComponent.AttackKeywords; } }
        public List<StatusEffectGameData> AttackStatusEffects { get { return WeaponAttackAbilityComponent.AttackStatusEffects; } }
        public AttackBaseVisualEffect[] AttackVisualEffects { get { return WeaponAttackAbilityComponent.AttackVisualEffects; } }
        public bool IsMultiHit { get { return WeaponAttackAbilityComponent.IsMultiHit; } }
        public string ProjectilePrefab { get { return WeaponAttackAbilityComponent.ProjectilePrefab; } }
        public int ProjectileCount { get { return WeaponAttackAbilityComponent.ProjectileCount; } }

    }
}
