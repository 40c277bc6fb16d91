/*
 * Holds global ability tuning values and chooses which level-scaling curve applies to an ability's
 * stats. A game data object links one AbilitySettingsComponent in AssignComponentLinks, falling
 * back to that component's Empty object, and each proxied property reads through it. The static
 * Instance caches the first such object the ResourceManager returns. The Adjust* methods all route
 * through ApplyScaling, which inspects the ability and its attack to pick one of five default
 * scalers, then calls a cached delegate that forwards to the matching method on that scaler. A
 * serializable reference class resolves its stored ID to the object lazily and substitutes the
 * shared Empty object when lookup fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Onyx;
using Game.GameData;

namespace Game.GameData
{
	
	/// <summary>
	/// Auto generated class.
	/// Inherit from this class to add functionality
	/// </summary>
	public partial class AbilitySettingsGameData : GameDataObject
	{
		/// <summary>
		/// Parsed into a Guid by the reference class's static initializer, so this string must stay
		/// in valid GUID format or System.Guid throws a FormatException when that class is first
		/// used.
		/// </summary>
		public const string DataTypeID = "7f48d331-7b36-4533-9686-b5a43a5df70b";
		
		public const string BundleName = "global";
		
		//The below section will store an "empty" object for when a data object could not be found
		//To make this work, make sure to add the proper return statement and initialize every value in the "InitEmptyGameDataObject()" function
		private static AbilitySettingsGameData s_empty = null;
		/// <summary>
		/// Built and initialised once on first access, then the same instance is returned to every
		/// caller, including the reference class when its lookup fails; `new` hides the base class
		/// Empty.
		/// </summary>
		public static new AbilitySettingsGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AbilitySettingsGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		
		private static AbilitySettingsGameData s_instance = null;
		/// <summary>
		/// Caches the first object the ResourceManager returns; if that lookup gives null, the null
		/// check repeats the lookup on every access until one is found.
		/// </summary>
		public static AbilitySettingsGameData Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = ResourceManager.GetFirstGameDataObject<AbilitySettingsGameData>();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Binds each private *Lambda method to a readonly delegate field once, so the public
		/// Adjust* calls reuse these delegates instead of creating a new one from the method group
		/// on every call.
		/// </summary>
		public AbilitySettingsGameData()
			: base()
		{
			m_adjustDamageLambda      = AdjustDamageLambda;
			m_adjustDurationLambda    = AdjustDurationLambda;
			m_adjustBounceCountLambda = AdjustBounceCountLambda;
			m_adjustProjectileCountLambda = AdjustProjectileCountLambda;
			m_adjustAccuracyLambda        = AdjustAccuracyLambda;
			m_adjustPenetrationLambda     = AdjustPenetrationLambda;
		}
		
		/// <summary>
		/// One set shared by every instance and reused by the IEnumerable overload of
		/// GetOpposingKeywords.
		/// </summary>
		private static HashSet<KeywordGameData> s_tempKeywordSet = new HashSet<KeywordGameData>();
		
		#region Components
	
		public AbilitySettingsComponent AbilitySettingsComponent { get; private set; }
	
		#endregion
	
		#region Component Linking
		/// <summary>
		/// Runs the base linking first, then resolves the component; until this runs,
		/// AbilitySettingsComponent is null and every proxied getter below would throw a
		/// NullReferenceException.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AbilitySettingsComponent = GetComponent(typeof(AbilitySettingsComponent)) as AbilitySettingsComponent;
			if(AbilitySettingsComponent == null)
			{
				AbilitySettingsComponent = AbilitySettingsComponent.Empty;
			}
		}
		#endregion

		#region Proxied Component Variable Getters
		/// <summary>
		/// Each getter reads straight through the linked component, so it returns either the
		/// authored value or the defaults of AbilitySettingsComponent.Empty.
		/// </summary>
		public float BasePhraseRecitation { get { return AbilitySettingsComponent.BasePhraseRecitation; } }
		public float BasePhraseLinger { get { return AbilitySettingsComponent.BasePhraseLinger; } }
		public float ChantRadius { get { return AbilitySettingsComponent.ChantRadius; } }
		public int AbilityBaseAccuracyPerAbilityLevel { get { return AbilitySettingsComponent.AbilityBaseAccuracyPerAbilityLevel; } }
		public float AbilityBasePenetrationPerAbilityLevel { get { return AbilitySettingsComponent.AbilityBasePenetrationPerAbilityLevel; } }
		public float EmpoweredWeaponAccuracyBonus { get { return AbilitySettingsComponent.EmpoweredWeaponAccuracyBonus; } }
		public float EmpoweredWeaponPenetrationBonus { get { return AbilitySettingsComponent.EmpoweredWeaponPenetrationBonus; } }
		public WhyNotReadyData[] NotReadyData { get { return AbilitySettingsComponent.NotReadyData; } }
		public GenericAbilityLevelScaling DefaultMultiProjectileScaling { get { return AbilitySettingsComponent.DefaultMultiProjectileScaling; } }
		public GenericAbilityLevelScaling DefaultBounceScaling { get { return AbilitySettingsComponent.DefaultBounceScaling; } }
		public GenericAbilityLevelScaling DefaultEffectScaling { get { return AbilitySettingsComponent.DefaultEffectScaling; } }
		public GenericAbilityLevelScaling DefaultWeaponAttackScaling { get { return AbilitySettingsComponent.DefaultWeaponAttackScaling; } }
		public GenericAbilityLevelScaling DefaultFallbackScaling { get { return AbilitySettingsComponent.DefaultFallbackScaling; } }
		public KeywordPair[] OpposedKeywords { get { return AbilitySettingsComponent.OpposedKeywords; } }
		public string FizzleEffect { get { return AbilitySettingsComponent.FizzleEffect; } }
		public EffectAttachType FizzleAttachPoint { get { return AbilitySettingsComponent.FizzleAttachPoint; } }
		#endregion
		
		/// <summary>
		/// Lazy iterator that tests both sides of every pair, so pair order does not matter; for
		/// example, with pairs (A,B) and (C,A), keyword A yields B then C. A keyword listed in
		/// several pairs yields several results, and a pair holding the same keyword on both sides
		/// yields it twice.
		/// </summary>
		public IEnumerable<KeywordGameData> GetOpposingKeywords(KeywordGameData keyword)
		{
			for (int i = 0; i < OpposedKeywords.Length; ++i)
			{
				if (OpposedKeywords[i].KeywordA.Equals(keyword))
				{
					yield return OpposedKeywords[i].KeywordB;
				}
				
				if (OpposedKeywords[i].KeywordB.Equals(keyword))
				{
					yield return OpposedKeywords[i].KeywordA;
				}
			}
		}
		
		/// <summary>
		/// Clears the static set, then adds the opposites of each input keyword, so duplicates
		/// collapse. The set itself is returned, so the next call on any instance overwrites it;
		/// callers that keep the result must copy it before calling again. An empty input returns
		/// an empty set.
		/// </summary>
		public IEnumerable<KeywordGameData> GetOpposingKeywords(IEnumerable<KeywordGameData> keywords)
		{
			s_tempKeywordSet.Clear();
			foreach (KeywordGameData keyword in keywords)
			{
				s_tempKeywordSet.AddRange(GetOpposingKeywords(keyword));
			}
			
			return s_tempKeywordSet;
		}
		
		/// <summary>
		/// Matches the private *Lambda methods, letting ApplyScaling pick the scaler while the
		/// delegate decides which stat method on it is called.
		/// </summary>
		public delegate AdjustedValue AdjustmentDelegate(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null);
		
		private readonly AdjustmentDelegate m_adjustDamageLambda;
		private readonly AdjustmentDelegate m_adjustDurationLambda;
		private readonly AdjustmentDelegate m_adjustBounceCountLambda;
		private readonly AdjustmentDelegate m_adjustProjectileCountLambda;
		private readonly AdjustmentDelegate m_adjustAccuracyLambda;
		private readonly AdjustmentDelegate m_adjustPenetrationLambda;
		
		/// <summary>
		/// Public entry points share one pattern: ApplyScaling selects the scaler, then the
		/// delegate calls the matching stat method on it (here AdjustDamage), passing the breakdown
		/// through.
		/// </summary>
		public AdjustedValue AdjustDamage(GenericAbilityGameData abilityData, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			return ApplyScaling(abilityData, m_adjustDamageLambda, baseValue, currentLevel, breakdown);
		}
		
		private AdjustedValue AdjustDamageLambda(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown)
		{
			return scaler.AdjustDamage(baseValue, currentLevel, abilityData, breakdown);
		}
		
		public AdjustedValue AdjustDuration(GenericAbilityGameData abilityData, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			return ApplyScaling(abilityData, m_adjustDurationLambda, baseValue, currentLevel, breakdown);
		}
		
		private AdjustedValue AdjustDurationLambda(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown)
		{
			return scaler.AdjustDuration(baseValue, currentLevel, abilityData, breakdown);
		}
		
		public AdjustedValue AdjustBounceCount(GenericAbilityGameData abilityData, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			return ApplyScaling(abilityData, m_adjustBounceCountLambda, baseValue, currentLevel, breakdown);
		}
		
		private AdjustedValue AdjustBounceCountLambda(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown)
		{
			return scaler.AdjustBounceCount(baseValue, currentLevel, abilityData, breakdown);
		}
		
		public AdjustedValue AdjustProjectileCount(GenericAbilityGameData abilityData, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			return ApplyScaling(abilityData, m_adjustProjectileCountLambda, baseValue, currentLevel, breakdown);
		}
		
		private AdjustedValue AdjustProjectileCountLambda(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown)
		{
			return scaler.AdjustProjectileCount(baseValue, currentLevel, abilityData, breakdown);
		}
		
		public AdjustedValue AdjustAccuracy(GenericAbilityGameData abilityData, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			return ApplyScaling(abilityData, m_adjustAccuracyLambda, baseValue, currentLevel, breakdown);
		}
		
		private AdjustedValue AdjustAccuracyLambda(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown)
		{
			return scaler.AdjustAccuracy(baseValue, currentLevel, abilityData, breakdown);
		}
		
		public AdjustedValue AdjustPenetration(GenericAbilityGameData abilityData, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			return ApplyScaling(abilityData, m_adjustPenetrationLambda, baseValue, currentLevel, breakdown);
		}
		
		private AdjustedValue AdjustPenetrationLambda(GenericAbilityLevelScaling scaler, AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown)
		{
			return scaler.AdjustPenetration(baseValue, currentLevel, abilityData, breakdown);
		}
		
		/// <summary>
		/// The checks run in a fixed order and the first match wins, so reordering them changes
		/// which scaler an ability gets; abilityData must be non-null because its Attack is read
		/// immediately.
		/// </summary>
		private AdjustedValue ApplyScaling(GenericAbilityGameData abilityData, AdjustmentDelegate adjustment, AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
		{
			AttackBaseGameData attack = abilityData.Attack;
			
			// Each cast gives null when the type does not match, for example rangedAttack is null
			// for a non-ranged attack.
			WeaponAttackAbilityGameData weaponAttack = abilityData as WeaponAttackAbilityGameData;
			AttackRangedGameData rangedAttack = attack as AttackRangedGameData;
			
			// Multi-projectile takes priority over bounce: a ranged attack with ProjectileCount 3
			// and 2 bounces uses this scaler, while ProjectileCount 1 falls through to the later
			// checks.
			if (!IsNullOrEmpty(rangedAttack) && rangedAttack.ProjectileCount > 1)
			{
				// Multi-projectile
				return adjustment(DefaultMultiProjectileScaling, baseValue, currentLevel, abilityData, breakdown);
			}
			
			// Bounce check
			if (!IsNullOrEmpty(attack) && attack.BounceData.Bounces > 0)
			{
				// Bounce scaling applies when the attack is not ranged, or when the multi-hit flag
				// is false; that flag comes from the weapon ability if there is one, otherwise
				// from the ranged attack. The `||` short-circuit keeps rangedAttack.IsMultiHit
				// from being read when there is no ranged attack. For example, a melee attack with
				// 2 bounces gets bounce scaling, while a ranged multi-hit attack with bounces
				// falls through.
				if (IsNullOrEmpty(rangedAttack) || !(weaponAttack != null ? weaponAttack.IsMultiHit : rangedAttack.IsMultiHit))
				{
					return adjustment(DefaultBounceScaling, baseValue, currentLevel, abilityData, breakdown);
				}
			}
			
			// Checked before the effect test, so a weapon attack that also deals damage gets
			// weapon scaling rather than effect scaling.
			if (abilityData is WeaponAttackAbilityGameData)
			{
				return adjustment(DefaultWeaponAttackScaling, baseValue, currentLevel, abilityData, breakdown);
			}
			
			// The `is` test is false for a null attack, so the summon check needs no separate null
			// guard.
			if (abilityData.HasStatusEffectWithDuration || abilityData.HasOffensiveDamageDealingStatusEffect || abilityData.HasHealingStatusEffect || (!IsNullOrEmpty(attack) && attack.DoesDamage) || attack is AttackSummonGameData)
			{
				return adjustment(DefaultEffectScaling, baseValue, currentLevel, abilityData, breakdown);
			}

			// Reached only when none of the earlier categories matched.
			return adjustment(DefaultFallbackScaling, baseValue, currentLevel, abilityData, breakdown);
		}
	}
	
	[System.Serializable]
	public partial class AbilitySettingsGameDataReference : GameDataReference
	{
		/// <summary>
		/// One array is shared by every reference of this type and returned as-is from
		/// GetDataTypes.
		/// </summary>
		private static System.Guid[] s_dataTypeIDs = new System.Guid[]{new System.Guid(AbilitySettingsGameData.DataTypeID)};
	
		public AbilitySettingsGameDataReference() : base()
		{
		}
		
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
	
		/// <summary>
		/// Goes through Data so that resolution happens lazily here as well.
		/// </summary>
		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}
		
		private AbilitySettingsGameData m_data;
		/// <summary>
		/// After the first AssignReference, m_data is never null because of the Empty fallback, so
		/// later reads return the cached object without a lookup.
		/// </summary>
		public AbilitySettingsGameData Data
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
		/// On a failed lookup the shared Empty object is used instead of null; only while the game
		/// is running is the stored ID also cleared to Guid.Empty, so it is kept in edit mode.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as AbilitySettingsGameData;
			if(m_data == null)
			{
				m_data = AbilitySettingsGameData.Empty;
				if(Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}

		#region Proxied Component Variable Getters
		/// <summary>
		/// AssignReference always leaves m_data set, so the read after it does not see null.
		/// </summary>
		public AbilitySettingsComponent AbilitySettingsComponent
		{
			get
			{
				if ( m_data != null )
				{
					return m_data.AbilitySettingsComponent;
				}
				AssignReference();
				return m_data.AbilitySettingsComponent;
			}
		}
		/// <summary>
		/// These getters go through the AbilitySettingsComponent accessor, so the first one read
		/// also resolves the reference.
		/// </summary>
		public float BasePhraseRecitation { get { return AbilitySettingsComponent.BasePhraseRecitation; } }
		public float BasePhraseLinger { get { return AbilitySettingsComponent.BasePhraseLinger; } }
		public float ChantRadius { get { return AbilitySettingsComponent.ChantRadius; } }
		public int AbilityBaseAccuracyPerAbilityLevel { get { return AbilitySettingsComponent.AbilityBaseAccuracyPerAbilityLevel; } }
		public float AbilityBasePenetrationPerAbilityLevel { get { return AbilitySettingsComponent.AbilityBasePenetrationPerAbilityLevel; } }
		public float EmpoweredWeaponAccuracyBonus { get { return AbilitySettingsComponent.EmpoweredWeaponAccuracyBonus; } }
		public float EmpoweredWeaponPenetrationBonus { get { return AbilitySettingsComponent.EmpoweredWeaponPenetrationBonus; } }
		public WhyNotReadyData[] NotReadyData { get { return AbilitySettingsComponent.NotReadyData; } }
		public GenericAbilityLevelScaling DefaultMultiProjectileScaling { get { return AbilitySettingsComponent.DefaultMultiProjectileScaling; } }
		public GenericAbilityLevelScaling DefaultBounceScaling { get { return AbilitySettingsComponent.DefaultBounceScaling; } }
		public GenericAbilityLevelScaling DefaultEffectScaling { get { return AbilitySettingsComponent.DefaultEffectScaling; } }
		public GenericAbilityLevelScaling DefaultWeaponAttackScaling { get { return AbilitySettingsComponent.DefaultWeaponAttackScaling; } }
		public GenericAbilityLevelScaling DefaultFallbackScaling { get { return AbilitySettingsComponent.DefaultFallbackScaling; } }
		public KeywordPair[] OpposedKeywords { get { return AbilitySettingsComponent.OpposedKeywords; } }
		public string FizzleEffect { get { return AbilitySettingsComponent.FizzleEffect; } }
		public EffectAttachType FizzleAttachPoint { get { return AbilitySettingsComponent.FizzleAttachPoint; } }
		#endregion
	
	}
}
