using Onyx;
using Game.GameData;
using Game.UI;
using UnityEngine;
using System;
using System.Text;

namespace Game
{
	public static class GuiStringTable
	{
		/// <summary>
		/// Indexed by (int)Gender in GetGenderStringId and GetGenderString.
		/// </summary>
		private static readonly int[] GenderIDs = new int[]{ 80, 81, 321 };

        /// <summary>
        /// Indexed by (int)DefenseType. GetDefenseTypeDatabaseString returns null for values past
        /// the end, while GetDefenseTypeString returns an empty string.
        /// </summary>
        private static readonly DatabaseString[] DefenseTypeStrings = new DatabaseString[]
        {
            new GUIDatabaseString(40),
            new GUIDatabaseString(41),
            new GUIDatabaseString(42),
            new GUIDatabaseString(43)
        };

        /// <summary>
        /// Short forms, kept in the same DefenseType order as DefenseTypeStrings.
        /// </summary>
        private static readonly int[] DefenseTypeShortIDs = new int[]
        {
            226, // A
            227, // F
            228, // R
            229, // W
        };

        /// <summary>
        /// Indexed by (int)DamageType, so the entries follow that enum's order, starting with the
        /// not-set value at index 0.
        /// </summary>
        private static readonly DatabaseString[] DamageTypeStrings = new DatabaseString[]
        {
            // not set
            new GUIDatabaseString(343),
            // physical
            new GUIDatabaseString(69),
            // acid
            new GUIDatabaseString(70),
            // fire
            new GUIDatabaseString(71),
            // ice
            new GUIDatabaseString(72),
            // electricity
            new GUIDatabaseString(73),

            // energy
            new GUIDatabaseString(74),
            // sonic
            new GUIDatabaseString(75),

            // visceral
            new GUIDatabaseString(-1),
            // disease
            new GUIDatabaseString(1319),
            // poison
            new GUIDatabaseString(1325)
        };

        /// <summary>
        /// The combat log's variant of the damage type names. It keeps the same positions as
        /// DamageTypeStrings, so both arrays must change together.
        /// </summary>
        private static readonly int[] CombatLogDamageTypeIDs = new int[]
        {
            343, // none
            815, // physical
            816, // acid
            817, // fire
            818, // ice
            819, // electricity
            820, // energy
            821, // sonic

            -1, // visceral
            1319, // disease
            1325, // poison
        };

        /// <summary>
        /// Indexed by (int)HitType in GetCombatLogAttackRollString.
        /// </summary>
        private static readonly int[] CombatLogAttackRollTypeIDs = new int[]
        {
            811,
            812,
            813,
            814,
        };
        
        /// <summary>
        /// Indexed by (int)GameDifficulty. GetDifficultyString checks the upper bound, but
        /// GetDifficultyDatabaseString indexes directly, so a value past the end throws
        /// IndexOutOfRangeException there.
        /// </summary>
        private static readonly DatabaseString[] DifficultyStrings = new DatabaseString[]
        {
            new GUIDatabaseString(154),
            new GUIDatabaseString(155),
            new GUIDatabaseString(156),
            new GUIDatabaseString(153),
            new GUIDatabaseString(2248)
        };

		/// <summary>
		/// Indexed by (int)ArmorCategory in GetArmorCategoryString.
		/// </summary>
		private static readonly int[] ArmorCategoryIDs = new int[]{ 438, 439, 440 };

        /// <summary>
        /// Indexed by (int)ShieldType in GetShieldCategoryString.
        /// </summary>
        private static readonly int[] ShieldCategoryIDs = new int[]
        {
            1422, // Heavy: Type
            1423, // Light: Type
            1424 // Tower: Type
        };

		/// <summary>
		/// Indexed by (int)EquipmentSlot in GetEquipmentSlotString, so positions must follow that
		/// enum.
		/// </summary>
		private static readonly int[] EquipmentSlotIDs = new int[]{ 342, 1005, 1006, 1007,  1007, 1008, 1009, 1010, 1011, 875, 1013, 1014, 1014, 343 };

		/// <summary>
		/// Indexed by (int)ShipCombatRelativeBearing.
		/// </summary>
		private static readonly int[] RelativeBearingIDs = new int[]{ 4047, 4050, 4048, 4049 };

