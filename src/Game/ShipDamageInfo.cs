/*
 * Records one attack between the two duel participants and turns it into damage, tooltip text and
 * audio. The caller sets the to-hit outcome with SetToHitRoll, may attach StatBreakdowns, then
 * calls RollDamage, which reads IsHit and IsCrit to fill DamageType, DamageAmount and
 * AppliedEvent. PlayDamageSound and GetTooltipContent read those results afterwards. Cannon
 * attacks use the second constructor, which also stores the cannon item, its cannon component and
 * the ammo type that RollDamage needs.
 */
using System;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;
using Game.UI;

namespace Game
{
	public class ShipDamageInfo : IAbilityTooltipContent, IDisplayName, IIcon
	{
		public ShipDuelParticipant Attacker;
		public ShipDuelParticipant Target;

		public ShipAttackType AttackType;
		public ShipUpgradeItem CannonItem;
		/// <summary>
		/// Only set by the cannon constructor; RollDamage uses it to pick a critical-hit event.
		/// </summary>
		ShipUpgradeCannonComponent m_cannonComponent;
		public ShipDuelAmmoTypeGameData AmmoType;
		public ShipDamageData DamageData;

		public StatBreakdown ToHitBreakdown;
		public StatBreakdown DamageBreakdown;

		public float BaseDamageMultiplier = 1f;
		public int DamageAmount;
		public ShipDuelDamageType DamageType;
		public ShipDuelEventGameData AppliedEvent;

		public bool IsHit;
		public bool IsCrit;
		public bool IsRakingFire;

		/// <summary>
		/// Drawn once per instance at construction.
		/// </summary>
		public int RandomSeed;

		public ShipDamageInfo( ShipDuelParticipant attacker, ShipDuelParticipant target, ShipAttackType attackType, ShipDamageData damageData )
		{
			Attacker = attacker;
			Target = target;
			AttackType = attackType;
			CannonItem = null;
			m_cannonComponent = null;
			DamageData = damageData;

			ToHitBreakdown = null;
			DamageBreakdown = null;

			DamageAmount = 0;
			DamageType = ShipDuelDamageType.Hull;
			// Empty means no event is applied; RollDamage replaces it only on a critical hit that
			// finds an event.
			AppliedEvent = ShipDuelEventGameData.Empty;

			IsHit = false;
			IsCrit = false;
			IsRakingFire = false;

			RandomSeed = OEIRandom.Int();
		}

		/// <summary>
		/// Chains to the base constructor with the cannon component's damage data, then rejects a
		/// null or empty ammo type before storing the cannon details.
		/// </summary>
		public ShipDamageInfo(ShipDuelParticipant attacker, ShipDuelParticipant target, ShipUpgradeItem cannon, ShipDuelAmmoTypeGameData ammoType) : this(attacker, target, ShipAttackType.Cannon, cannon.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>().Damage)
		{
			if(ammoType.IsNullOrEmpty())
			{
				throw new ArgumentNullOrEmptyException("ammoType");
			}

			CannonItem = cannon;
			AmmoType = ammoType;
			m_cannonComponent = cannon.ShipUpgradeData.GetComponent<ShipUpgradeCannonComponent>();
		}

		public void SetToHitRoll(bool isHit, bool isCrit)
		{
			IsHit = isHit;
			IsCrit = isCrit;
		}

		/// <summary>
		/// Does nothing on a miss, leaving DamageAmount at 0 and DamageType at Hull. Example: a
		/// roll of 10 with multiplier 1, a raking factor of 1.5 and a difficulty factor of 1.1
		/// gives 10, then 15, then 16.5, stored as 17.
		/// </summary>
		public void RollDamage(ShipState targetShip)
		{
			if(IsHit)
			{
				if(CannonItem != null)
				{
					// Cannon shots draw the damage type from the ammo; other attacks draw it from
					// their own damage data.
					DamageType = AmmoType.GetRandomDamageType(targetShip);
				}
				else
				{
					DamageType = DamageData.GetRandomDamageType(targetShip);
				}

				float damageAmount = DamageData.RollDamage(DamageType) * BaseDamageMultiplier;

				// The breakdown gets the value before the raking and difficulty factors, so those
				// show as separate bonuses.
				StatBreakdown.SetBaseValue(DamageBreakdown, damageAmount);

				if(CannonItem != null)
				{
					ShipCombatRelativeBearing attackerBearingToTarget = targetShip.BearingToOther;
					// Shots from the target's fore or aft count as raking fire and get the
					// type-specific multiplier from the duel settings.
					if(attackerBearingToTarget == ShipCombatRelativeBearing.Fore || attackerBearingToTarget == ShipCombatRelativeBearing.Aft)
					{
						IsRakingFire = true;
						damageAmount *= StatBreakdown.AddMultiplicativeBonus(DamageBreakdown, ShipDuelSettingsGameData.Instance.GetRakingFireDamageMultiplier(DamageType), StringTableType.Gui, GuiStrings.RAKING_FIRE_BRACKET);
					}
				}

				// The difficulty multiplier scales only damage dealt to the player's ship.
				if(targetShip.IsPlayer)
				{
					damageAmount *= StatBreakdown.AddMultiplicativeBonus(DamageBreakdown, ShipDuelSettingsGameData.Instance.GetDifficultySettings( GameState.Option.Difficulty ).EnemyDamageMultiplier, GuiStringTable.GetDifficultyDatabaseString( GameState.Option.Difficulty ) );
				}

				// Rounded up, so any positive fraction deals at least 1.
				DamageAmount = Mathf.CeilToInt(damageAmount);
				if(DamageBreakdown != null)
				{
					DamageBreakdown.Total = DamageAmount;
				}

				if (IsCrit)
				{
					ShipDuelEventGameData damageEvent = m_cannonComponent.GetRandomEvent(targetShip, DamageType);
					if(!damageEvent.IsNullOrEmpty())
					{
						AppliedEvent = damageEvent;
					}
				}
			}
		}
		
