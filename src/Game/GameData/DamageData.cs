/*
 * Holds one ability's damage definition (primary and alternate damage type, a Minimum to Maximum
 * range and any extra damage procs) and turns it into adjusted numbers and tooltip text; Parse
 * fills it from JSON. GetMinimum and GetMaximum each start from the raw value, scale it by the
 * attack's effect multiplier and let the triggering or origin ability adjust it for shape.
 * GetMinimum further applies the owner's status-effect context, and the convenience overloads only
 * look up that context. RollDamage, AverageBaseDamage and the string builders all work from those
 * two results, optionally recording each step in a StatBreakdown.
 */
using System;
using System.Text;
using Game.GameData;
using Game.UI;
using Onyx;
using Random = UnityEngine.Random;
using Newtonsoft.Json;

namespace Game.GameData
{
	#region Types

	//----------------------------------------
	// -DamageData
	//----------------------------------------

	// This object is used to refer to the damage done by a single ability
	public class DamageData : Onyx.GameDataStructure
	{
		//----------------
		// CONSTRUCTOR
		//----------------

		public DamageData() {}

		//----------------
		// PUBLICS
		//----------------

		public float GetMinimum( UnityEngine.GameObject owner, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null )
		{
			// Looks up a StatusEffectManager on the object; without one the calculation runs with
			// no status-effect context, so only the multiplier and shape steps apply.
			StatusEffectManager manager = ComponentUtils.GetComponent<StatusEffectManager>( owner );
			if ( manager )
				return GetMinimum( owner, manager.Context, attack, breakdown );
			return GetMinimum( owner, null, attack, breakdown );
		}

		public float GetMinimum( CharacterStats owner, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null )
		{
			if ( owner && owner.StatusEffectManager )
				return GetMinimum( owner.gameObject, owner.StatusEffectManager.Context, attack, breakdown );
			return GetMinimum( owner.GetGameObject(), null, attack, breakdown );
		}

		public float GetMinimum( UnityEngine.GameObject owner, StatusEffectContext context, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null )
		{
			// Example: a Minimum of 10 with an attack EffectValueMultiplier of 1.5 starts at 15. A
			// live attack instance takes priority over its game data, and with neither the raw
			// Minimum is kept.
			float minDamage = Minimum;

			///Multiply by skill/effect impact.
			if ( attack.Instance != null )
				minDamage *= attack.Instance.EffectValueMultiplier;
			else if ( false == attack.GameData.IsNullOrEmpty() )
				minDamage *= attack.GameData.EffectValueMultiplier;

			///Start result with flat damage.
			AdjustedValue result = StatBreakdown.SetBaseValue( breakdown, minDamage );

			///Next adjust for shape.
			AttackBase attackInstance = attack.Instance;
			// Shape adjustment comes only from a live attack instance. A triggering ability, when
			// present, is used instead of the ability the attack originated from, and its return
			// value replaces result.BaseValue.
			if ( attackInstance != null )
			{
				if ( attackInstance.TriggeringAbility != null )
					result.BaseValue = attackInstance.TriggeringAbility.AdjustDamage( result, owner, attackInstance.Empowered, attackInstance.ShapeAdjust, breakdown );
				else if ( attackInstance.AbilityOrigin != null )
					result.BaseValue = attackInstance.AbilityOrigin.AdjustDamage( result, owner, attackInstance.Empowered, attackInstance.ShapeAdjust, breakdown );
			}

			// Status effects apply in a fixed order: first the weapon minimum multiplier, only for
			// attacks with a weapon origin, then the general DamageMinimum effect, each taking the
			// previous result as input.
			if ( context != null )
			{
				///Reduce damage using adjustment for weapon
				if ( attackInstance != null && attackInstance.WeaponOrigin != null )
					result = context.CalculateStatValueForAttack( result, StatusEffectType.MinimumWeaponDamageMultiplier, attackInstance, breakdown );
				///Adjust using general damage minimum multiplier.
				result = context.CalculateStatValueForAttack( result, StatusEffectType.DamageMinimum, attackInstance, breakdown );
			}
			// AdjustedValue converts implicitly to the float return type.
			return result;
		}

		public float GetMaximum( CharacterStats owner, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null )
		{
			if ( owner && owner.StatusEffectManager )
				return GetMaximum( owner.gameObject, owner.StatusEffectManager.Context, attack, breakdown );
			return GetMaximum( owner.GetGameObject(), null, attack, breakdown );
		}

