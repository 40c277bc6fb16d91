/*
 * Loads a fixed set of global game-data references from JSON and turns them into typed objects.
 * Parse reads one JSON object and stores each reference as a Guid ID, plus a few inline arrays and
 * one raw string. UpdateReferences then looks each ID up through an IGameDataProvider and fills
 * the matching typed property, substituting that type's Empty instance when the lookup does not
 * produce the expected type. Parse has to run before UpdateReferences, since until then every ID
 * still holds its default value. A shared, lazily built Empty component starts with every resolved
 * reference set to a placeholder.
 */
namespace Game.GameData
{
	using System;
	using System.Collections.Generic;

	using Onyx;

	using Newtonsoft.Json;

	/// <summary>
	/// Each resolved reference comes in a pair: the Guid property is filled by Parse, and the typed
	/// property is filled by UpdateReferences or InitEmptyComponent. Both halves have private
	/// setters, so only this class assigns them. The three inline arrays have public setters.
	/// </summary>
	public class GlobalDataReferencesComponent : GameDataComponent
	{
		public GlobalDataReferencesComponent() : base()
		{
		}

		/// <summary>
		/// Cache for the Empty property. It stays null until Empty is first read, and after that
		/// the getter returns this same instance on every call.
		/// </summary>
		private static GlobalDataReferencesComponent s_empty = null;