		/// <summary>
		/// Looks up the settings value for the threshold band that contains the current distance
		/// between the ships.
		/// </summary>
		public float GetDamageSoundJumpstart()
		{
			float shipDistance = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Distance;
			return ThresholdValue.GetValueForThreshold( ShipDuelSettingsGameData.Instance.DamageEventJumpstart, shipDistance );
		}

		public void PlayDamageSound()
		{
			// Exactly one of the three amount parameters gets a normalized value and the other two
			// are zeroed, so amounts from an earlier hit never linger.
			if(DamageType != ShipDuelDamageType.Count && DamageAmount > 0f)
			{
				SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_type", DamageType.GetRTPCValue() );

				if(DamageType == ShipDuelDamageType.Hull)
				{
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_hull_amount", ShipDuelSettingsGameData.Instance.HullDamageRange.GetNormalized(DamageAmount) );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_sail_amount", 0f );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_crew_amount", 0f );
				}
				else if(DamageType == ShipDuelDamageType.Sail)
				{
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_hull_amount", 0f );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_sail_amount", ShipDuelSettingsGameData.Instance.SailDamageRange.GetNormalized(DamageAmount) );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_crew_amount", 0f );
				}
				else if(DamageType == ShipDuelDamageType.AboveDeckCrew || DamageType == ShipDuelDamageType.BelowDeckCrew || DamageType == ShipDuelDamageType.AnyCrew)
				{
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_hull_amount", 0f );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_sail_amount", 0f );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_crew_amount", ShipDuelSettingsGameData.Instance.CrewDamageRange.GetNormalized(DamageAmount) );
				}
				else
				{
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_hull_amount", 0f );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_sail_amount", 0f );
					SingletonBehavior<GlobalAudioManager>.Instance.SetParameter( "ship_damage_crew_amount", 0f );
				}

				string damageEvent = null;

				switch(AttackType)
				{
					case ShipAttackType.Cannon:
					{
						damageEvent = ShipDuelSettingsGameData.Instance.CannonDamageEvent;
						break;
					}
					case ShipAttackType.Ram:
					{
						damageEvent = ShipDuelSettingsGameData.Instance.RamDamageEvent;
						break;
					}
					default:
					{
						damageEvent = ShipDuelSettingsGameData.Instance.OtherDamageEvent;
						break;
					}
				}
				// Plays on the participant opposite the attacker: the cast flips 0 and 1, so
				// attacker 0 sounds on participant 1.
				SingletonBehavior<ShipDuelManager>.Instance.PlayAudioEvent( (ShipDuelParticipant)(1 - (int)Attacker), damageEvent );
			}
		}

		/// <summary>
		/// Lists the to-hit breakdown, then the damage as its breakdown or as a generic
		/// amount-and-type line; the final Trim drops the leading and trailing blank lines.
		/// </summary>
		public string GetTooltipContent( GameObject owner, bool advancedMode )
		{
			StringBuilder builder = new StringBuilder();
			if(ToHitBreakdown != null)
			{
				builder.AppendLine(ToHitBreakdown.GetTooltipContent( owner, advancedMode ) );
			}

			if(DamageAmount != 0)
			{
				if(DamageBreakdown != null)
				{
					builder.AppendLine(DamageBreakdown.GetTooltipContent( owner, advancedMode ) );
				}
				else
				{
					builder.AppendLine();
					builder.AppendGuiFormat(GuiStrings.SHIP_DAMAGE_GENERIC, DamageAmount, GuiStringTable.GetShipDamageTypeString(DamageType));
					builder.AppendLine();
				}
			}

			return builder.ToString().Trim();
		}

		/// <summary>
		/// Name and icon come from the cannon item, which only the cannon constructor sets.
		/// </summary>
		public string GetName(Gender gender)
		{
			return CannonItem.GetName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			return CannonItem.GetSpriteIcon();
		}

		/// <summary>
		/// A named method used as the predicate when counting hits in ShipDuelActionResult.
		/// </summary>
		public static bool IsHitLambda(ShipDamageInfo info)
		{
			return info.IsHit;
		}
	}
}
