/*
 * Holds global combat tuning values read from one JSON object, and answers lookups built on them:
 * level and party-size scaling adjustments, difficulty icon choice, and armor penetration
 * multipliers. Parse fills the plain values and the GUID fields first. UpdateReferences must then
 * run to turn those GUIDs into game-data objects, falling back to each type's Empty instance so
 * the scaling helpers never see a null table object. The four scaling helpers share one pattern: a
 * -1 sentinel returns 0, and otherwise the first rule whose inclusive range holds the difference
 * supplies the adjustment. Empty gives a shared instance whose references are pre-filled without
 * any parsing.
 */
using UnityEngine;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class CombatSettingsComponent : GameDataComponent
	{
		/// <summary>
		/// Backing field for Empty; it stays null until Empty is first read.
		/// </summary>
		private static CombatSettingsComponent s_empty;
		/// <summary>
		/// Built on first access and then returned as the same instance every time.
		/// InitEmptyComponent fills the scaling tables with their Empty instances and the
		/// sneak-attack list with an empty list. The numeric settings keep their default of zero,
		/// and the threshold and icon arrays stay null.
		/// </summary>
		public static CombatSettingsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CombatSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public CombatSettingsComponent()
		{
		}

		public System.Collections.Generic.List<AfflictionTypeGameData> SneakAttackAfflictionTypes {get;private set;} // The afflictions that a stealthed character must possess to sneak attack

		/// <summary>
		/// Raw GUIDs as read by Parse. UpdateReferences resolves them in order into
		/// SneakAttackAfflictionTypes, one entry per GUID.
		/// </summary>
		public System.Collections.Generic.List<System.Guid> SneakAttackAfflictionTypesIDs {get;private set;}
		/// <summary>
		/// Read by GetPenetrationIndex and GetPenetrationMultiplier using the penetration-to-armor
		/// ratio. Unlike most settings it is publicly settable, and it is null until Parse reads
		/// it.
		/// </summary>
		public ThresholdValue[] PenetrationRatioMultipliers {get; set;} // The amount to penetrate a target with a particular armor rating
		/// <summary>
		/// Indexed by penetration rating minus armor rating in GetPenetrationMultiplier; the value
		/// found there is multiplied into the ratio-table value.
		/// </summary>
		public ThresholdValue[] FlatPenetrationMultipliers {get; set;}

		public float NoPenetrationNotification { get; private set; }
		public float GlobalRecoveryMultiplier { get; private set; }
		public float DualWeaponRecoveryMultiplier { get; private set; }
		public float DualWeaponFullAttackDamageMultiplier { get; private set; }
		public int SingleWeaponAccuracyBonus { get; private set; }
		public float SwitchWeaponRecoveryTime { get; private set; }
		public float InterruptRecoveryTime { get; private set; }
		public float MovingRecoverySpeedMultiplier { get; private set; }
		public float ReengagementWaitPeriod { get; private set; }
		public float GrimoireCooldownTime { get; private set; }

		public int StoryTimeMinimumRollToCrit { get; private set; }
		public int MinimumRollToGraze { get; private set; }
		public int MinimumRollToHit { get; private set; }
		public int MinimumRollToCrit { get; private set; }
		public int MinimumRollToGrazeTactical { get; private set; }
		public int MinimumRollToHitTactical { get; private set; }
		public int MinimumRollToCritTactical { get; private set; }

		public float GrazeDamageMult { get; private set; }
		public float GrazeEffectDurationMult { get; private set; }
		public float CritDamageMult { get; private set; }
		public float CritEffectDurationMult { get; private set; }
		public float CritPenetrationMult { get; private set; }
		public int AccuracyPerLevel{ get; private set; }
		public int DefensePerLevel { get; private set; }
		public int DisengagementAccuracyBonus { get; private set; }
		public float DisengagementDamageBonus { get; private set; }
		public int TrapBaseAccuracy { get; private set; }
		public int TrapAccuracyPerLevel { get; private set; }
		public float StatusEffectDefaultPenetration { get; private set; }
		public int MaximumInjuriesBeforeDeath { get; private set; }

		/// <summary>
		/// Resolved from DefaultCharacterLevelScalingRulesID by UpdateReferences. It is null until
		/// UpdateReferences or InitEmptyComponent runs, so GetLevelAdjustmentBasedOnPlayerLevel
		/// must not be called before then.
		/// </summary>
		public CharacterLevelScalingTableGameData DefaultCharacterLevelScalingRules {get;private set;}

		public System.Guid DefaultCharacterLevelScalingRulesID {get;private set;}
		/// <summary>
		/// Resolved the same way from its ID; read only by
		/// GetSideContentLevelAdjustmentBasedOnPlayerLevel.
		/// </summary>
		public CharacterLevelScalingTableGameData DefaultSideQuestCharacterLevelScalingRules {get;private set;}

		public System.Guid DefaultSideQuestCharacterLevelScalingRulesID {get;private set;}
		/// <summary>
		/// Resolved the same way from its ID; read only by
		/// GetNamedCharacterLevelAdjustmentBasedOnPlayerLevel.
		/// </summary>
		public CharacterLevelScalingTableGameData DefaultNamedCharacterLevelScalingRules { get; private set; }

		public System.Guid DefaultNamedCharacterLevelScalingRulesID { get; private set; }
		/// <summary>
		/// Unlike the character tables, GetLevelAdjustmentBasedOnPartySize reads its
		/// ExpectedPartySizeLevelAdjustments array rather than ExpectedCharacterLevelAdjustments.
		/// </summary>
		public PartySizeLevelScalingTableGameData DefaultPartySizeLevelScalingRules { get; private set; }

		public System.Guid DefaultPartySizeLevelScalingRulesID { get; private set; }

		public int EmpowerLevelBonus { get; private set; }

		public BlastRadius[] DefaultBlastSizes { get; set; } // The array of blast sizes.
		public TrapDifficultyEntry[] TrapDefaultDifficulties { get; set; } // The array of trap types and their default accuracy - for the ActionInfo screen

		/// <summary>
		/// Filled by ParseFloatArray as a list; it stays null if the key is absent from the JSON,
		/// and nothing here defaults it.
		/// </summary>
		public System.Collections.Generic.List<float> ReligionPositiveBonuses { get; set; }
		public System.Collections.Generic.List<float> ReligionNegativeBonuses { get; set; }

		public string EmpowerSelfVfx { get; private set; }

		public float KnockDownDuration { get; private set; }

		public float PostCombatRefreshTime { get; private set; }

		public float PartyDefogRadius { get; private set; }

		public float EnemySightRange {get;private set;}

		public float RangedAutoAttackDistance {get;private set;}

		public float RemainingRecoveryDodgeTimer {get;private set;}

		public string LevelDifficultyIconNeutralSpriteName {get;private set;}

		/// <summary>
		/// Scanned by GetDifficultyIcons. Only Parse sets it, so on Empty, or when the key is
		/// missing, it is null.
		/// </summary>
		public LevelDifficultyIcons[] LevelDifficultyIconSettings {get; set;}

		public float CombatMoveSpeedMultiplier {get;private set;}

		public float StealthLingerDuration {get;private set;}

		public float CastHeightRange {get;private set;}

		public float HighSpellShapingAreaAdjustment {get;private set;}

		public float LowSpellShapingAreaAdjustment {get;private set;}

		public int HighSpellShapingPowerLevelAdjustment {get;private set;}

		public int LowSpellShapingPowerLevelAdjustment {get;private set;}

		public float InvocationChantDelay {get;private set;}

		//!< ----------------------------------------------------------------------
		// Inherited messages
		//!< ----------------------------------------------------------------------

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// Get References to combat-specific components
			this.DefaultCharacterLevelScalingRules = gameDataManager.GetGameDataObject(this.DefaultCharacterLevelScalingRulesID) as CharacterLevelScalingTableGameData;
			// Falls back to the shared Empty table when the lookup returns null, or returns an
			// object of another type (the as cast then yields null). This lets the scaling helpers
			// index the table without null checks.
			if (this.DefaultCharacterLevelScalingRules == null)
			{
				this.DefaultCharacterLevelScalingRules = CharacterLevelScalingTableGameData.Empty;
			}

			this.DefaultSideQuestCharacterLevelScalingRules = gameDataManager.GetGameDataObject(this.DefaultSideQuestCharacterLevelScalingRulesID) as CharacterLevelScalingTableGameData;
			if (this.DefaultSideQuestCharacterLevelScalingRules == null)
			{
				this.DefaultSideQuestCharacterLevelScalingRules = CharacterLevelScalingTableGameData.Empty;
			}

			this.DefaultNamedCharacterLevelScalingRules = gameDataManager.GetGameDataObject(this.DefaultNamedCharacterLevelScalingRulesID) as CharacterLevelScalingTableGameData;
			if ( this.DefaultNamedCharacterLevelScalingRules == null )
			{
				this.DefaultNamedCharacterLevelScalingRules = CharacterLevelScalingTableGameData.Empty;
			}

			// The party-size table resolves the same way, but its fallback is
			// PartySizeLevelScalingTableGameData.Empty.
			this.DefaultPartySizeLevelScalingRules = gameDataManager.GetGameDataObject(this.DefaultPartySizeLevelScalingRulesID) as PartySizeLevelScalingTableGameData;
			if (this.DefaultPartySizeLevelScalingRules == null)
			{
				this.DefaultPartySizeLevelScalingRules = PartySizeLevelScalingTableGameData.Empty;
			}

			//! ----------------------------------------------------------------------
			this.SneakAttackAfflictionTypes = new System.Collections.Generic.List<AfflictionTypeGameData>();
			// The list is rebuilt from scratch on each call, so repeated UpdateReferences calls do
			// not accumulate entries. When Parse read no IDs, it stays empty.
			if (SneakAttackAfflictionTypesIDs != null)
			{
				for (int ai = 0; ai < SneakAttackAfflictionTypesIDs.Count; ai++)
				{
					// Guid.Empty and unresolved IDs both add the Empty placeholder instead of
					// being skipped, so index i here always matches index i in
					// SneakAttackAfflictionTypesIDs. For example, IDs [A, Empty, B] give [a,
					// Empty, b], count 3.
					if (SneakAttackAfflictionTypesIDs[ai] != System.Guid.Empty)
					{
						AfflictionTypeGameData affliction = gameDataManager.GetGameDataObject(SneakAttackAfflictionTypesIDs[ai]) as AfflictionTypeGameData;
						if (affliction != null)
						{
							this.SneakAttackAfflictionTypes.Add(affliction);
						}
						else
						{
							this.SneakAttackAfflictionTypes.Add(AfflictionTypeGameData.Empty); // add a place holder
						}
					}
					else
					{
						this.SneakAttackAfflictionTypes.Add(AfflictionTypeGameData.Empty); // add a place holder
					}
				}
			}
		}

		/// <summary>
		/// Gives every object reference and the sneak-attack list a non-null value without reading
		/// JSON. Here it is called only by the Empty property.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			this.DefaultCharacterLevelScalingRules = CharacterLevelScalingTableGameData.Empty;
			this.DefaultSideQuestCharacterLevelScalingRules = CharacterLevelScalingTableGameData.Empty;
			this.DefaultNamedCharacterLevelScalingRules = CharacterLevelScalingTableGameData.Empty;
			this.DefaultPartySizeLevelScalingRules = PartySizeLevelScalingTableGameData.Empty;
			this.SneakAttackAfflictionTypes = new System.Collections.Generic.List<AfflictionTypeGameData>();
		}

		/// <summary>
		/// Reads name/value pairs until the EndObject of the current object, matching each name
		/// with a case-sensitive ordinal Equals. A matched branch consumes its value with a ReadAs
		/// call or a GameDataObject helper. An unmatched name is passed over, and a scalar value
		/// after it is skipped by the next Read, because it is neither a property name nor an end
		/// of object. Keys absent from the JSON leave their property at its default or prior value.
		/// UpdateReferences must follow for the ID fields to take effect.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string label = jsonReader.Value as string;

					if (label.Equals("SneakAttackAfflictionTypesIDs"))
					{
						this.SneakAttackAfflictionTypesIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (label.Equals("PenetrationRatioMultipliers"))
					{
						this.PenetrationRatioMultipliers = GameDataObject.ParseArray<ThresholdValue>(jsonReader);
					}
					else if (label.Equals("FlatPenetrationMultipliers"))
					{
						this.FlatPenetrationMultipliers = GameDataObject.ParseArray<ThresholdValue>(jsonReader);
					}
					else if (label.Equals("NoPenetrationNotification"))
					{
						// Numbers come through ReadAsDecimal and are narrowed to float.
						// ReadAsDecimal returns null for a JSON null, and .Value then throws
						// InvalidOperationException, so every numeric key present must hold a
						// number.
						this.NoPenetrationNotification = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("GlobalRecoveryMultiplier"))
					{
						this.GlobalRecoveryMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("DualWeaponRecoveryMultiplier"))
					{
						this.DualWeaponRecoveryMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("DualWeaponFullAttackDamageMultiplier"))
					{
						this.DualWeaponFullAttackDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("SingleWeaponAccuracyBonus"))
					{
						// Integer settings go through ReadAsInt32, with the same rule: a JSON null
						// makes .Value throw.
						this.SingleWeaponAccuracyBonus = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("SwitchWeaponRecoveryTime"))
					{
						this.SwitchWeaponRecoveryTime = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("InterruptRecoveryTime"))
					{
						this.InterruptRecoveryTime = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("MovingRecoverySpeedMultiplier"))
					{
						this.MovingRecoverySpeedMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("ReengagementWaitPeriod"))
					{
						this.ReengagementWaitPeriod = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("GrimoireCooldownTime"))
					{
						this.GrimoireCooldownTime = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("StoryTimeMinimumRollToCrit"))
					{
						this.StoryTimeMinimumRollToCrit = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("MinimumRollToGraze"))
					{
						this.MinimumRollToGraze = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("MinimumRollToHit"))
					{
						this.MinimumRollToHit = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("MinimumRollToCrit"))
					{
						this.MinimumRollToCrit = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("MinimumRollToGrazeTactical"))
					{
						this.MinimumRollToGrazeTactical = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("MinimumRollToHitTactical"))
					{
						this.MinimumRollToHitTactical = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("MinimumRollToCritTactical"))
					{
						this.MinimumRollToCritTactical = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("GrazeDamageMult"))
					{
						this.GrazeDamageMult = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("GrazeEffectDurationMult"))
					{
						this.GrazeEffectDurationMult = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("CritDamageMult"))
					{
						this.CritDamageMult = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("CritEffectDurationMult"))
					{
						this.CritEffectDurationMult = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("CritPenetrationMult"))
					{
						this.CritPenetrationMult = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("AccuracyPerLevel"))
					{
						this.AccuracyPerLevel = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("DefensePerLevel"))
					{
						this.DefensePerLevel = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("DisengagementAccuracyBonus"))
					{
						this.DisengagementAccuracyBonus = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("DisengagementDamageBonus"))
					{
						this.DisengagementDamageBonus = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("TrapBaseAccuracy"))
					{
						this.TrapBaseAccuracy = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("TrapAccuracyPerLevel"))
					{
						this.TrapAccuracyPerLevel = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("StatusEffectDefaultPenetration"))
					{
						this.StatusEffectDefaultPenetration = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if ( label.Equals( "MaximumInjuriesBeforeDeath" ) )
					{
						this.MaximumInjuriesBeforeDeath = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("DefaultCharacterLevelScalingRulesID"))
					{
						// The Guid constructor throws on a null or malformed string, so a present
						// ID key must hold a valid GUID string. Only the ID is stored here; the
						// object is looked up later in UpdateReferences.
						this.DefaultCharacterLevelScalingRulesID = new System.Guid(jsonReader.ReadAsString());
					}
					else if(label.Equals("DefaultSideQuestCharacterLevelScalingRulesID"))
					{
						this.DefaultSideQuestCharacterLevelScalingRulesID = new System.Guid(jsonReader.ReadAsString());
					}
					else if(label.Equals("DefaultNamedCharacterLevelScalingRulesID"))
					{
						this.DefaultNamedCharacterLevelScalingRulesID = new System.Guid(jsonReader.ReadAsString());
					}
					else if(label.Equals("DefaultPartySizeLevelScalingRulesID"))
					{
						this.DefaultPartySizeLevelScalingRulesID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (label.Equals("EmpowerLevelBonus"))
					{
						this.EmpowerLevelBonus = jsonReader.ReadAsInt32().Value;
					}
					else if (label.Equals("DefaultBlastSizes"))
					{
						this.DefaultBlastSizes = GameDataObject.ParseArray<BlastRadius>(jsonReader);
					}
					else if (label.Equals("TrapDefaultDifficulties"))
					{
						this.TrapDefaultDifficulties = GameDataObject.ParseArray<TrapDifficultyEntry>(jsonReader);
					}
					else if (label.Equals("ReligionPositiveBonuses"))
					{
						// ParseFloatArray yields a List<float>, so the bonuses are stored as a
						// list rather than an array like the threshold tables.
						this.ReligionPositiveBonuses = GameDataObject.ParseFloatArray(jsonReader);
					}
					else if (label.Equals("ReligionNegativeBonuses"))
					{
						this.ReligionNegativeBonuses = GameDataObject.ParseFloatArray(jsonReader);
					}
					else if (label.Equals("EmpowerSelfVfx"))
					{
						this.EmpowerSelfVfx = jsonReader.ReadAsString();
					}
					else if( label.Equals("KnockDownDuration"))
					{
						this.KnockDownDuration = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if( label.Equals("PostCombatRefreshTime"))
					{
						this.PostCombatRefreshTime = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if( label.Equals( "PartyDefogRadius" ))
					{
						this.PartyDefogRadius = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("EnemySightRange"))
					{
						this.EnemySightRange = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("RangedAutoAttackDistance"))
					{
						this.RangedAutoAttackDistance = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (label.Equals("RemainingRecoveryDodgeTimer"))
					{
						this.RemainingRecoveryDodgeTimer = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(label.Equals("LevelDifficultyIconNeutralSpriteName"))
					{
						this.LevelDifficultyIconNeutralSpriteName = jsonReader.ReadAsString();
					}
					else if(label.Equals("LevelDifficultyIconSettings"))
					{
						this.LevelDifficultyIconSettings = GameDataObject.ParseArray<LevelDifficultyIcons>(jsonReader);
					}
					else if(label.Equals("CombatMoveSpeedMultiplier"))
					{
						this.CombatMoveSpeedMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(label.Equals("StealthLingerDuration"))
					{
						this.StealthLingerDuration = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(label.Equals("CastHeightRange"))
					{
						this.CastHeightRange = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(label.Equals("HighSpellShapingAreaAdjustment"))
					{
						this.HighSpellShapingAreaAdjustment = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(label.Equals("LowSpellShapingAreaAdjustment"))
					{
						this.LowSpellShapingAreaAdjustment = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(label.Equals("HighSpellShapingPowerLevelAdjustment"))
					{
						this.HighSpellShapingPowerLevelAdjustment = jsonReader.ReadAsInt32().Value;
					}
					else if(label.Equals("LowSpellShapingPowerLevelAdjustment"))
					{
						this.LowSpellShapingPowerLevelAdjustment = jsonReader.ReadAsInt32().Value;
					}
					else if(label.Equals("InvocationChantDelay"))
					{
						this.InvocationChantDelay = (float)jsonReader.ReadAsDecimal().Value;
					}
				}

				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Stops at the closing brace of this component's object, leaving the reader on
					// that EndObject token for the caller.
					break;
				}
			}
		}

		/// <summary>
		/// Returns the level adjustment for ordinary characters from the default character scaling
		/// table. An expectedPlayerLevel of -1 means no scaling and gives 0. Otherwise difference =
		/// player minus expected, and rules are checked in table order; the first whose inclusive
		/// [ExpectedDifferenceMin, ExpectedDifferenceMax] holds the difference wins, so overlapping
		/// ranges resolve to the earlier rule. Example: player 8, expected 6 gives 2, and a rule
		/// with Min 1, Max 3, AdjustedLevelAmount 1 returns 1. If no rule matches, the result is 0.
		/// </summary>
		public int GetLevelAdjustmentBasedOnPlayerLevel(int playerLevel, int expectedPlayerLevel)
		{
			if (expectedPlayerLevel == -1)
			{
				return 0;
			}

			int difference = playerLevel - expectedPlayerLevel;

			for (int i = 0; i < this.DefaultCharacterLevelScalingRules.ExpectedCharacterLevelAdjustments.Length; i++)
			{
				LevelScalingRule rule = this.DefaultCharacterLevelScalingRules.ExpectedCharacterLevelAdjustments[i];
				if (difference >= rule.ExpectedDifferenceMin && difference <= rule.ExpectedDifferenceMax)
				{
					return rule.AdjustedLevelAmount;
				}
			}

			return 0;
		}

		/// <summary>
		/// Uses the same matching as GetLevelAdjustmentBasedOnPlayerLevel, but against the
		/// side-quest table. A difference outside every range, such as -10 when the lowest Min is
		/// -5, returns 0.
		/// </summary>
		public int GetSideContentLevelAdjustmentBasedOnPlayerLevel(int playerLevel, int expectedPlayerLevel)
		{
			if (expectedPlayerLevel == -1)
			{
				return 0;
			}

			int difference = playerLevel - expectedPlayerLevel;

			for (int i = 0; i < this.DefaultSideQuestCharacterLevelScalingRules.ExpectedCharacterLevelAdjustments.Length; i++)
			{
				LevelScalingRule rule = this.DefaultSideQuestCharacterLevelScalingRules.ExpectedCharacterLevelAdjustments[i];
				if (difference >= rule.ExpectedDifferenceMin && difference <= rule.ExpectedDifferenceMax)
				{
					return rule.AdjustedLevelAmount;
				}
			}

			return 0;
		}

		/// <summary>
		/// Uses the same matching again, against the named-character table, with the same -1
		/// sentinel and the same 0 result when no rule matches.
		/// </summary>
		public int GetNamedCharacterLevelAdjustmentBasedOnPlayerLevel(int playerLevel, int expectedPlayerLevel)
		{
			if (expectedPlayerLevel == -1)
			{
				return 0;
			}

			int difference = playerLevel - expectedPlayerLevel;

			for (int i = 0; i < this.DefaultNamedCharacterLevelScalingRules.ExpectedCharacterLevelAdjustments.Length; i++)
			{
				LevelScalingRule rule = this.DefaultNamedCharacterLevelScalingRules.ExpectedCharacterLevelAdjustments[i];
				if (difference >= rule.ExpectedDifferenceMin && difference <= rule.ExpectedDifferenceMax)
				{
					return rule.AdjustedLevelAmount;
				}
			}

			return 0;
		}

		/// <summary>
		/// Uses the same matching on party size, with expectedPartySize -1 as the no-scaling
		/// sentinel. Example: partySize 3, expected 4 gives -1, and a rule with Min -2, Max -1
		/// returns its AdjustedLevelAmount.
		/// </summary>
		public int GetLevelAdjustmentBasedOnPartySize(int partySize, int expectedPartySize)
		{
			if (expectedPartySize == -1)
			{
				return 0;
			}

			int difference = partySize - expectedPartySize;

			for (int i = 0; i < this.DefaultPartySizeLevelScalingRules.ExpectedPartySizeLevelAdjustments.Length; i++)
			{
				LevelScalingRule rule = this.DefaultPartySizeLevelScalingRules.ExpectedPartySizeLevelAdjustments[i];
				if (difference >= rule.ExpectedDifferenceMin && difference <= rule.ExpectedDifferenceMax)
				{
					return rule.AdjustedLevelAmount;
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns null when the player option hides difficulty indicators. Otherwise it picks the
		/// entry with the greatest LevelDifference that does not exceed targetLevel minus
		/// playerLevel. Example: entries -2, 0 and 3, with target 7 and player 5, give a difference
		/// of 2; -2 and 0 qualify, and 0 is greater, so that entry is returned. A difference below
		/// every entry returns null. Because the comparison is strict, ties keep the earlier entry.
		/// </summary>
		public LevelDifficultyIcons GetDifficultyIcons(int playerLevel, int targetLevel)
		{
			LevelDifficultyIcons currentIcons = null;

			// If the player isn't showing difficulty indicators, then don't show any indicators
			if ( !GameState.Option.ShowDifficultyIndicators )
				return null;

			// Starting at int.MinValue lets the first qualifying entry win the comparison.
			int bestDifference = int.MinValue;
			int difference = targetLevel - playerLevel;
			for(int i = 0; i < this.LevelDifficultyIconSettings.Length; ++i)
			{
				int iconDifference = this.LevelDifficultyIconSettings[i].LevelDifference;
				if(difference >= iconDifference && iconDifference > bestDifference)
				{
					bestDifference = iconDifference;
					currentIcons = this.LevelDifficultyIconSettings[i];
				}
			}

			return currentIcons;
		}

		/// <summary>
		/// Maps the ratio computed by CombatMath to an index in PenetrationRatioMultipliers.
		/// GetPenetrationMultiplier reuses this index, so the table must already be set by Parse.
		/// </summary>
		public int GetPenetrationIndex(float penetrationRating, float armorRating)
		{
			float ratio = CombatMath.CalculatePenetrationRatio(penetrationRating, armorRating);
			return ThresholdValue.GetIndexForThreshold(this.PenetrationRatioMultipliers, ratio);
		}

		/// <summary>
		/// Multiplies the ratio-table value by the flat-table value. Example: 0.5 and 1.2 give 0.6.
		/// When the attacker is an active party member and the difficulty is StoryTime, the result
		/// is raised to at least 1, so 0.6 becomes 1 while 1.5 stays 1.5. Other attackers, and
		/// other difficulties, keep the raw product.
		/// </summary>
		public float GetPenetrationMultiplier(GameObject attacker, float penetrationRating, float armorRating)
		{
			int index = this.GetPenetrationIndex(penetrationRating, armorRating);
			float multiplier = this.PenetrationRatioMultipliers[index].Value;
			// The flat table is indexed by the raw difference, independent of the ratio used
			// above. For example, penetration 10 against armor 12 looks up -2.
			index = ThresholdValue.GetIndexForThreshold(this.FlatPenetrationMultipliers, penetrationRating - armorRating);
			multiplier = multiplier * this.FlatPenetrationMultipliers[index].Value;
			if (PartyManager.Instance.IsActivePartyMember(attacker) && GameState.Instance.Difficulty == GameDifficulty.StoryTime)
			{
				multiplier = Mathf.Max(1, multiplier);
			}
			return multiplier;
		}
	}
}