		public float GetMaximum( UnityEngine.GameObject owner, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null )
		{
			StatusEffectManager manager = ComponentUtils.GetComponent<StatusEffectManager>( owner );
			if ( manager )
				return GetMaximum( owner, manager.Context, attack, breakdown );
			return GetMaximum( owner, null, attack, breakdown );
		}

		public float GetMaximum( UnityEngine.GameObject owner, StatusEffectContext context, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null )
		{
			float maxDamage = Maximum;

			///Multiply by skill/effect impact.
			if ( attack.Instance != null )
				maxDamage *= attack.Instance.EffectValueMultiplier;
			else if ( false == attack.GameData.IsNullOrEmpty() )
				maxDamage *= attack.GameData.EffectValueMultiplier;

			///Start result with flat damage.
			AdjustedValue result = StatBreakdown.SetBaseValue( breakdown, maxDamage );

			AttackBase attackInstance = attack.Instance;
			if ( attackInstance != null )
			{
				///Adjust for shape.
				if ( attackInstance.TriggeringAbility != null )
					result.BaseValue = attackInstance.TriggeringAbility.AdjustDamage( result, owner, attackInstance.Empowered, attackInstance.ShapeAdjust, breakdown );
				else if ( attackInstance.AbilityOrigin != null )
					result.BaseValue = attackInstance.AbilityOrigin.AdjustDamage( result, owner, attackInstance.Empowered, attackInstance.ShapeAdjust, breakdown );
			}

			return result;
		}

		public float AverageBaseDamage( CharacterStats attacker, GameDataOrInstance<AttackBase, AttackBaseGameData> attack )
		{
			// Midpoint of the adjusted range: an adjusted minimum of 10 and maximum of 20 average
			// to 15.
			return ( GetMaximum( attacker, attack ) + GetMinimum( attacker, attack ) ) / 2.0f;
		}

		/// <summary>
		/// Copies every field from damageData. The proc array is rebuilt with fresh DamageProc
		/// copies so the two objects do not share proc instances, and the source must have a
		/// non-null DamageProcs array.
		/// </summary>
		public void Copy( DamageData damageData )
		{
			DamageType = damageData.DamageType;
			AlternateDamageType = damageData.AlternateDamageType;
			Minimum = damageData.Minimum;
			Maximum = damageData.Maximum;
			DamageProcs = new DamageProc[damageData.DamageProcs.Length];
			for ( int i = 0; i < damageData.DamageProcs.Length; ++i )
			{
				DamageProcs[i] = new DamageProc( damageData.DamageProcs[i] );
			}
		}

		#region Accessors

		public bool DoesDamage
		{
			// True whenever the maximum is positive; a 0 to 0 entry reports no damage.
			get { return Maximum > 0.0f; }
		}

		public DamageType DamageType
		{
			get; private set;
		}

		public DamageType AlternateDamageType
		{
			get; private set;
		}

		public float Minimum
		{
			get; private set;
		}

		public float Maximum
		{
			get; private set;
		}

		public DamageProc[] DamageProcs
		{
			get; set;
		}

		public Range1D Range
		{
			// Builds a new Range1D from the raw, unadjusted bounds on each access.
			get { return new Range1D( Minimum, Maximum ); }
		}

		public float RollDamage( CharacterStats roller, GameDataOrInstance<AttackBase, AttackBaseGameData> attack )
		{
			return RollDamage(roller, attack, 0.0f);
		}

		public float RollDamage( CharacterStats roller, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, float skewDamageRangeMultiplier)
		{
			float minDamage = GetMinimum( roller, attack );
			float maxDamage = GetMaximum( roller, attack );
			// The skew raises the low end of the roll toward the maximum. With an adjusted min of
			// 10, max of 20 and skew of 0.5, the lower bound becomes 10 + 0.5 × 10 = 15 and the
			// roll is inclusive over 15 to 20. A skew of 0 keeps the full range, and 1 collapses
			// it to the maximum.
			float adjustedMinDamage = skewDamageRangeMultiplier * (maxDamage - minDamage);
			return OEIRandom.RangeInclusive( minDamage + adjustedMinDamage, maxDamage );
		}