		/// <summary>
		/// Indexed by (int)ShipSupplyRate. ShipWageRateIDs uses the same enum, so both arrays share
		/// one order.
		/// </summary>
		private static readonly int[] ShipRationRateIDs = new int[]{ 3286, 3285, 3283, 3284 };

		private static readonly int[] ShipWageRateIDs = new int[]{ 3282, 3281, 3279, 3280 };

		/// <summary>
		/// Indexed by the raw strength integer rather than an enum. Index 0 holds -1.
		/// </summary>
		private static readonly int[] FactionRepStrengthIDs = new int[]{ -1, 1777, 1778, 1779, 1780, 1781 };

        /// <summary>
        /// Indexed by (int)Axis, both from GetReputationAxisString and from GetStatString.
        /// </summary>
        private static readonly int[] ReputationAxisIDs = new int[]
        {
            1785, // Creed Axis
            1786  // Caste Axis
        };

		private static readonly int[] RelativeRatingIDs = new int[]{ 1861, 1862, 1953, 1863, 1864 };

		/// <summary>
		/// Indexed by (int)ItemModTriggerMode. A -1 entry marks a mode with no string, which
		/// ModTriggerModeStringExists reports as false.
		/// </summary>
		private static readonly int[] ModTriggerModeIDs = new int[]{ -1, 1821, 1822, 1820, -1, 2127, 2128, -1, 2261, 2324 };

		/// <summary>
		/// Indexed by (int)Dozens.Result.
		/// </summary>
		private static readonly int[] DozensResults = new int[]{ 2129, 2130, 2131, 2132, 2133, 2134 };

		/// <summary>
		/// Indexed by (int)OrlansHead.Result.
		/// </summary>
		private static readonly int[] OrlansResults = new int[]{ 2135, 2136, 2137, 2138, 2139, 2140, 2141 };
		
		/// <summary>
		/// Indexed by (int)AutoAttackType.
		/// </summary>
		private static readonly int[] AutoAttackTypeDescIds = new int[]{ 2161, 2160, 2162, 2163 };

        /// <summary>
        /// Indexed by (int)UIStorePageType.
        /// </summary>
        private static readonly int[] StorePageTitleIds = new int[]{ 746, 835, 745, 2176, 3388, 5182, 5183 };

        /// <summary>
        /// Indexed by (int)ShipUpgradeType.
        /// </summary>
        private static readonly int[] ShipUpgradeTypeIds = new int[] { -1, 3523, 3522, 3520, 3464, 3690, 3690, 3690, 3690 };

        /// <summary>
        /// Indexed by (int)ShipUpgradeSlotType. It is a separate table from ShipUpgradeTypeIds, so
        /// the two enums can map differently.
        /// </summary>
        private static readonly int[] ShipUpgradeSlotTypeIds = new int[] { -1, 3523, 3522, 3699, 3697, 3700, 3698, 3464, 3690 };

        /// <summary>
        /// Indexed by (int)ShipDuelDamageType.
        /// </summary>
        private static readonly int[] ShipDuelDamageTypeIds = new int[] { 3522, 3523, 3390, 3820, 3821 };

        /// <summary>
        /// Indexed by (int)RankType. GetStatString routes RankType values here.
        /// </summary>
        private static readonly int[] RankTypeIDs = new int[]
        {
            343, // None
            4804, // Conscript
            4805, // Volunteer
            4806, // Vagrant
        };

		/// <summary>
		/// Indexes the array directly, with none of the upper-bound check GetDamageTypeString has.
		/// </summary>
		public static DatabaseString GetDamageTypeDatabaseString( DamageType type )
		{
			return DamageTypeStrings[(int)type];
		}

		public static string GetText(int id)
		{
			return StringTableManager.GetText(StringTableType.Gui, id);
		}

        public static string GetText(int id, Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, id, gender);
        }

		public static string FormatWithLinks(int id, params object[] parameters)
		{
			return FormatWithLinks(id, Gender.Neuter, parameters);
		}

		/// <summary>
		/// Uses GlossaryInsertParams.ForAllCached when inserting glossary links.
		/// GetTextWithLinks(id, gender) uses ForMechanicsCached instead.
		/// </summary>
		public static string FormatWithLinks(int id, Gender gender, params object[] parameters)
		{
			try
			{				
				// The text is looked up and linked first, then the parameters fill its
				// placeholders. A placeholder index beyond the parameters raises the
				// FormatException caught below.
				return string.Format(TextUtils.CurrentCulture, GetTextWithLinks(id, GlossaryInsertParams.ForAllCached, gender), parameters);
			}
			catch (FormatException e)
			{
				Debug.LogException(e);

				return string.Empty;
			}
		}
		
