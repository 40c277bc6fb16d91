/*
 * Describes one ability modifier: a type, a numeric Value, a list of status effects and the visual
 * effects it replaces. All of these are read from an AbilityModComponent linked in
 * AssignComponentLinks, with that component's Empty instance used when none is attached. GetString
 * turns the modifier into localized text by picking a GUI string format for each AbilityModType
 * and inserting Value through TextUtils formatting helpers. Types without text return an empty
 * string.
 */
using GuiString = Game.GuiStrings;
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	public class AbilityModGameData : GameDataObject
	{
	    public const string DataTypeID = "e1853093-53ca-427d-8e42-bfcb8318b786";
	    public const string BundleName = "abilities";

		private static AbilityModGameData s_empty;
		public static AbilityModGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AbilityModGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AbilityModGameData()
		{
		}

		public AbilityModComponent AbilityModComponent
		{
			get;
			private set;
		}

		public AbilityModType Type
		{
			get
			{
				return AbilityModComponent.Type;
			}
		}

		public float Value
		{
			get
			{
				return AbilityModComponent.Value;
			}
		}

		public List<StatusEffectGameData> StatusEffects
		{
			get
			{
				return AbilityModComponent.StatusEffects;
			}
		}

		public ReplacedVisualEffect[] ReplacedVisualEffects
		{
			get
			{
				return AbilityModComponent.ReplacedVisualEffects;
			}
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			AbilityModComponent = GetComponent(typeof(AbilityModComponent)) as AbilityModComponent;

			if (AbilityModComponent == null)
			{
				AbilityModComponent = GameData.AbilityModComponent.Empty;
			}
		}

		/// <summary>
		/// owner is not used; the text depends only on Type and Value.
		/// </summary>
		public string GetString(GameObject owner)
		{
			switch (Type)
			{
				case AbilityModType.AdditionalUse:
					// Value is passed straight to NumberBonus and inserted into the type's format
					// string.
					return GuiStringTable.Format(GuiString.TargetStatButtonAbilityAdditionalUseTraitBonus, TextUtils.NumberBonus(Value));
				case AbilityModType.AttackAccuracyBonus:
					return GuiStringTable.Format(GuiString.StatDetailsAccuracyBonusToCharAccuracy, TextUtils.NumberBonus(Value));
				case AbilityModType.WoundThresholdAdjustment:
					return GuiStringTable.Format(GuiString.StatDetailsAbilityWoundThresholdAdjustment, TextUtils.NumberBonus(Value));
				case AbilityModType.NegativeReligiousTraitMultiplier:
					// NegativeReligiousTraitMultiplier, ReplaceParticleFX and any unlisted type
					// produce no text.
					return "";
				case AbilityModType.FinishingBlowDamagePercentAdjustment:
					// Value is scaled by 100 before formatting, so 0.25 becomes 25. It is then
					// wrapped in the percent damage suffix, and that result goes into the outer
					// tooltip string.
					return GuiStringTable.Format(GuiString.TooltipStatusMinimizeDamageCaused, GuiStringTable.Format(GuiString.PercentDamageSuffix, TextUtils.NumberBonus(Value * 100)));
				case AbilityModType.AttackSpeedMultiplier:
					// Here the raw Value goes to MultiplierAsPercentBonus, unlike the
					// finishing-blow case, which scales by 100 itself.
					return GuiStringTable.Format(GuiString.TargetStatButtonAbilityAttackSpeedBonusFlavor, TextUtils.MultiplierAsPercentBonus(Value));
				case AbilityModType.ReplaceParticleFX:
					return "";
				default:
					return "";
			}
		}
	}
}