		public string GetString( CharacterStats attackerStats, StatusEffectContext context, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, float bounceDamageMult )
		{
			// Falls back to the attacker's own status-effect context when none is passed in.
			if ( context == null && attackerStats != null )
				context = attackerStats.StatusEffectManager.Context;

			var stringBuilder = new StringBuilder();

			// Separate breakdowns for minimum and maximum, each tagged with the damage-type icon
			// and formatted with no decimals, collect the adjustments made below for the tooltip.
			StatBreakdown minDamageBreakdown = new StatBreakdown( StringTableType.Gui, 428, UICharacterStatIconGetter.GetDamageTypeSprite( DamageType ) );
			minDamageBreakdown.ValueFormatSpecifier = "#0";
			StatBreakdown maxDamageBreakdown = new StatBreakdown( StringTableType.Gui, 428, UICharacterStatIconGetter.GetDamageTypeSprite( DamageType ) );
			maxDamageBreakdown.ValueFormatSpecifier = "#0";
			AdjustedValue minDamage = GetMinimum( attackerStats.GetGameObject(), context, attack, minDamageBreakdown );
			AdjustedValue maxDamage = GetMaximum( attackerStats.GetGameObject(), context, attack, maxDamageBreakdown );

			// With an attacker, its own AdjustDamage applies further adjustments; with only a
			// context, the status effects are applied directly through CombatMath; with neither,
			// the values stay as computed above.
			if ( attackerStats != null )
			{
				minDamage = attackerStats.AdjustDamage( context, minDamage, attack, DamageType, null, minDamageBreakdown );
				maxDamage = attackerStats.AdjustDamage( context, maxDamage, attack, DamageType, null, maxDamageBreakdown );
			}
			else if ( context != null )
			{
				minDamage = CombatMath.AdjustDamageByStatusEffects( context, minDamage, null, null, DamageType, attack, minDamageBreakdown );
				maxDamage = CombatMath.AdjustDamageByStatusEffects( context, maxDamage, null, null, DamageType, attack, maxDamageBreakdown );
			}
			// The bounce multiplier is recorded as a multiplicative bonus in each breakdown and
			// also multiplied into the value, then the final value is stored as the breakdown
			// total.
			minDamage.Multiply( StatBreakdown.AddMultiplicativeBonus( minDamageBreakdown, bounceDamageMult, StringTableType.Gui, 2571 ) );
			maxDamage.Multiply( StatBreakdown.AddMultiplicativeBonus( maxDamageBreakdown, bounceDamageMult, StringTableType.Gui, 2571 ) );
			minDamageBreakdown.Total = minDamage;
			maxDamageBreakdown.Total = maxDamage;

			// Compared as floats; equal bounds print as one number instead of a min to max pair.
			if ( (float)minDamage != (float)maxDamage )
				stringBuilder.AppendGuiFormat( 445, TextUtils.FormatBase( minDamageBreakdown ), TextUtils.FormatBase( maxDamageBreakdown ) );
			else
				stringBuilder.Append( TextUtils.FormatBase( minDamageBreakdown ) );

			stringBuilder.Append( GetDamageTypeString() );

			// Each proc follows the damage type, separated by a comma.
			foreach ( DamageProc damageProc in DamageProcs )
			{	
				stringBuilder.Append( GuiStringTable.Comma() );
				stringBuilder.Append( damageProc.ToString() );
			}
			return stringBuilder.ToString();
		}

		public string GetBaseRangeString( CharacterStats attackerStats, GameDataOrInstance<AttackBase, AttackBaseGameData> attack )
		{
			// The base range uses no bounce scaling, so the multiplier stays 1 and the shown
			// bounds are the GetMinimum and GetMaximum results formatted with no decimals.
			float bounceMultiplier = 1f; 

			float attackerBaseMinDamage = GetMinimum( attackerStats, attack );
			float attackerBaseMaxDamage = GetMaximum( attackerStats, attack );

			string minDamage = FloatUtils.ToStringObfuscate( attackerBaseMinDamage * bounceMultiplier, "#0");
			string maxDamage = FloatUtils.ToStringObfuscate( attackerBaseMaxDamage * bounceMultiplier, "#0");

			return GuiStringTable.Format( 445, minDamage, maxDamage );
		}