		/// <summary>
		/// The gender-aware overload takes Gender before the id, so its leading enum argument picks
		/// it over Format(int, params object[]).
		/// </summary>
		public static string Format(Gender gender, int id, params object[] parameters)
		{
			try
			{
				return string.Format(TextUtils.CurrentCulture, GetText(id, gender), parameters);
			}
			catch (FormatException e)
			{
				Debug.LogException(e);

				return string.Empty;
			}
		}

		public static string Format(int id, params object[] parameters)
		{
			try
			{				
				return string.Format(TextUtils.CurrentCulture, GetText(id), parameters);
			}
			catch (FormatException e)
			{
				Debug.LogException(e);

				return string.Empty;
			}
		}

        /// <summary>
        /// Joins a and b using the joiner text found under joinerId.
        /// </summary>
        public static string JoinFormat(int joinerId, string a, string b)
        {
            return TextUtils.JoinFormat(GetText(joinerId), a, b);
        }
        
        public static string GetTextWithLinks(int id, Gender gender = Gender.Neuter)
        {
            return GetTextWithLinks(id, GlossaryInsertParams.ForMechanicsCached, gender);
        }

        public static string GetTextWithLinks(int id, GlossaryInsertParams glossaryParams, Gender gender = Gender.Neuter)
        {
            string stringTableText = StringTableManager.GetText(StringTableType.Gui, id, gender);
            // Glossary link tags are added after the gendered lookup, so they apply to the final
            // text.
            stringTableText = Glossary.AddUrlTags(stringTableText, glossaryParams);

            return stringTableText;
        }

        public static string ObfuscatedValue()
        {
            return GetText(1980);
        }