		/// <summary>
		/// Hides the base class Empty so callers get this concrete type. Callers share one
		/// instance, so a change made through it is seen by every other holder of Empty.
		/// </summary>
		public static new GlobalDataReferencesComponent Empty
		{
			get
			{
				// Builds the instance on first access only. InitEmptyComponent must run before the
				// instance is returned so that no reference property is null when a caller first
				// sees it.
				if (s_empty == null)
				{
					s_empty = new GlobalDataReferencesComponent();
					// Only the resolved objects and collections are filled here. The ID properties
					// keep their default Guid value, and DefaultBlood and InjuryKeywordsIDs stay
					// null.
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Pattern used by every ID/object pair below. After UpdateReferences the object property
		/// is never null, because a failed or mistyped lookup is replaced by the type's Empty
		/// instance.
		/// </summary>
		public GenericAbilityGameData SecondWindAbility { get; private set; }

		public Guid SecondWindAbilityID { get; private set; }

		public ChantGameData EmptyChantAbility { get; private set; }

		public Guid EmptyChantAbilityID { get; private set; }

		public GenericAbilityGameData UnarmedProficiencyAbility { get; private set; }

		public Guid UnarmedProficiencyAbilityID { get; private set; }

		public GenericAbilityGameData MonasticUnarmedAbility { get; private set; }

		public Guid MonasticUnarmedAbilityID { get; private set; }

		public AttackBaseGameData NormalUnarmedAttack { get; private set; }

		public Guid NormalUnarmedAttackID { get; private set; }

		public AttackBaseGameData MonkUnarmedAttack { get; private set; }

		public Guid MonkUnarmedAttackID { get; private set; }

		public AfflictionGameData FlankedAffliction { get; private set; }

		public Guid FlankedAfflictionID { get; private set; }

		public AfflictionGameData BondedGriefAffliction { get; private set; }

		public Guid BondedGriefAfflictionID { get; private set; }

		public AfflictionGameData ProneAffliction { get; private set; }

		public Guid ProneAfflictionID { get; private set; }

		public AfflictionGameData FatigueAffliction { get; private set; }

		public Guid FatigueAfflictionID { get; private set; }

		public AfflictionGameData MaimedAffliction { get; private set; }

		public Guid MaimedAfflictionID { get; private set; }

		public AfflictionGameData SlogZoneAffliction { get; private set; }

		public Guid SlogZoneAfflictionID { get; private set; }

		/// <summary>
		/// Public setter, so the array can be replaced from outside after Parse. UpdateReferences
		/// accepts a null here and turns it into a zero-length array.
		/// </summary>
		public InjuryList[] DamageTypeInjuries { get; set; }

		/// <summary>
		/// Derived list, rebuilt from InjuryKeywordsIDs on each UpdateReferences call. Its
		/// positions line up one-to-one with the IDs whenever the ID list is non-null.
		/// </summary>
		public List<KeywordGameData> InjuryKeywords { get; private set; }

		/// <summary>
		/// Stays null unless the JSON contains an InjuryKeywordsIDs property. In that case
		/// UpdateReferences leaves InjuryKeywords empty.
		/// </summary>
		public List<Guid> InjuryKeywordsIDs { get; private set; }

		public KeywordGameData SpiritshiftKeyword { get; private set; }

		public Guid SpiritshiftKeywordID { get; private set; }

		public KeywordGameData InvisibleKeyword { get; private set; }

		public Guid InvisibleKeywordID { get; private set; }

		public KeywordGameData ImmunityKeyword { get; private set; }

		public Guid ImmunityKeywordID { get; private set; }

		public KeywordGameData ResistanceKeyword { get; private set; }

		public Guid ResistanceKeywordID { get; private set; }

		public KeywordGameData WeaknessKeyword { get; private set; }

		public Guid WeaknessKeywordID { get; private set; }

		public KeywordGameData SpellKeyword { get; private set; }

		public Guid SpellKeywordID { get; private set; }

		public KeywordGameData BossKeyword { get; private set; }

		public Guid BossKeywordID { get; private set; }

		public GibGameData KithGibs { get; private set; }

		public Guid KithGibsID { get; private set; }

		public BloodGameData KithBlood { get; private set; }

		public Guid KithBloodID { get; private set; }

		/// <summary>
		/// Kept as the raw string read from JSON. Neither UpdateReferences nor InitEmptyComponent
		/// sets it, so it stays null on the Empty instance.
		/// </summary>
		public String DefaultBlood { get; private set; }

		/// <summary>
		/// Each element resolves its own references when UpdateReferences runs. A null array is
		/// replaced by a zero-length one.
		/// </summary>
		public KeywordEffect[] DefaultKeywordEffects { get; set; }

		public CharacterSubClassGameData NoneSubclass { get; private set; }

		public Guid NoneSubclassID { get; private set; }

		public GlossaryEntryGameData EmpowerGlossaryEntry { get; private set; }

		public Guid EmpowerGlossaryEntryID { get; private set; }

		public GlossaryEntryGameData MoneyGlossaryEntry { get; private set; }

		public Guid MoneyGlossaryEntryID { get; private set; }

		public KeywordGameData SevereInjuryKeyword { get; private set; }

		public Guid SevereInjuryKeywordID { get; private set; }

		public ShipUpgradeGameData PlayShipDeepWaterUpgrade { get; private set; }

		public Guid PlayShipDeepWaterUpgradeID { get; private set; }

		public MaterialReplacementGameData DefaultGhostMaterialReplacement { get; private set; }

		public Guid DefaultGhostMaterialReplacementID { get; private set; }

		public ItemGameData LockpickReference { get; private set; }

		public Guid LockpickReferenceID { get; private set; }

		public StatusEffectGameData SummonDurationEffect { get; private set; }

		public Guid SummonDurationEffectID { get; private set; }

		/// <summary>
		/// Handled like DamageTypeInjuries: parsed inline, replaced by an empty array when null,
		/// then resolved element by element.
		/// </summary>
		public GlobalDataReferencesProfiencyPairStructure[] ProfiencyEquippableDisplays { get; set; }

		public CharacterClassGameData PriestClass { get; private set; }

		public Guid PriestClassID { get; private set; }

		public CharacterClassGameData PaladinClass { get; private set; }

		public Guid PaladinClassID { get; private set; }

		public CharacterClassGameData RangerClass { get; private set; }

		public Guid RangerClassID { get; private set; }

		public ItemGameData SpoiledFoodItem { get; private set; }

		public Guid SpoiledFoodItemID { get; private set; }

		/// <summary>
		/// Resolves every stored ID into its typed object and normalises the collections. Each
		/// single-reference block reads only its own ID and writes only its own property, so the
		/// blocks can be reordered or extended one pair at a time. Calling the method again
		/// re-resolves everything from the current IDs.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// The `as` cast turns an object of the wrong type into null. For example, if
			// SecondWindAbilityID names an AfflictionGameData, the cast yields null and the
			// property falls back to GenericAbilityGameData.Empty instead of staying null.
			this.SecondWindAbility = gameDataManager.GetGameDataObject(this.SecondWindAbilityID) as GenericAbilityGameData;
			if (this.SecondWindAbility == null)
			{
				this.SecondWindAbility = GenericAbilityGameData.Empty;
			}

			this.EmptyChantAbility = gameDataManager.GetGameDataObject(this.EmptyChantAbilityID) as ChantGameData;
			if (this.EmptyChantAbility == null)
			{
				this.EmptyChantAbility = ChantGameData.Empty;
			}
			
			this.UnarmedProficiencyAbility = gameDataManager.GetGameDataObject(this.UnarmedProficiencyAbilityID) as GenericAbilityGameData;
			if (this.UnarmedProficiencyAbility == null)
			{
				this.UnarmedProficiencyAbility = GenericAbilityGameData.Empty;
			}
			
			this.MonasticUnarmedAbility = gameDataManager.GetGameDataObject(this.MonasticUnarmedAbilityID) as GenericAbilityGameData;
			if (this.MonasticUnarmedAbility == null)
			{
				this.MonasticUnarmedAbility = GenericAbilityGameData.Empty;
			}

			this.NormalUnarmedAttack = gameDataManager.GetGameDataObject(this.NormalUnarmedAttackID) as AttackBaseGameData;
			if (this.NormalUnarmedAttack == null)
			{
				this.NormalUnarmedAttack = AttackBaseGameData.Empty;
			}

			this.MonkUnarmedAttack = gameDataManager.GetGameDataObject(this.MonkUnarmedAttackID) as AttackBaseGameData;
			if (this.MonkUnarmedAttack == null)
			{
				this.MonkUnarmedAttack = AttackBaseGameData.Empty;
			}
			
			// The six affliction references share the AfflictionGameData.Empty fallback. A missing
			// one is therefore indistinguishable from another missing one by reference alone.
			this.FlankedAffliction = gameDataManager.GetGameDataObject(this.FlankedAfflictionID) as AfflictionGameData;
			if (this.FlankedAffliction == null)
			{
				this.FlankedAffliction = AfflictionGameData.Empty;
			}

			this.BondedGriefAffliction = gameDataManager.GetGameDataObject(this.BondedGriefAfflictionID) as AfflictionGameData;
			if (this.BondedGriefAffliction == null)
			{
				this.BondedGriefAffliction = AfflictionGameData.Empty;
			}

			this.ProneAffliction = gameDataManager.GetGameDataObject(this.ProneAfflictionID) as AfflictionGameData;
			if (this.ProneAffliction == null)
			{
				this.ProneAffliction = AfflictionGameData.Empty;
			}

			this.FatigueAffliction = gameDataManager.GetGameDataObject(this.FatigueAfflictionID) as AfflictionGameData;
			if (this.FatigueAffliction == null)
			{
				this.FatigueAffliction = AfflictionGameData.Empty;
			}
			
			this.MaimedAffliction = gameDataManager.GetGameDataObject(this.MaimedAfflictionID) as AfflictionGameData;
			if (this.MaimedAffliction == null)
			{
				this.MaimedAffliction = AfflictionGameData.Empty;
			}
			
			this.SlogZoneAffliction = gameDataManager.GetGameDataObject(this.SlogZoneAfflictionID) as AfflictionGameData;
			if (this.SlogZoneAffliction == null)
			{
				this.SlogZoneAffliction = AfflictionGameData.Empty;
			}

			// Keyword references follow the same lookup-then-fallback rule. SevereInjuryKeyword is
			// resolved further down but uses the same KeywordGameData.Empty placeholder.
			this.SpiritshiftKeyword = gameDataManager.GetGameDataObject(this.SpiritshiftKeywordID) as KeywordGameData;
			if (this.SpiritshiftKeyword == null)
			{
				this.SpiritshiftKeyword = KeywordGameData.Empty;
			}

			this.InvisibleKeyword = gameDataManager.GetGameDataObject(this.InvisibleKeywordID) as KeywordGameData;
			if (this.InvisibleKeyword == null)
			{
				this.InvisibleKeyword = KeywordGameData.Empty;
			}
			
			this.ImmunityKeyword = gameDataManager.GetGameDataObject(this.ImmunityKeywordID) as KeywordGameData;
			if (this.ImmunityKeyword == null)
			{
				this.ImmunityKeyword = KeywordGameData.Empty;
			}

			this.ResistanceKeyword = gameDataManager.GetGameDataObject(this.ResistanceKeywordID) as KeywordGameData;
			if (this.ResistanceKeyword == null)
			{
				this.ResistanceKeyword = KeywordGameData.Empty;
			}
			
			this.WeaknessKeyword = gameDataManager.GetGameDataObject(this.WeaknessKeywordID) as KeywordGameData;
			if (this.WeaknessKeyword == null)
			{
				this.WeaknessKeyword = KeywordGameData.Empty;
			}
			
			this.SpellKeyword = gameDataManager.GetGameDataObject(this.SpellKeywordID) as KeywordGameData;
			if (this.SpellKeyword == null)
			{
				this.SpellKeyword = KeywordGameData.Empty;
			}

			this.BossKeyword = gameDataManager.GetGameDataObject(this.BossKeywordID) as KeywordGameData;
			if (this.BossKeyword == null)
			{
				this.BossKeyword = KeywordGameData.Empty;
			}
			
			this.KithGibs = gameDataManager.GetGameDataObject(this.KithGibsID) as GibGameData;
			if (this.KithGibs == null)
			{
				this.KithGibs = GibGameData.Empty;
			}

			this.KithBlood = gameDataManager.GetGameDataObject(this.KithBloodID) as BloodGameData;
			if (this.KithBlood == null)
			{
				this.KithBlood = BloodGameData.Empty;
			}

			this.NoneSubclass = gameDataManager.GetGameDataObject(this.NoneSubclassID) as CharacterSubClassGameData;
			if (this.NoneSubclass == null)
			{
				this.NoneSubclass = CharacterSubClassGameData.Empty;
			}

			this.EmpowerGlossaryEntry = gameDataManager.GetGameDataObject(this.EmpowerGlossaryEntryID) as GlossaryEntryGameData;
			if (this.EmpowerGlossaryEntry == null)
			{
				this.EmpowerGlossaryEntry = GlossaryEntryGameData.Empty;
			}

			this.MoneyGlossaryEntry = gameDataManager.GetGameDataObject(this.MoneyGlossaryEntryID) as GlossaryEntryGameData;
			if (this.MoneyGlossaryEntry == null)
			{
				this.MoneyGlossaryEntry = GlossaryEntryGameData.Empty;
			}

			this.SevereInjuryKeyword = gameDataManager.GetGameDataObject(this.SevereInjuryKeywordID) as KeywordGameData;
			if (this.SevereInjuryKeyword == null)
			{
				this.SevereInjuryKeyword = KeywordGameData.Empty;
			}
			
			this.PlayShipDeepWaterUpgrade = gameDataManager.GetGameDataObject(this.PlayShipDeepWaterUpgradeID) as ShipUpgradeGameData;
			if (this.PlayShipDeepWaterUpgrade == null)
			{
				this.PlayShipDeepWaterUpgrade = ShipUpgradeGameData.Empty;
			}

			this.DefaultGhostMaterialReplacement = gameDataManager.GetGameDataObject(this.DefaultGhostMaterialReplacementID) as MaterialReplacementGameData;
			if (this.DefaultGhostMaterialReplacement == null)
			{
				this.DefaultGhostMaterialReplacement = MaterialReplacementGameData.Empty;
			}

			// LockpickReference and SpoiledFoodItem are both cast to ItemGameData, so each falls
			// back to the same ItemGameData.Empty object.
			this.LockpickReference = gameDataManager.GetGameDataObject(this.LockpickReferenceID) as ItemGameData;
			if (this.LockpickReference == null)
			{
				this.LockpickReference = ItemGameData.Empty;
			}
			
			this.SummonDurationEffect = gameDataManager.GetGameDataObject(this.SummonDurationEffectID) as StatusEffectGameData;
			if (this.SummonDurationEffect == null)
			{
				this.SummonDurationEffect = StatusEffectGameData.Empty;
			}
			
			// The three class references use one shared CharacterClassGameData.Empty fallback.
			this.PriestClass = gameDataManager.GetGameDataObject(this.PriestClassID) as CharacterClassGameData;
			if (this.PriestClass == null)
			{
				this.PriestClass = CharacterClassGameData.Empty;
			}

			this.PaladinClass = gameDataManager.GetGameDataObject(this.PaladinClassID) as CharacterClassGameData;
			if (this.PaladinClass == null)
			{
				this.PaladinClass = CharacterClassGameData.Empty;
			}

			this.RangerClass = gameDataManager.GetGameDataObject(this.RangerClassID) as CharacterClassGameData;
			if (this.RangerClass == null)
			{
				this.RangerClass = CharacterClassGameData.Empty;
			}

			this.SpoiledFoodItem = gameDataManager.GetGameDataObject(this.SpoiledFoodItemID) as ItemGameData;
			if (this.SpoiledFoodItem == null)
			{
				this.SpoiledFoodItem = ItemGameData.Empty;
			}

			// A null array is normalised to zero length before the loop, which keeps the loop from
			// dereferencing null. It also lets later readers iterate without a null check.
			if (this.DamageTypeInjuries == null)
			{
				this.DamageTypeInjuries = new InjuryList[0];
			}
			// Each element resolves its own references against the same provider. An element that
			// is itself null would throw here.
			for (int i = 0; i < this.DamageTypeInjuries.Length; i++)
			{
				this.DamageTypeInjuries[i].UpdateReferences(gameDataManager);
			}

			// Same normalise-then-resolve step as DamageTypeInjuries.
			if (this.DefaultKeywordEffects == null)
			{
				this.DefaultKeywordEffects = new KeywordEffect[0];
			}
			for (int i = 0; i < this.DefaultKeywordEffects.Length; i++)
			{
				this.DefaultKeywordEffects[i].UpdateReferences(gameDataManager);
			}

			// Same normalise-then-resolve step, applied to the proficiency display pairs.
			if (this.ProfiencyEquippableDisplays == null)
			{
				this.ProfiencyEquippableDisplays = new GlobalDataReferencesProfiencyPairStructure[0];
			}
			for (int i = 0; i < this.ProfiencyEquippableDisplays.Length; i++)
			{
				this.ProfiencyEquippableDisplays[i].UpdateReferences(gameDataManager);
			}

			// A new list is created instead of clearing the old one. Code still holding the
			// previous list keeps its old contents, and repeated calls do not accumulate
			// duplicates.
			this.InjuryKeywords = new List<KeywordGameData>();
			if (this.InjuryKeywordsIDs != null)
			{
				for (int i = 0; i < this.InjuryKeywordsIDs.Count; i++)
				{
					// A default Guid entry is not looked up. It gets the Empty keyword so that
					// later entries keep their positions.
					if (this.InjuryKeywordsIDs[i] != Guid.Empty)
					{
						KeywordGameData s = gameDataManager.GetGameDataObject(this.InjuryKeywordsIDs[i]) as KeywordGameData;
						if (s != null)
						{
							this.InjuryKeywords.Add(s);
						}
						else
						{
							// Unknown or mistyped IDs also get a placeholder rather than being
							// skipped. For example, IDs [valid A, default, unknown B] produce
							// three entries: A's keyword, Empty, Empty.
							this.InjuryKeywords.Add(KeywordGameData.Empty);
						}
					}
					else
					{
						this.InjuryKeywords.Add(KeywordGameData.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Sets every resolved reference to its type's Empty instance and every collection to an
		/// empty one, so code reading the Empty component never meets a null reference or
		/// collection. The ID properties, InjuryKeywordsIDs and DefaultBlood are left as they are.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			this.SecondWindAbility = GenericAbilityGameData.Empty;
			this.EmptyChantAbility = ChantGameData.Empty;
			this.UnarmedProficiencyAbility = GenericAbilityGameData.Empty;
			this.MonasticUnarmedAbility = GenericAbilityGameData.Empty;
			this.NormalUnarmedAttack = AttackBaseGameData.Empty;
			this.MonkUnarmedAttack = AttackBaseGameData.Empty;
			this.FlankedAffliction = AfflictionGameData.Empty;
			this.BondedGriefAffliction = AfflictionGameData.Empty;
			this.ProneAffliction = AfflictionGameData.Empty;
			this.FatigueAffliction = AfflictionGameData.Empty;
			this.MaimedAffliction = AfflictionGameData.Empty;
			this.SlogZoneAffliction = AfflictionGameData.Empty;
			this.SpiritshiftKeyword = KeywordGameData.Empty;
			this.InvisibleKeyword = KeywordGameData.Empty;
			this.ImmunityKeyword = KeywordGameData.Empty;
			this.ResistanceKeyword = KeywordGameData.Empty;
			this.WeaknessKeyword = KeywordGameData.Empty;
			this.SpellKeyword = KeywordGameData.Empty;
			this.BossKeyword = KeywordGameData.Empty;
			this.KithGibs = GibGameData.Empty;
			this.KithBlood = BloodGameData.Empty;
			this.NoneSubclass = CharacterSubClassGameData.Empty;
			this.EmpowerGlossaryEntry = GlossaryEntryGameData.Empty;
			this.MoneyGlossaryEntry = GlossaryEntryGameData.Empty;
			this.SevereInjuryKeyword = KeywordGameData.Empty;
			this.PlayShipDeepWaterUpgrade = ShipUpgradeGameData.Empty;
			this.DefaultGhostMaterialReplacement = MaterialReplacementGameData.Empty;
			this.LockpickReference = ItemGameData.Empty;
			this.SummonDurationEffect = StatusEffectGameData.Empty;
			this.PriestClass = CharacterClassGameData.Empty;
			this.PaladinClass = CharacterClassGameData.Empty;
			this.RangerClass = CharacterClassGameData.Empty;
			this.SpoiledFoodItem = ItemGameData.Empty;
			// Zero-length arrays and an empty list mirror the normalised state that
			// UpdateReferences produces for null input.
			this.DamageTypeInjuries = new InjuryList[0];
			this.DefaultKeywordEffects = new KeywordEffect[0];
			this.ProfiencyEquippableDisplays = new GlobalDataReferencesProfiencyPairStructure[0];
			this.InjuryKeywords = new List<KeywordGameData>();
		}

		/// <summary>
		/// Reads property/value pairs from the reader until the end of the current object. Only
		/// recognised names change state, and each value is stored as read without resolving
		/// anything; UpdateReferences does the resolving afterwards.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			// Read advances one token at a time. A property value read inside a branch is consumed
			// there, so the next iteration starts at the following token.
			while (jsonReader.Read())
			{
				// Tokens that are neither property names nor the end of an object, such as the
				// value of an unrecognised property, fall through both branches and are skipped.
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					// Names are matched with String.Equals, which compares ordinally and is
					// case-sensitive. A property spelled "secondWindAbilityID" would therefore
					// match no branch.
					String prop = jsonReader.Value as String;
					if (prop.Equals("SecondWindAbilityID"))
					{
						// ReadAsString consumes the value token. The Guid constructor throws if
						// that string is null or not in a Guid format, which aborts the rest of
						// the parse.
						this.SecondWindAbilityID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("EmptyChantAbilityID"))
					{
						this.EmptyChantAbilityID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("UnarmedProficiencyAbilityID"))
					{
						this.UnarmedProficiencyAbilityID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("MonasticUnarmedAbilityID"))
					{
						this.MonasticUnarmedAbilityID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("NormalUnarmedAttackID"))
					{
						this.NormalUnarmedAttackID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("MonkUnarmedAttackID"))
					{
						this.MonkUnarmedAttackID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("FlankedAfflictionID"))
					{
						this.FlankedAfflictionID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("BondedGriefAfflictionID"))
					{
						this.BondedGriefAfflictionID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("ProneAfflictionID"))
					{
						this.ProneAfflictionID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("FatigueAfflictionID"))
					{
						this.FatigueAfflictionID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("MaimedAfflictionID"))
					{
						this.MaimedAfflictionID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("SlogZoneAfflictionID"))
					{
						this.SlogZoneAfflictionID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("DamageTypeInjuries"))
					{
						// The reader is handed over positioned on the property name, and
						// GameDataObject.ParseArray reads the array value from there.
						this.DamageTypeInjuries = GameDataObject.ParseArray<InjuryList>(jsonReader);
					}
					else if (prop.Equals("InjuryKeywordsIDs"))
					{
						// Produces the list of IDs that UpdateReferences later turns into
						// InjuryKeywords. A repeated property replaces any earlier list.
						this.InjuryKeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (prop.Equals("SpiritshiftKeywordID"))
					{
						this.SpiritshiftKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("InvisibleKeywordID"))
					{
						this.InvisibleKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("ImmunityKeywordID"))
					{
						this.ImmunityKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("ResistanceKeywordID"))
					{
						this.ResistanceKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("WeaknessKeywordID"))
					{
						this.WeaknessKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("SpellKeywordID"))
					{
						this.SpellKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("BossKeywordID"))
					{
						this.BossKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("KithGibsID"))
					{
						this.KithGibsID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("KithBloodID"))
					{
						this.KithBloodID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("DefaultBlood"))
					{
						// Stored directly as a string, with no Guid conversion and no later
						// lookup.
						this.DefaultBlood = jsonReader.ReadAsString();
					}
					else if (prop.Equals("DefaultKeywordEffects"))
					{
						// Elements are parsed here and resolved later by UpdateReferences.
						this.DefaultKeywordEffects = GameDataObject.ParseArray<KeywordEffect>(jsonReader);
					}
					else if (prop.Equals("NoneSubclassID"))
					{
						this.NoneSubclassID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("EmpowerGlossaryEntryID"))
					{
						this.EmpowerGlossaryEntryID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("MoneyGlossaryEntryID"))
					{
						this.MoneyGlossaryEntryID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("SevereInjuryKeywordID"))
					{
						this.SevereInjuryKeywordID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("PlayShipDeepWaterUpgradeID"))
					{
						this.PlayShipDeepWaterUpgradeID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("DefaultGhostMaterialReplacementID"))
					{
						this.DefaultGhostMaterialReplacementID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("LockpickReferenceID"))
					{
						this.LockpickReferenceID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("SummonDurationEffectID"))
					{
						this.SummonDurationEffectID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("ProfiencyEquippableDisplays"))
					{
						// Same inline array parsing as DamageTypeInjuries and
						// DefaultKeywordEffects.
						this.ProfiencyEquippableDisplays = GameDataObject.ParseArray<GlobalDataReferencesProfiencyPairStructure>(jsonReader);
					}
					else if (prop.Equals("PriestClassID"))
					{
						this.PriestClassID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("PaladinClassID"))
					{
						this.PaladinClassID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("RangerClassID"))
					{
						this.RangerClassID = new Guid(jsonReader.ReadAsString());
					}
					else if (prop.Equals("SpoiledFoodItemID"))
					{
						this.SpoiledFoodItemID = new Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject token ends parsing, so the method consumes exactly one
					// object's worth of properties and leaves the reader just past it.
					break;
				}
			}
		}
	}
}