		public string GetDamageTypeString()
		{
			// With an alternate type, both types are shown as linked text with their icons,
			// separated by a space; otherwise only the primary type is shown.
			if ( AlternateDamageType != DamageType.None )
			{
				return TextTagging.CreateLinkText( TextTagging.LinkProtocol.NeutralValue, GuiStringTable.GetDamageTypeString( DamageType ), UICharacterStatIconGetter.GetDamageTypeSpriteTag( DamageType ) )
					+ " "
					+ TextTagging.CreateLinkText( TextTagging.LinkProtocol.NeutralValue, GuiStringTable.GetDamageTypeString( AlternateDamageType ), UICharacterStatIconGetter.GetDamageTypeSpriteTag( AlternateDamageType ) );
			}
			return TextTagging.CreateLinkText( TextTagging.LinkProtocol.NeutralValue, GuiStringTable.GetDamageTypeString( DamageType ), UICharacterStatIconGetter.GetDamageTypeSpriteTag( DamageType ) );
		}

		public static bool IsNormalDamageType( DamageType damageType )
		{
			// Excludes None and any value at or past Count, so Count itself returns false.
			return damageType != DamageType.None && damageType < DamageType.Count;
		}
		#endregion Accessors

		public override void Parse( JsonTextReader jsonReader )
		{
			// Reads property and value pairs until this object's EndObject, and each ReadAs call
			// consumes the value token that follows its key. Keys other than the five listed set
			// nothing, and Enum.Parse throws on a damage type name that does not match a
			// DamageType member.
			while ( jsonReader.Read() )
			{
				// Keep reading in values until we are done
				if ( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string key = jsonReader.Value as string;

					// Look for damage type
					if ( key.Equals( "DamageType" ) )
					{
						DamageType = (DamageType)System.Enum.Parse( typeof ( DamageType ), jsonReader.ReadAsString() );
					}
					else if ( key.Equals ( "AlternateDamageType" ) )
					{
						AlternateDamageType = (DamageType)System.Enum.Parse( typeof ( DamageType ), jsonReader.ReadAsString() );
					}
					else if ( key.Equals( "Minimum" ) )
					{
						Minimum = (float)jsonReader.ReadAsDecimal();
					}
					else if ( key.Equals( "Maximum" ) )
					{
						Maximum = (float)jsonReader.ReadAsDecimal();
					}
					else if ( key.Equals( "DamageProcs" ) )
					{
						DamageProcs = ParseArray<DamageProc>( jsonReader );
					}
				}
				else if ( jsonReader.TokenType == JsonToken.EndObject )
				{
					return;
				}
			}
		}
	}

	//----------------------------------------
	// -DamageProc
	//----------------------------------------

    public class DamageProc : Onyx.GameDataStructure
    {
        public DamageProc()
        {    
        }

        /// <summary>
        /// Copy constructor used by DamageData.Copy; it carries over the type and percentage.
        /// </summary>
        public DamageProc( DamageProc other )
            : this( other.DamageType, other.PercentOfBaseDamage )
        {    
        }

        public DamageProc( DamageType type, float percent )
        {
            PercentOfBaseDamage = percent;
            DamageType = type;
        }

        public override string ToString()
        {
            // The percentage is shown as a bonus multiplier: a PercentOfBaseDamage of 0.25 is
            // passed as 1.25.
            return GuiStringTable.Format( 1208/*DETAIL_ATTACK_PROC*/, TextUtils.MultiplierAsPercentBonus( 1.0f + PercentOfBaseDamage ), GuiStringTable.GetDamageTypeString( DamageType ) );
        }

        public DamageType DamageType
        {
            get; private set;
        }

        public float PercentOfBaseDamage
        {
            get; private set;
        }

        public override void Parse( JsonTextReader jsonReader )
        {
            // Reads values until the object's EndObject and sets only DamageType and
            // PercentOfBaseDamage; Enum.Parse throws on a name that does not match a DamageType
            // member.
            while ( jsonReader.Read() )
            {
                // Keep reading in values until we are done
                if ( jsonReader.TokenType == JsonToken.String )
                {
                    string key = jsonReader.Value as string;

                    // Look for damage type
                    if ( key.Equals( "DamageType" ) )
                    {
                        DamageType = (DamageType)System.Enum.Parse( typeof ( DamageType ), jsonReader.ReadAsString() );
                    }
                    else if ( key.Equals( "PercentOfBaseDamage" ) )
                    {
                         PercentOfBaseDamage = (float)jsonReader.ReadAsDecimal();
                    }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                {
                    return;
                }
            }
        }
    }

	#endregion
}