        public static string Obfuscate(int value)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : IntUtils.ToStringLocal(value);
        }

        public static string Obfuscate(int value, string format)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : IntUtils.ToStringLocal(value, format);
        }

        public static string Obfuscate(uint value)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : UIntUtils.ToStringLocal(value);
        }
        public static string Obfuscate(uint value, string format)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : UIntUtils.ToStringLocal(value, format);
        }
        public static string Obfuscate(float value, string format)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : FloatUtils.ToStringLocal(value, format);
        }

        public static string Obfuscate(double value, string format)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : DoubleUtils.ToStringLocal(value, format);
        }

        public static string Obfuscate(string value)
        {
            return GodChallengeGameData.DoObfuscateNumbers ? ObfuscatedValue() : value;
        }

		/// <summary>
		/// In tactical mode, an action whose base time is below ImmediateTimeThreshold shows as
		/// zero. For example, a seconds value of 2.5 with a baseSeconds under the threshold still
		/// displays as 0. Outside that case, seconds is shown unchanged.
		/// </summary>
		public static string CombatTime(float seconds, float baseSeconds)
		{
			// Force immediate (but non-zero) inputs to show as instant in tactical mode.
			if ((TacticalModeManager.IsTacticalModeEnabled) && (baseSeconds < TacticalModeManager.ImmediateTimeThreshold))
			{
				return CombatTime(0f);
			}

			// Otherwise, show inputs as-is.
			return CombatTime(seconds);
		}

		public static string CombatTime(float seconds)
		{
			return CombatTime(seconds, @"#0.0");
		}
		
        /// <summary>
        /// The round-based option shows whole rounds and ignores format. Any other option shows
        /// seconds in the given format.
        /// </summary>
        public static string CombatTime(float seconds, string format)
        {
            if (GameState.Option.TacticalMode == Game.GameData.TacticalMode.RoundBased)
            {
                return Rounds(seconds);
            }
            else
            {
                return Seconds(seconds, format);
            }
        }

        public static string Rounds(float seconds)
        {
            int rounds = Mathf.Max(0, TacticalModeManager.SecondsToRounds(seconds));
            return Format(TextUtils.SwitchPlural(3797, 3798, rounds), Obfuscate(rounds));
        }

        public static string Seconds(float seconds)
        {
            return Seconds(seconds, @"#0.0");
        }

        public static string Seconds(float seconds, string format)
        {
            // Seconds + "s"
            return Format(211, FloatUtils.ToStringObfuscate(seconds, format));
        }

        public static string Comma()
        {
            return GetText(2036); // comma
        }

        public static string FormatMoney(OnyxInt amount)
        {
            // The currency sprite tag comes before the amount, which uses "#,##0" grouping with no
            // decimals.
            return TextTagging.CreateTintedSpriteTag("icon_ship_currency") + amount.ToStringObfuscate("#,##0");
        }

        public static string FormatMoneyColored(OnyxInt amount)
        {
            // With no PlayerCharacter, or when the player can't afford the amount, the Debit
            // colour is used. Otherwise the Currency colour is used.
            Color textColor = UIGlobalColor.Instance.Get(GameState.PlayerCharacter && GameState.PlayerCharacter.CanAfford(amount) ? PresetColor.Currency : PresetColor.Debit);
            return TextTagging.ColorizeText(FormatMoney(amount), textColor);
        }

        public static string RightClickForDetails()
        {
            // Wraps the hint in the preset colour's open tag and a closing </color> tag.
            // HoldShiftForMore and the Already... helpers follow the same pattern.
            return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.DarkTextForDarkBg) + GetText(1796) + "</color>";
        }

        public static string HoldShiftForMore()
        {
            return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.DarkTextForDarkBg) + GetText(2888) + "</color>";
        }

        public static string GetPlayerStatString( object statObject )
        {
            // Uses the player character's gender to choose gendered forms.
            return GetStatString( statObject, CharacterStatsUtility.GetGender( GameState.PlayerCharacter ) );
        }

        public static string GetStatString( object statObject, Gender gender )
        {
            // First stage: Guid, AttributeType, Race, Subrace, Gender and ShipCrewJobType keys are
            // replaced by their game data objects and then fall through to the name checks below.
            // RankType and DamageType return their strings at once.
            if( statObject is System.Guid )
            {
                statObject = ResourceManager.GetGameDataObject( (System.Guid)statObject );
            }
            else if( statObject is AttributeType )
            {
                statObject = CustomGameDataLookup.GetAttributeGameDataObject( (AttributeType)statObject );
            }
            else if( statObject is Race )
            {
                statObject = CustomGameDataLookup.GetRace( (Race)statObject );
            }
            else if( statObject is Subrace )
            {
                statObject = CustomGameDataLookup.GetSubrace( (Subrace)statObject );
            }
            else if( statObject is Gender )
            {
                statObject = CustomGameDataLookup.GetGenderDataObject( (Gender)statObject );
            }
            else if( statObject is ShipCrewJobType )
            {
                statObject = CustomGameDataLookup.GetShipCrewJobDataObject( (ShipCrewJobType)statObject );
            }
            else if( statObject is RankType )
            {
                return GetRankTypeString( (RankType)statObject );
            }
            else if( statObject is DamageType )
            {
                return GetDamageTypeString( (DamageType)statObject );
            }

            // Catches a null argument as well as any conversion above that produced null.
            if( statObject == null )
            {
                return string.Empty;
            }

            // The stat-check name is tried before IDisplayName, so an object implementing both
            // uses GetNameForStatCheck.
            IStatCheckDisplayName statCheck = statObject as IStatCheckDisplayName;
            if( statCheck != null )
            {
                return statCheck.GetNameForStatCheck( gender );
            }

            IDisplayName displayName = statObject as IDisplayName;
            if( displayName != null )
            {
                // Passes true to GetNameOrTooltippedIcon along with the gender.
                return TextUtils.GetNameOrTooltippedIcon( displayName, true, gender );
            }

            // DefenseType and Axis have no data object, so they are checked only after the
            // interface checks fail.
            if( statObject is DefenseType )
            {
                return GetDefenseTypeString( (DefenseType)statObject );
            }

            if( statObject is Axis )
            {
                return GetReputationAxisString( (Axis)statObject );
            }

            if( statObject is int )
            {
                return IntUtils.ToStringObfuscate( (int)statObject );
            }

            if( statObject is OnyxInt )
            {
                return ( (OnyxInt)statObject ).ToStringObfuscate();
            }

            return statObject.ToString();
        }

        public static int GetGenderStringId( Gender gender )
		{
			return GenderIDs[(int)gender];
		}

		public static string GetGenderString(Gender gender)
		{
			return GetString(GenderIDs, (int)gender);
		}

		/// <summary>
		/// Returns the attribute data's DisplayName string ID rather than resolved text.
		/// GetAttributeTypeString resolves it.
		/// </summary>
		public static int GetAttributeTypeID( AttributeType attribute )
		{
			AttributeGameData data = CustomGameDataLookup.GetAttributeGameDataObject( attribute );
			return data.DisplayName;
		}

		public static string GetAttributeTypeString( AttributeType attribute )
		{
			return GuiStringTable.GetText( GetAttributeTypeID( attribute ) );
		}

        public static string GetAttributeTypeShortString(AttributeType attribute)
        {
            return CustomGameDataLookup.GetAttributeGameDataObject(attribute).GetShortName();
        }

        public static int GetAttributeDescriptionID( AttributeType attributeScoreType )
        {
            var type = CustomGameDataLookup.GetAttributeGameDataObject( attributeScoreType );
            return type.Description;
        }

        public static string GetAttributeDescriptionString( AttributeType attributeScoreType )
        {
            var type = CustomGameDataLookup.GetAttributeGameDataObject( attributeScoreType );
            return type.GetDescription();
        }

        /// <summary>
        /// The fixed order in which attributes are listed for display.
        /// </summary>
        public static readonly AttributeType[] AttributeDisplayOrder = new []
        {
            AttributeType.Might,
            AttributeType.Constitution,
            AttributeType.Dexterity,
            AttributeType.Perception,
            AttributeType.Intellect,
            AttributeType.Resolve,
        };
        
        public static DatabaseString GetDefenseTypeDatabaseString( DefenseType defenseType )
        {
            // Returns null rather than throwing for a value past the end of DefenseTypeStrings.
            return ( (int)defenseType < DefenseTypeStrings.Length ) ? DefenseTypeStrings[(int)defenseType] : null;
        }

		public static string GetDefenseTypeString( DefenseType defenseType )
		{
			return GetString( DefenseTypeStrings, (int)defenseType );
		}

        public static string GetDefenseTypeShortString( DefenseType defenseType )
        {
            return GetString(DefenseTypeShortIDs, (int)defenseType);
        }
        
        public static DatabaseString GetDefenseTypeDescriptionDatabaseString( DefenseType defenseType )
        {
            // Returns a new DatabaseString regardless of defenseType.
            return new DatabaseString();
        }

        public static string GetDefenseTypeDescription( DefenseType defenseType )
        {
            return string.Empty;
        }

		public static string GetDamageTypeString( DamageType damageType )
		{
			return GetString( DamageTypeStrings, (int)damageType );
		}

        public static string GetCombatLogDamageTypeString(DamageType damageType)
        {
            return GetString(CombatLogDamageTypeIDs, (int)damageType);
        }

        public static string GetCombatLogAttackRollString(HitType hitType)
        {
            return GetString(CombatLogAttackRollTypeIDs, (int)hitType);
        }

        public static string GetArmorCategoryString( ArmorCategory category )
		{
			return GetString( ArmorCategoryIDs, (int)category );
		}

        public static string GetShieldCategoryString( ShieldType category )
        {
            return GetString( ShieldCategoryIDs, (int)category );
        }

        public static string GetEquipmentSlotString( EquipmentSlot slot )
		{
			return GetString( EquipmentSlotIDs, (int)slot );
		}

		public static string GetRelativeBearingString( ShipCombatRelativeBearing relativeBearing )
		{
			return GetString( RelativeBearingIDs, (int)relativeBearing );
		}

		public static string GetShipWagesRateString( ShipSupplyRate rate )
		{
			return GetString( ShipWageRateIDs, (int)rate );
		}

		public static string GetShipRationsRateString( ShipSupplyRate rate )
		{
			return GetString( ShipRationRateIDs, (int)rate );
		}

		/// <summary>
		/// value is a bit set of not-ready reasons. Each NotReadyValue from None up to Count is
		/// tested against its mask, and one line is added for each set bit whose data has a
		/// non-negative TooltipExplanation. For NotEnoughAccruedResource, the class's accrued
		/// resource name fills the explanation's {0}, so characterClass is read only in that case.
		/// TrimEnd removes the final line break, and a value of 0 yields an empty string.
		/// </summary>
		public static string GetNotReadyString( int value, Gender gender, CharacterClassGameData characterClass )
		{
			StringBuilder text = new StringBuilder();

			for( NotReadyValue notReadyValue = NotReadyValue.None; notReadyValue < NotReadyValue.Count; notReadyValue++ )
			{
				if( ( value & GenericAbility.NotReadyMask( notReadyValue ) ) != 0 )
				{
					WhyNotReadyData data = AbilityManager.GetNotReadyData( notReadyValue );
					if( data.TooltipExplanation >= 0 )
					{
						string autoEndExplanation = data.GetTooltipExplanation();

						if( data.Value == NotReadyValue.NotEnoughAccruedResource )
						{
							autoEndExplanation = string.Format( data.GetTooltipExplanation(), characterClass.GetAccruedResourceName() );
						}

						text.AppendLine( autoEndExplanation );
					}
				}
			}

			return text.ToString().TrimEnd();
		}

		private static bool StringExists( int[] strings, int index )
		{
			// False both past the end of the array and for a -1 entry.
			return ( index < strings.Length ) && ( strings[index] != -1 );
		}

        private static string GetString(int[] strings, int index)
        {
            // Only the upper bound is checked. An index past the end yields an empty string
            // instead of an exception.
            return (index < strings.Length) ? GetText(strings[index]) : string.Empty;
        }

        private static string GetString(DatabaseString[] strings, int index)
        {
            // Same bound rule as the int[] overload, resolving text through the DatabaseString
            // itself.
            return (index < strings.Length) ? strings[index].GetText() : string.Empty;
        }

        private static string GetString(int[] strings, int index, Gender gender)
        {
            // Gendered version of the int[] lookup.
            return (index < strings.Length) ? GetText(strings[index], gender) : string.Empty;
        }

        public static string GetDifficultyString(GameDifficulty difficulty)
        {
            return GetString(DifficultyStrings, (int)difficulty);
        }

        public static DatabaseString GetDifficultyDatabaseString(GameDifficulty difficulty)
        {
            return DifficultyStrings[(int)difficulty];
        }

        /// <summary>
        /// strength is a raw index into FactionRepStrengthIDs. For example, 3 resolves the fourth
        /// entry, and 6 or more returns an empty string.
        /// </summary>
        public static string GetFactionRepStrengthString(int strength)
        {
            return GetString(FactionRepStrengthIDs, strength);
        }

        /// <summary>
        /// Callers can check this first to skip modes whose entry is -1.
        /// </summary>
        public static bool ModTriggerModeStringExists(ItemModTriggerMode mode)
        {
            return StringExists(ModTriggerModeIDs, (int)mode);
        }

        public static string GetModTriggerModeString(ItemModTriggerMode mode)
        {
            return GetString(ModTriggerModeIDs, (int)mode);
        }

        public static string GetDozensResultString(Game.Minigames.Dozens.Result result)
        {
            return GetString(DozensResults, (int)result);
        }

        public static string GetOrlanResultString(Game.Minigames.OrlansHead.Result result)
        {
            return GetString(OrlansResults, (int)result);
        }

        public static string GetAutoAttackTypeDesc(AutoAttackType autoAttackType)
        {
            return GetString(AutoAttackTypeDescIds, (int)autoAttackType);
        }

        public static string GetStoreTypeTitle(UIStorePageType tab)
        {
            return GetString(StorePageTitleIds, (int)tab);
        }

        public static string GetReputationAxisString(Axis type)
        {
            return GetString(ReputationAxisIDs, (int)type);
        }

        public static string GetShipUpgradeTypeName(ShipUpgradeType type)
        {
            return GetString(ShipUpgradeTypeIds, (int)type);
        }

        public static string GetShipUpgradeSlotName(ShipUpgradeSlotType type)
        {
            return GetString(ShipUpgradeSlotTypeIds, (int)type);
        }

        public static string GetShipDamageTypeString(ShipDuelDamageType type)
        {
            return GetString(ShipDuelDamageTypeIds, (int)type);
        }

        public static string GetRankTypeString(RankType type)
        {
            return GetString(RankTypeIDs, (int)type);
        }

        public static string GetChangeStrengthString(ChangeStrengthGameData type)
        {
            // Returns the fixed marker text when type is null or its DisplayName is negative.
            return ((type != null) && IsValidStringID(type.DisplayName)) ? GetText(type.DisplayName) : "*UnknownChangeStrength*";
        }

        public static string FormatReputationChangeStrength(ChangeStrengthGameData type, string factionName)
        {
            // The faction name fills the FormatString text, with the same marker fallback when the
            // data or its ID is missing.
            return ((type != null) && IsValidStringID(type.FormatString)) ? Format(type.FormatString, factionName) : "*UnknownReputationChangeStrengthFormat*";
        }

        /// <summary>
        /// Values run from 0 to 4 and match positions in RelativeRatingIDs.
        /// </summary>
        public enum RelativeRating : int
        {
            VERY_LOW = 0,
            LOW = 1,
            AVERAGE = 2,
            HIGH = 3,
            VERY_HIGH = 4,
        }

        public static string GetRelativeRatingString(RelativeRating type)
        {
            return GetString(RelativeRatingIDs, (int)type);
        }

        public static string GetHitTypeString( HitType type )
        {
            // Only these four HitType values have text here. Any other value returns an empty
            // string.
            if( type == HitType.None )
            {
                return GuiStringTable.GetText( 54 );
            }
            else if( type == HitType.Graze )
            {
                return GuiStringTable.GetText( 55 );
            }
            else if( type == HitType.Crit )
            {
                return GuiStringTable.GetText( 56 );
            }
            else if( type == HitType.Hit )
            {
                return GuiStringTable.GetText( 330 );
            }

            return string.Empty;
        }

        public static string GetAttackRangeText( AttackRangeCategory range )
        {
            // Melee, Ranged and None are handled. Any other category throws
            // NotImplementedException.
            switch( range )
            {
                case AttackRangeCategory.Melee:
                    return GetText( 3042 );

                case AttackRangeCategory.Ranged:
                    return GetText( 3043 );

                case AttackRangeCategory.None:
                    return GetText( 1014 );
            }

            throw new NotImplementedException();
        }

        public static string FormatSpellLevel( CharacterClassGameData abilityClass, int spellLevel )
        {
            // A level of zero or below uses string 3937 with no ordinal. Higher levels use string
            // 1485 with Ordinal.Get. For example, level 2 passes Ordinal.Get(2) along with the
            // class's plural spell identifier, itself formatted with the class name.
            if( spellLevel <= 0 )
            {
                return GuiStringTable.Format( 3937, StringUtility.Format( abilityClass.GetSpellIdentifierStringPlural(), abilityClass.GetDisplayName( Gender.Neuter ) ) );
            }

            return GuiStringTable.Format( 1485, Ordinal.Get( spellLevel ), StringUtility.Format( abilityClass.GetSpellIdentifierStringPlural(), abilityClass.GetDisplayName( Gender.Neuter ) ) );
        }

        public static string AlreadyHaveAbility()
        {
            return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.DarkTextForDarkBg) + GuiStringTable.GetText(4013) + "</color>";
        }

        public static string GrimoireAbility()
        {
            // Wraps string 409 in square brackets before colouring it.
            return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.DarkTextForDarkBg) + StringUtility.Format( "[{0}]", GuiStringTable.GetText(409) ) + "</color>";
        }

        public static string AlreadyUpgradedAbility()
        {
            return UIGlobalColor.Instance.GetColorOpenTag(PresetColor.DarkTextForDarkBg) + GuiStringTable.GetText(4014) + "</color>";
        }

        public static string MutuallyExclusiveAbility()
        {
            return TextTagging.ColorizeText(GuiStringTable.GetText(4824), Color.red);
        }

        public static string MutuallyExclusiveWithAbiilty(string text)
        {
            // The given text fills placeholder {0} of string 4825, and the whole result is
            // coloured red. The next three helpers do the same with their own strings.
            return TextTagging.ColorizeText(string.Format(GuiStringTable.GetText(4825), text), Color.red);
        }

        public static string RequiresSubclass(string text)
        {
            return TextTagging.ColorizeText(string.Format(GuiStringTable.GetText(4826), text), Color.red);
        }

        public static string InvalidSubclass(string text)
        {
            return TextTagging.ColorizeText(string.Format(GuiStringTable.GetText(4827), text), Color.red);
        }

        public static string RequiresAbility(string text)
        {
            return TextTagging.ColorizeText(string.Format(GuiStringTable.GetText(4828), text), Color.red);
        }

        /// <summary>
        /// whether the id is a valid id (negative ids are considered invalid)
        /// </summary>
        /// <param name="id">string id</param>
        /// <returns>whether the id is an id</returns>
        public static bool IsValidStringID(int id)
        {
            // Zero counts as valid, so only negative IDs such as -1 are rejected.
            return id >= 0;
        }
    }
}
