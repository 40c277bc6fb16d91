/*
 * Describes one character template as game data and derives the stats the game shows for it.
 * CharacterStatsGameData gets a CharacterStatsComponent in AssignComponentLinks and exposes its
 * fields through read-only forwarding properties. It then computes health, defenses, accuracy and
 * attributes either from the template alone or, when a CharacterStats instance is passed, from
 * that live character. CharacterStatsGameDataReference holds a Guid and resolves it lazily through
 * ResourceManager. It caches the result and falls back to the shared Empty object, so callers keep
 * getting an object even when the lookup fails.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    #region GameData

    /// <summary>
    /// Game-data object whose values live in an attached CharacterStatsComponent. The forwarding
    /// properties below read that component, so AssignComponentLinks must have run before any of
    /// them is used.
    /// </summary>
    public class CharacterStatsGameData : GameDataObject, IHasCharacterClasses, IDisplayName, IGender
    {
        /// <summary>
        /// Type identifier that CharacterStatsGameDataReference parses into its list of compatible
        /// data types.
        /// </summary>
        public const string DataTypeID = "48c4ccd4-1767-42d1-9485-8401c6a7bafb";
		public const string BundleName = "characters";

        #region Static
        /// <summary>
        /// Lazily created placeholder that Empty returns and that the reference falls back to when
        /// a lookup fails.
        /// </summary>
        private static CharacterStatsGameData s_empty;
        /// <summary>
        /// Built on first access and initialised with InitEmptyGameDataObject; every later access
        /// returns the same instance. It hides the base class's Empty, so the static type used at
        /// the call site decides which placeholder is returned.
        /// </summary>
        public static new CharacterStatsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CharacterStatsGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }
        #endregion

		/// <summary>
		/// Assigned only in AssignComponentLinks; every forwarding property from here to
		/// IsNamedCharacter dereferences it.
		/// </summary>
		public CharacterStatsComponent CharacterStatsComponent { get; private set; }
        public int DisplayName { get { return CharacterStatsComponent.DisplayName; } }
		public string GetDisplayName() { return CharacterStatsComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return CharacterStatsComponent.GetDisplayName(gender); }
		public Gender Gender { get { return CharacterStatsComponent.Gender; } }
		public RaceGameData Race { get { return CharacterStatsComponent.Race; } }
		public System.Guid RaceID { get { return CharacterStatsComponent.RaceID; } }
		public SubraceGameData Subrace { get { return CharacterStatsComponent.Subrace; } }
		public System.Guid SubraceID { get { return CharacterStatsComponent.SubraceID; } }
		public CultureGameData Culture { get { return CharacterStatsComponent.Culture; } }
		public System.Guid CultureID { get { return CharacterStatsComponent.CultureID; } }
		public CharacterProgressionTableGameData CharacterProgressionTable { get { return CharacterStatsComponent.CharacterProgressionTable; } }
		public System.Guid CharacterProgressionTableID { get { return CharacterStatsComponent.CharacterProgressionTableID; } }
		public int BaseClassLevel { get { return CharacterStatsComponent.BaseClassLevel; } }
		public SpeakerGameData Speaker { get { return CharacterStatsComponent.Speaker; } }
		public System.Guid SpeakerID { get { return CharacterStatsComponent.SpeakerID; } }
		public ArmorMaterial NakedArmorMaterial { get { return CharacterStatsComponent.NakedArmorMaterial; } }
		public CreatureTypeGameData CreatureTypeGD { get { return CharacterStatsComponent.CreatureTypeGD; } }
		public System.Guid CreatureTypeGDID { get { return CharacterStatsComponent.CreatureTypeGDID; } }
		public BestiaryEntryGameData BestiaryEntry { get { return CharacterStatsComponent.BestiaryEntry; } }
		public System.Guid BestiaryEntryID { get { return CharacterStatsComponent.BestiaryEntryID; } }
		public BackgroundGameData Background { get { return CharacterStatsComponent.Background; } }
		public System.Guid BackgroundID { get { return CharacterStatsComponent.BackgroundID; } }
		public List<KeywordGameData> Keywords { get { return CharacterStatsComponent.Keywords; } }
		public int BaseMight { get { return CharacterStatsComponent.BaseMight; } }
		public int BaseConstitution { get { return CharacterStatsComponent.BaseConstitution; } }
		public int BaseDexterity { get { return CharacterStatsComponent.BaseDexterity; } }
		public int BasePerception { get { return CharacterStatsComponent.BasePerception; } }
		public int BaseIntellect { get { return CharacterStatsComponent.BaseIntellect; } }
		public int BaseResolve { get { return CharacterStatsComponent.BaseResolve; } }
		public SkillValue[] SkillsList { get { return CharacterStatsComponent.SkillsList; } }
		public bool ImmuneToEngagement { get { return CharacterStatsComponent.ImmuneToEngagement; } }
		public bool ImmuneToAttacks { get { return CharacterStatsComponent.ImmuneToAttacks; } }
		public PerceptionAdjustment PerceptionType { get { return CharacterStatsComponent.PerceptionType; } }
		public StealthDetectionGameData StealthDetection { get { return CharacterStatsComponent.StealthDetection; } }
		public System.Guid StealthDetectionID { get { return CharacterStatsComponent.StealthDetectionID; } }
		public ChangeStrengthGameData StealingAdjustment { get { return CharacterStatsComponent.StealingAdjustment; } }
		public System.Guid StealingAdjustmentID { get { return CharacterStatsComponent.StealingAdjustmentID; } }
		public int StartingMaxEngageableEnemyCount { get { return CharacterStatsComponent.StartingMaxEngageableEnemyCount; } }
		public float StartingAttackSpeedMultiplier { get { return CharacterStatsComponent.StartingAttackSpeedMultiplier; } }
		public float StartingRateOfFireMultiplier { get { return CharacterStatsComponent.StartingRateOfFireMultiplier; } }
		public float StartingReloadTimeMultiplier { get { return CharacterStatsComponent.StartingReloadTimeMultiplier; } }
		public PersonalityGameData Personality { get { return CharacterStatsComponent.Personality; } }
		public System.Guid PersonalityID { get { return CharacterStatsComponent.PersonalityID; } }
		public AnimationAudioEventListGameData AnimationAudioEventList { get { return CharacterStatsComponent.AnimationAudioEventList; } }
		public System.Guid AnimationAudioEventListID { get { return CharacterStatsComponent.AnimationAudioEventListID; } }
		public int MinLevelAdjustment { get { return CharacterStatsComponent.MinLevelAdjustment; } }
		public int MaxLevelAdjustment { get { return CharacterStatsComponent.MaxLevelAdjustment; } }
		public bool IsNamedCharacter { get { return CharacterStatsComponent.IsNamedCharacter; } }

		#region Component Management
		/// <summary>
		/// Runs the base linking first so the component lookup below can see the linked components.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// When no CharacterStatsComponent is attached, the placeholder
			// CharacterStatsComponent.Empty is stored instead of null. The forwarding properties
			// then read the placeholder's values.
			CharacterStatsComponent = GetComponent(typeof(CharacterStatsComponent)) as CharacterStatsComponent;
			if (CharacterStatsComponent == null)
				{ CharacterStatsComponent = CharacterStatsComponent.Empty; }
		}
		#endregion

		#region Properties
		/// <summary>
		/// Picks the base stats template by priority. The creature type's BaseStats come first;
		/// next come the progression table's default class BaseStats; BaseStatsGameData.Empty is
		/// used when neither is set.
		/// </summary>
		public BaseStatsGameData DefaultBaseStats
		{
			get
			{
				// A creature type wins even when a progression table with a default class is also
				// set.
				if (!IsNullOrEmpty(CreatureTypeGD))
				{
					return CreatureTypeGD.BaseStats;
				}
				else if (!IsNullOrEmpty(CharacterProgressionTable) && !IsNullOrEmpty(CharacterProgressionTable.DefaultClass))
				{
					return CharacterProgressionTable.DefaultClass.BaseStats;
				}
				else
				{
					return BaseStatsGameData.Empty;
				}
			}
		}
		#endregion

		#region Custom Functions
		/// <summary>
		/// Level of the template itself, taken straight from BaseClassLevel; live characters use
		/// CharacterStats.Level instead (see CalculateBaseDefense).
		/// </summary>
		public int GetCharacterLevel()
		{
			int retLevel = BaseClassLevel;
			return retLevel;
		}

		/// <summary>
		/// Level 1 gives MaxHealth, and each further level adds HealthPerLevel; the difficulty
		/// multiplier is applied last. Example: MaxHealth 40, HealthPerLevel 10 and level 3 give
		/// (40 + 2 × 10) = 60 before the multiplier.
		/// </summary>
		public float GetBaseMaxHealth(int level, bool isPartyMember)
		{
			return (DefaultBaseStats.MaxHealth + (level - 1) * DefaultBaseStats.HealthPerLevel) * CharacterStatsUtility.GetDifficultyHealthMult(isPartyMember);
		}

		/// <summary>
		/// Base defense before level and attribute bonuses. With no instance it reads the
		/// template's DefaultBaseStats. With an instance it uses that character's creature type, or
		/// else it averages the base defenses of the classes the character has. The breakdown
		/// argument is not read here.
		/// </summary>
		public int CalculateBaseStatsBaseDefense(DefenseType defenseType, CharacterStats instance, StatBreakdown breakdown = null)
		{
			if (instance != null)
			{
				// A creature type on the live character replaces the class-based average
				// completely.
				if (!IsNullOrEmpty(instance.CreatureType))
				{
					return instance.CreatureType.BaseStats.GetBaseDefense(defenseType);
				}
				
				int baseBonus = 0;
				int classCount = 0;

				// Only classes that are non-empty and whose level data reports HasClass()
				// contribute to the sum and to classCount.
				using (var classLevelDataEnum = instance.GetAllClassLevelData().GetEnumerator())
				{
					while (classLevelDataEnum.MoveNext())
					{
						CharacterClassGameData characterClass = classLevelDataEnum.Current.Key;
						if (!IsNullOrEmpty(characterClass) && classLevelDataEnum.Current.Value.HasClass())
						{
							baseBonus += characterClass.BaseStats.GetBaseDefense(defenseType);
							classCount++;
						}
					}
				}

				// The sum is divided by instance.GetClassCount() using integer division, and only
				// when at least one class contributed. Example: class bases 20 and 35 with a count
				// of 2 give 55 / 2 = 27. With no contributing class the result stays 0.
				if (classCount > 0)
				{
					baseBonus = baseBonus / instance.GetClassCount();
				}
				
				return baseBonus;
			}
			else
			{
				// Template path, used by the bestiary-style lookups in GetPropertyByIndex that
				// pass a null instance.
				return DefaultBaseStats.GetBaseDefense(defenseType);
			}
		}

		/// <summary>
		/// Full base defense: the base value, plus a level bonus, plus attribute bonuses chosen by
		/// defense type. Each part is also recorded in the optional breakdown. The StatBreakdown
		/// helpers return the value they are given, so the total stays correct when breakdown is
		/// null.
		/// </summary>
		public int CalculateBaseDefense(DefenseType defenseType, CharacterStats instance, StatBreakdown breakdown = null)
		{
			// The base line of the breakdown is labelled with the character's class title only
			// when a title string ID exists (not negative).
			if (breakdown != null && instance != null && instance.GetClassTitleStringID() >= 0)
			{
				breakdown.OverrideBaseValueString = instance.CharacterClassTitle;
			}

			int defense = StatBreakdown.SetBaseValue(breakdown, CalculateBaseStatsBaseDefense(defenseType, instance, breakdown));
			// The level comes from the live character when one is given; otherwise the template's
			// BaseClassLevel is used.
			defense += StatBreakdown.AddAdditiveBonus(breakdown, CharacterStatsUtility.GetDefenseBonusFromLevel(instance == null ? GetCharacterLevel() : instance.Level), StringTableType.Gui, 373);

			// Deflect draws on Resolve through its own deflection bonus curve. Fortitude, Reflex
			// and Will each add two attribute bonuses through AddBaseDefenseBonus. Any other
			// DefenseType gets no attribute bonus.
			switch (defenseType)
			{
				case DefenseType.Deflect:
					defense += StatBreakdown.AddAdditiveBonus(breakdown, CharacterStatsUtility.GetStatBonusDeflection(instance == null ? CalculateBaseAttribute(AttributeType.Resolve) : instance.CalculateAttribute(AttributeType.Resolve, null)), StringTableType.Gui, GuiStringTable.GetAttributeTypeID(AttributeType.Resolve));
					break;
				case DefenseType.Fortitude:
					defense += AddBaseDefenseBonus(AttributeType.Might, instance, breakdown);
					defense += AddBaseDefenseBonus(AttributeType.Constitution, instance, breakdown);
					break;
				case DefenseType.Reflex:
					defense += AddBaseDefenseBonus(AttributeType.Dexterity, instance, breakdown);
					defense += AddBaseDefenseBonus(AttributeType.Perception, instance, breakdown);
					break;
				case DefenseType.Will:
					defense += AddBaseDefenseBonus(AttributeType.Intellect, instance, breakdown);
					defense += AddBaseDefenseBonus(AttributeType.Resolve, instance, breakdown);
					break;
			}
			return defense;
		}

		/// <summary>
		/// Converts one attribute into a defense bonus and records it under the attribute's name.
		/// The attribute comes from the live character, or from CalculateBaseAttribute when there
		/// is none.
		/// </summary>
		private int AddBaseDefenseBonus(AttributeType attribute, CharacterStats instance, StatBreakdown breakdown = null)
		{
			int attributeValue = (instance == null ? CalculateBaseAttribute(attribute) : instance.CalculateAttribute(attribute, null));
			return StatBreakdown.AddAdditiveBonus(breakdown, CharacterStatsUtility.GetStatDefenseTypeBonus(attributeValue), StringTableType.Gui, GuiStringTable.GetAttributeTypeID(attribute));
		}

		/// <summary>
		/// Template accuracy for display, without any live character. It adds the level bonus, the
		/// bonus from raw BasePerception and the larger of the melee and ranged accuracy bonuses. A
		/// difficulty adjustment is added only when a game state exists. Race and culture
		/// perception modifiers are not included here.
		/// </summary>
		public int CalculateBaseAccuracyForBestiary()
		{
			int accuracy = 0;
			accuracy += CharacterStatsUtility.GetAccuracyBonusFromLevel(BaseClassLevel);
			accuracy += CharacterStatsUtility.GetStatBonusAccuracy(BasePerception);
			// Only the higher of the two bonuses counts. Example: melee 5 and ranged 10 add 10.
			accuracy += Mathf.Max(DefaultBaseStats.MeleeAccuracyBonus, DefaultBaseStats.RangedAccuracyBonus);

			// The current difficulty, cast to int, indexes the enemy difficulty adjustments table.
			// Without a GameState.Instance, for example outside a running game, no difficulty
			// adjustment is added.
			if (GameState.Instance)
				{ accuracy += GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].AccuracyBonus; }
			return accuracy;
		}

		/// <summary>
		/// Template attribute: the base value plus the race and culture modifiers, clamped to at
		/// least 1. Example: base 10, race −2 and culture −10 give −2, which is returned as 1.
		/// </summary>
		public int CalculateBaseAttribute(AttributeType attribute)
		{
			switch(attribute)
			{
				case AttributeType.Constitution:
					return Mathf.Max(1, BaseConstitution + Race.Constitution + Culture.Constitution);
				case AttributeType.Dexterity:
					return Mathf.Max(1, BaseDexterity + Race.Dexterity + Culture.Dexterity);
				case AttributeType.Intellect:
					return Mathf.Max(1, BaseIntellect + Race.Intellect + Culture.Intellect);
				case AttributeType.Might:
					return Mathf.Max(1, BaseMight + Race.Might + Culture.Might);
				case AttributeType.Perception:
					return Mathf.Max(1, BasePerception + Race.Perception + Culture.Perception);
				case AttributeType.Resolve:
					return Mathf.Max(1, BaseResolve + Race.Resolve + Culture.Resolve);
				// Attribute types outside the six handled above throw.
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Armor rating comes only from an attached EquipmentSetComponent, with no character
		/// instance. Without one the rating is 0 and the breakdown is left untouched.
		/// </summary>
		public float CalculateArmorRating(DamageType dmgType, StatBreakdown breakdown = null)
		{
			EquipmentSetComponent equipmentSet = GetComponent<EquipmentSetComponent>();
			if (equipmentSet != null)
			{
				return equipmentSet.CalculateArmorRating(dmgType, null, breakdown);
			}
			return 0;
		}

		/// <summary>
		/// Returns one display stat of the template as text, chosen by IndexableStat. The defense
		/// and accuracy values are template values computed with no live character. Stats without a
		/// case fall to default and give null.
		/// </summary>
		public string GetPropertyByIndex(IndexableStat stat)
		{
			// Fetched once up front because both armor-rating cases need it.
			EquipmentSetComponent equipmentSet = GetComponent<EquipmentSetComponent>();

			switch (stat)
			{
				case IndexableStat.Name:
					return GetDisplayName(Gender);
				case IndexableStat.Level:
					return GetCharacterLevel().ToStringObfuscate();
				case IndexableStat.Health:
					// Health is shown for the template's own level and for a non-party member,
					// with the "#0" format.
					return GetBaseMaxHealth(GetCharacterLevel(), false).ToStringObfuscate("#0");
				case IndexableStat.Accuracy:
					return CalculateBaseAccuracyForBestiary().ToStringObfuscate();
				case IndexableStat.Might:
					return CalculateBaseAttribute(AttributeType.Might).ToStringObfuscate();
				case IndexableStat.Dexterity:
					return CalculateBaseAttribute(AttributeType.Dexterity).ToStringObfuscate();
				case IndexableStat.Resolve:
					return CalculateBaseAttribute(AttributeType.Resolve).ToStringObfuscate();
				case IndexableStat.Intellect:
					return CalculateBaseAttribute(AttributeType.Intellect).ToStringObfuscate();
				case IndexableStat.Constitution:
					return CalculateBaseAttribute(AttributeType.Constitution).ToStringObfuscate();
				case IndexableStat.Perception:
					return CalculateBaseAttribute(AttributeType.Perception).ToStringObfuscate();
				case IndexableStat.Deflection:
					// A null instance makes CalculateBaseDefense use the template's attributes and
					// BaseClassLevel.
					return CalculateBaseDefense(DefenseType.Deflect, null).ToStringObfuscate();
				case IndexableStat.Fortitude:
					return CalculateBaseDefense(DefenseType.Fortitude, null).ToStringObfuscate();
				case IndexableStat.Reflexes:
					return CalculateBaseDefense(DefenseType.Reflex, null).ToStringObfuscate();
				case IndexableStat.Will:
					return CalculateBaseDefense(DefenseType.Will, null).ToStringObfuscate();
				case IndexableStat.ArmorRating:
					if (equipmentSet != null)
						{ return equipmentSet.CalculateArmorRating(DamageType.All, null).ToStringObfuscate("#0"); }
					else
						{ return 0.ToStringObfuscate(); }
				// Lists only the damage types that differ from the all-damage rating, so the
				// result is empty when every type matches. Without an equipment set the result is
				// string.Empty.
				case IndexableStat.SpecialArmorRatings:
					if (equipmentSet != null)
					{
						float allDamageRating = equipmentSet.CalculateArmorRating(DamageType.All, null);
						List<string> damageRatings = new List<string>();
						// Walks the DamageType values from Slash up to, but not including, Count.
						// This depends on the enum's numeric order.
						for (DamageType damageType = DamageType.Slash; damageType < DamageType.Count; damageType++)
						{
							// Types the equipment is immune to are always listed, with text from
							// GUI string 2187 in place of a number.
							if (equipmentSet.IsImmuneToDamageType(damageType))
								{ damageRatings.Add(GuiStringTable.GetDamageTypeString(damageType) + ": " + GuiStringTable.GetText(2187)); }
							else
							{
								float specificDamageRating = equipmentSet.CalculateArmorRating(damageType, null);
								// Floats are compared exactly, so a type is listed whenever its
								// rating differs from the all-damage rating at all. Example: all 8
								// and pierce 8 is skipped, while pierce 12 is listed.
								if (specificDamageRating != allDamageRating)
									{ damageRatings.Add(GuiStringTable.GetDamageTypeString(damageType) + ": " + specificDamageRating.ToStringObfuscate("#0")); }
							}
						}
						// The entries are joined with the localized comma separator.
						return TextUtils.Join(GuiStringTable.Comma(), damageRatings, true, false);
					}
					else
						{ return string.Empty; }
				case IndexableStat.PrimaryDamage:
					throw new NotImplementedException();
				case IndexableStat.SecondaryDamage:
					throw new NotImplementedException();
				case IndexableStat.Abilities:
					throw new NotImplementedException();
				case IndexableStat.Immunities:
					throw new NotImplementedException();
				case IndexableStat.Resistances:
					throw new NotImplementedException();
				case IndexableStat.Weaknesses:
					throw new NotImplementedException();
				case IndexableStat.Race:
					return Race.GetName();
				// Unhandled stats return null rather than an empty string, so callers must handle
				// null.
				default:
					return null;
			}
		}

		/// <summary>
		/// Builds a class-to-level map once and caches it in m_classLevelData; later changes to the
		/// progression table or BaseClassLevel are not reflected. The default class is always
		/// added. The multiclass is added only when set, and both get BaseClassLevel as their
		/// ClassLevel.
		/// </summary>
		public Dictionary<CharacterClassGameData, CharacterClassLevelData> GetAllClassLevelData()
		{
			if (m_classLevelData == null)
			{
				m_classLevelData = new Dictionary<CharacterClassGameData, CharacterClassLevelData>(2);
				{
					// The default class is stored without an emptiness check, so this needs a
					// progression table that has a DefaultClass key.
					m_classLevelData[CharacterProgressionTable.DefaultClass] = new CharacterClassLevelData(CharacterProgressionTable.DefaultClass);
					m_classLevelData[CharacterProgressionTable.DefaultClass].ClassLevel = BaseClassLevel;
				}
				// If the multiclass is the same object as the default class, the indexer replaces
				// that entry instead of adding a second one.
				if (!IsNullOrEmpty(CharacterProgressionTable.MultiClass))
				{
					m_classLevelData[CharacterProgressionTable.MultiClass] = new CharacterClassLevelData(CharacterProgressionTable.MultiClass);
					m_classLevelData[CharacterProgressionTable.MultiClass].ClassLevel = BaseClassLevel;
				}
			}
			return m_classLevelData;
		}
		private Dictionary<CharacterClassGameData, CharacterClassLevelData> m_classLevelData;

		/// <summary>
		/// Sum of the six base attributes minus 60. Example: all six at 10 give 0, and one raised
		/// to 12 gives 2.
		/// </summary>
		public int GetTotalAttributePoints()
		{
			return BaseConstitution + BaseDexterity + BaseIntellect + BaseMight + BasePerception + BaseResolve - 60;
		}

		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}
		#endregion
	}
    #endregion

    #region Reference
    /// <summary>
    /// Serializable reference to a CharacterStatsGameData by Guid. It resolves the object on first
    /// use and caches it in m_data.
    /// </summary>
    [Serializable]
    public class CharacterStatsGameDataReference : GameDataReference
    {
        /// <summary>
        /// Shared by every reference instance and returned as the same array object by
        /// GetDataTypes, so changing its contents affects all callers.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
                new Guid(CharacterStatsGameData.DataTypeID)
            };

        /// <summary>
        /// Cache of the resolved object; after a failed lookup it holds
        /// CharacterStatsGameData.Empty rather than null.
        /// </summary>
        private CharacterStatsGameData m_data;

		public CharacterStatsGameDataReference() : base () { }

        /// <summary>
        /// Returns the data types that are compatible with this reference
        /// </summary>
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

		/// <summary>
		/// Returns the cached object or resolves it once. The fallback in AssignReference sets
		/// m_data to something other than null, so a failed lookup is not retried on later reads.
		/// </summary>
		public CharacterStatsGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        /// <summary>
        /// Converts through Data, so conversion triggers resolution. Converting a null reference
        /// throws NullReferenceException when .Data is accessed.
        /// </summary>
        public static implicit operator CharacterStatsGameData(CharacterStatsGameDataReference reference)
        {
            return reference.Data;
        }

        #region Data Management
        /// <summary>
        /// The base runs first, then the current ID is looked up in ResourceManager. A missing
        /// object, or an object of another type (the as-cast gives null), falls back to the Empty
        /// placeholder.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CharacterStatsGameData;
            if (m_data == null)
            {
                m_data = CharacterStatsGameData.Empty;
                // During play the ID is also reset to Guid.Empty after a failed lookup. Outside
                // play mode the ID is kept.
                if (Application.isPlaying)
                    { ID = Guid.Empty; }
            }
        }
        #endregion

        #region Component Management
		/// <summary>
		/// Same lazy resolution as Data, but returns the resolved object's component. The shared
		/// properties below go through it, so any of them can trigger the lookup.
		/// </summary>
		public  CharacterStatsComponent CharacterStatsComponent
        {
            get
            {
                if (m_data != null)
				{
					return m_data.CharacterStatsComponent;
				}

                AssignReference();

                return m_data.CharacterStatsComponent;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Every property from here down forwards to the resolved object's component in the same
        /// way as on CharacterStatsGameData.
        /// </summary>
        public int DisplayName
        {
            get
            {
                return CharacterStatsComponent.DisplayName;
            }
        }
		public string GetDisplayName() { return CharacterStatsComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return CharacterStatsComponent.GetDisplayName(gender); }
		public Gender Gender { get { return CharacterStatsComponent.Gender; } }
		public RaceGameData Race { get { return CharacterStatsComponent.Race; } }
		public System.Guid RaceID { get { return CharacterStatsComponent.RaceID;	} }
		public SubraceGameData Subrace { get { return CharacterStatsComponent.Subrace; } }
		public System.Guid SubraceID { get { return CharacterStatsComponent.SubraceID; } }
		public CultureGameData Culture { get { return CharacterStatsComponent.Culture; } }
		public System.Guid CultureID { get { return CharacterStatsComponent.CultureID; } }
		public CharacterProgressionTableGameData CharacterProgressionTable { get { return CharacterStatsComponent.CharacterProgressionTable; } }
		public System.Guid CharacterProgressionTableID { get { return CharacterStatsComponent.CharacterProgressionTableID; } }
		public int BaseClassLevel { get { return CharacterStatsComponent.BaseClassLevel; } }
		public SpeakerGameData Speaker { get { return CharacterStatsComponent.Speaker; } }
		public System.Guid SpeakerID { get { return CharacterStatsComponent.SpeakerID; } }
		public ArmorMaterial NakedArmorMaterial { get { return CharacterStatsComponent.NakedArmorMaterial; } }
		public CreatureTypeGameData CreatureTypeGD { get { return CharacterStatsComponent.CreatureTypeGD; } }
		public System.Guid CreatureTypeGDID { get { return CharacterStatsComponent.CreatureTypeGDID; } }
		public BestiaryEntryGameData BestiaryEntry { get { return CharacterStatsComponent.BestiaryEntry; } }
		public System.Guid BestiaryEntryID { get { return CharacterStatsComponent.BestiaryEntryID; } }
		public BackgroundGameData Background { get { return CharacterStatsComponent.Background; } }
		public System.Guid BackgroundID { get { return CharacterStatsComponent.BackgroundID; } }
		public List<KeywordGameData> Keywords { get { return CharacterStatsComponent.Keywords; } }
		public int BaseMight { get { return CharacterStatsComponent.BaseMight; } }
		public int BaseConstitution { get { return CharacterStatsComponent.BaseConstitution; } }
		public int BaseDexterity { get { return CharacterStatsComponent.BaseDexterity; } }
		public int BasePerception { get { return CharacterStatsComponent.BasePerception; } }
		public int BaseIntellect { get { return CharacterStatsComponent.BaseIntellect; } }
		public int BaseResolve { get { return CharacterStatsComponent.BaseResolve; } }
		public SkillValue[] SkillsList { get { return CharacterStatsComponent.SkillsList; } }
		public bool ImmuneToEngagement { get { return CharacterStatsComponent.ImmuneToEngagement; } }
		public bool ImmuneToAttacks { get { return CharacterStatsComponent.ImmuneToAttacks; } }
		public PerceptionAdjustment PerceptionType { get { return CharacterStatsComponent.PerceptionType; } }
		public StealthDetectionGameData StealthDetection { get { return CharacterStatsComponent.StealthDetection; } }
		public System.Guid StealthDetectionID { get { return CharacterStatsComponent.StealthDetectionID; } }
		public ChangeStrengthGameData StealingAdjustment { get { return CharacterStatsComponent.StealingAdjustment; } }
		public System.Guid StealingAdjustmentID { get { return CharacterStatsComponent.StealingAdjustmentID; } }
		public int StartingMaxEngageableEnemyCount { get { return CharacterStatsComponent.StartingMaxEngageableEnemyCount; } }
		public float StartingAttackSpeedMultiplier { get { return CharacterStatsComponent.StartingAttackSpeedMultiplier; } }
		public float StartingRateOfFireMultiplier { get { return CharacterStatsComponent.StartingRateOfFireMultiplier; } }
		public float StartingReloadTimeMultiplier { get { return CharacterStatsComponent.StartingReloadTimeMultiplier; } }
		public PersonalityGameData Personality { get { return CharacterStatsComponent.Personality; } }
		public System.Guid PersonalityID { get { return CharacterStatsComponent.PersonalityID; } }
		public AnimationAudioEventListGameData AnimationAudioEventList { get { return CharacterStatsComponent.AnimationAudioEventList; } }
		public System.Guid AnimationAudioEventListID { get { return CharacterStatsComponent.AnimationAudioEventListID; } }
		public int MinLevelAdjustment { get { return CharacterStatsComponent.MinLevelAdjustment; } }
		public int MaxLevelAdjustment { get { return CharacterStatsComponent.MaxLevelAdjustment; } }
		public bool IsNamedCharacter { get { return CharacterStatsComponent.IsNamedCharacter; } }
        #endregion 
    }
    #endregion

}
