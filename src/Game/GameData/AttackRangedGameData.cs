/*
 * Holds the data for a projectile attack, on top of the shared attack data, and reads the ranged
 * component's launch, projectile-count and multi-hit settings. The attack distance and multi-hit
 * travel distance are scaled by the caster's ranged-distance status effect, and the travel
 * distance is also area-adjusted. The launch position comes from a weapon bone or the caster, or
 * else from the target point, plus a local offset with optional random jitter. GetProjectileCount
 * feeds both LaunchAngles, which fans the projectiles across a cone, and the range tooltip. The
 * range and AOE strings are built from these adjusted values.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.GameData
{

public class AttackRangedGameData : AttackBaseGameData
{
	#region Constants
		
	public const string DataTypeID = "0dc6d0c3-fd70-41f0-a556-d2e45ea2e06c";
	public const string BundleName = "attacks";			// Required for internal use in the Unity editor only.
	
	#endregion

	private static AttackRangedGameData s_empty;
		
	/// <summary>
	/// Special empty instance where all fields and properties are null.
	/// </summary>
	public static AttackRangedGameData Empty
	{
		get
		{
			if (s_empty==null)
			{
				s_empty	=	new AttackRangedGameData();
				s_empty.InitEmptyGameDataObject();
			}
			return s_empty;
		}
	}

	//! Links linked-onto components to actual references.
	public override void AssignComponentLinks()
	{
		base.AssignComponentLinks();

		// A missing component is replaced by the shared Empty, so every getter below has an object
		// to read.
		AttackRangedComponent = GetComponent(typeof(GameData.AttackRangedComponent)) as GameData.AttackRangedComponent;

		if (AttackRangedComponent==null)
		{
			AttackRangedComponent = GameData.AttackRangedComponent.Empty;
		}
	}

	/**
	* Attack Ranged
	**/
	public AttackRangedComponent AttackRangedComponent { get; private set; }
	public bool LaunchAttackOnCollision {get{ return AttackRangedComponent.LaunchAttackOnCollision; }}
	public int ProjectileCount {get{ return AttackRangedComponent.ProjectileCount; }}
	public bool IgnoreMagicDefense {get{ return AttackRangedComponent.IgnoreMagicDefense; }}
	public float ProjectileConeAngle {get{ return AttackRangedComponent.ProjectileConeAngle; }}
	public string ProjectilePrefab {get{ return AttackRangedComponent.ProjectilePrefab; }}
	public bool IsMultiHit {get{ return AttackRangedComponent.IsMultiHit; }}
	public float MultiHitTravelDist {get{ return AttackRangedComponent.MultiHitTravelDist; }}
	public int MultiHitMaxHits {get{ return AttackRangedComponent.MultiHitMaxHits; }}
	public EffectAttachObject LaunchSource {get{ return AttackRangedComponent.LaunchSource; }}
	public Vector3 LaunchOffset {get{ return AttackRangedComponent.LaunchOffset; }}
	public Vector3 LaunchOffsetRandom {get{ return AttackRangedComponent.LaunchOffsetRandom; }}
	
	public override bool IsRangeUsed
	{
		get
		{
			// Range counts as used only when the base says so and the attack also paths to its
			// target.
			return base.IsRangeUsed && PathsToTarget;
		}
	}
	public override AdjustedValue GetTotalAttackDistance(GameObject caster, AttackBase instance, StatBreakdown breakdown = null)
	{
		AdjustedValue distance = base.GetTotalAttackDistance(caster, instance, breakdown);
		
		// status effects
		CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(caster);
		if(characterStats != null)
		{
			// Multiplies the base distance in place and records the status-effect factor in the
			// breakdown. With no CharacterStats, the base distance is returned.
			distance.Multiply(characterStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.RangedAttackDistanceMultiplier, GetAttackOrData(instance), breakdown));
		}
		return distance;
	}
	public AdjustedValue GetMultiHitTravelDist(AttackRanged instance, StatBreakdown breakdown = null)
	{
		// Uses the instance's Owner as the caster. A null instance gives a null caster, and so the
		// unadjusted MultiHitTravelDist.
		return GetMultiHitTravelDist(instance == null ? null : instance.Owner, instance, breakdown);
	}
	public AdjustedValue GetMultiHitTravelDist(GameObject caster, AttackBase instance, StatBreakdown breakdown = null)
	{
		AdjustedValue distance = StatBreakdown.SetBaseValue(breakdown, MultiHitTravelDist);
		
		// status effects
		CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(caster);
		if(characterStats != null)
		{
			// The multiplier is applied first, so AdjustEffectArea receives the already multiplied
			// distance, and the result is replaced by what it returns.
			distance.Multiply(characterStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.RangedAttackDistanceMultiplier, GetAttackOrData(instance), breakdown));
			
			// adjust for ghost
			distance = characterStats.AdjustEffectArea(distance, instance, this, breakdown);
		}
		return distance;
	}
	public override Transform GetLaunchTransform(GameObject caster, IStatusEffectOrigin origin)
	{
		Equippable equippable = origin as Equippable;
		// Only an Equippable origin with an item renderer is searched for a child named
		// fx_bone_01. Otherwise, or when no such child is found, the base launch transform is
		// used.
		if(equippable != null && equippable.ItemRenderer)
		{
			Transform launchOrigin = GameUtilities.FindChild(equippable.ItemRenderer.transform, "fx_bone_01");
			if(launchOrigin)
			{
				return launchOrigin;
			}
		}
		return base.GetLaunchTransform(caster, origin);
	}
	
	public virtual Vector3 GetProjectileLaunchPosition(GameObject caster, AttackBase attackInstance, IStatusEffectOrigin origin, Vector3 target)
	{
		// Launches from the caster's launch transform, or otherwise from the target point. In both
		// cases the offset is oriented by the caster's transform.
		if (LaunchSource == EffectAttachObject.Caster)
		{
			Transform transform = GetLaunchTransform(caster, origin);
			return transform.position + GetLaunchOffset(caster.transform);
		}
		else
		{
			return target + GetLaunchOffset(caster.transform);
		}
	}
	
	public Vector3 GetLaunchOffset(Transform transform)
	{
		Vector3 offset = GetLaunchOffset();
		// Maps the local offset to world space along the transform's axes without scaling. For
		// example, an offset of (1, 2, 0.5) means 1 right, 2 up and 0.5 forward.
		Vector3 position = transform.forward * offset.z + transform.up * offset.y + transform.right * offset.x;
		return position;
	}

	public Vector3 GetLaunchOffset()
	{
		Vector3 baseOffset = LaunchOffset;

		// A zero random range returns the fixed offset and skips the random draw.
		if (LaunchOffsetRandom == Vector3.zero)
		{
			return baseOffset;
		}

		// Each component of a point inside the unit sphere lies in [-1, 1] and is scaled per axis.
		// For example, LaunchOffsetRandom.x = 0.2 moves x by at most 0.2 either way.
		Vector3 randomOffset = UnityEngine.Random.insideUnitSphere;

		baseOffset.x += randomOffset.x * LaunchOffsetRandom.x;
		baseOffset.y += randomOffset.y * LaunchOffsetRandom.y;
		baseOffset.z += randomOffset.z * LaunchOffsetRandom.z;

		return baseOffset;
	}
	
	public int GetProjectileCount(AttackRanged instance, bool empowered, StatBreakdown breakdown = null)
	{
		// The instance's own ProjectileCount is preferred, and the data value is used only when
		// there is no instance.
		int adjustedCount = StatBreakdown.SetBaseValue(breakdown, instance == null ? ProjectileCount : instance.ProjectileCount);

		GameObject caster = instance == null ? null : instance.Owner;
		CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(caster);

		if (characterStats != null)
		{
			GenericAbilityGameData ability = instance == null || instance.AbilityOrigin == null ? null : instance.AbilityOrigin.GenericAbilityData;
			// The ability adjusts the count only when there is more than one projectile, so a
			// single projectile stays single at this step.
			if(!DataObject.IsNullOrEmpty(ability) && adjustedCount > 1)
			{
				adjustedCount = (int)ability.AdjustProjectileCount(adjustedCount, characterStats.GetRelatedPowerLevel(ability, empowered), breakdown);
			}
			// The status multiplier applies whenever stats exist, and the int cast truncates. For
			// example, 3 projectiles with a factor of 1.5 give 4.
			adjustedCount = (int)(adjustedCount * characterStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.ProjectileCountMult, GetAttackOrData(instance), breakdown));
		}

		return adjustedCount;
	}

	/// <summary>
	/// Appends the rotations to quaternionList without clearing it. Each rotation turns dir about
	/// the up axis in dir's own frame, because dir is multiplied first. A count of zero adds
	/// nothing.
	/// </summary>
	public void LaunchAngles(AttackRanged instance, Quaternion dir, bool empowered, List<Quaternion> quaternionList)
	{
		int projectileCount = GetProjectileCount(instance, empowered);
		float angleDiff = ProjectileConeAngle / projectileCount;
		float startAngle = 0.0f;
		int offset = 0;
		// Tracing a 30-degree cone: 3 projectiles get 0, -10 and +10 degrees, and 2 projectiles
		// get -15 and +15. An even count starts one step out, so no projectile flies straight
		// along dir.
		if (projectileCount % 2 == 0)
		{
			startAngle = angleDiff;
			offset = 1;
		}

		for (int i = 0; i < projectileCount; i++)
		{
			float multiplier = (i + offset) % 2 == 0 ? 1.0f : -1.0f;
			Quaternion rotateBy = Quaternion.AngleAxis(startAngle * multiplier, Vector3.up);
			Quaternion launchDir = dir * rotateBy;
			quaternionList.Add(launchDir);
			// The angle grows only after a positive turn, so each negative turn mirrors the
			// positive one before it.
			if(multiplier > 0)
			{
				startAngle += angleDiff;
			}
		}
	}
	protected override string GetRangeString(AttackBase instance, GameObject character, GenericAbilityGameData ability, StatBlockUtils.StringKeyColors color)
	{
		if (ability == null)
		{
			// When no ability is passed in, it falls back to the ability that created the
			// instance.
			ability = instance == null || instance.AbilityOrigin == null ? null : instance.AbilityOrigin.GenericAbilityData;
		}
		
		bool empowered = instance != null && instance.AbilityOrigin != null && instance.AbilityOrigin.Empowered;
		AttackRanged rangedInstance = instance as AttackRanged;
		
		if(!IsRangeUsed || !PathsToTarget)
			return String.Empty;
			
		// An AttackDistance of 1 or less shows no range at all.
		if(AttackDistance <= 1.0f)
		{
			return String.Empty;
		}

		if (ability != null)
		{
			if (ability.IsModal || ability.IsPassive)
			{
				return String.Empty;
			}
		}

		if (!RequiresHitObject)
		{
			// If we are working for multi hit, don't show range, the AOE calculation will
			// show the card alerts
			if (rangedInstance == null ? IsMultiHit : rangedInstance.IsMultiHit)
			{
				return String.Empty;
			}
		}

		StatBreakdown rangeBreakdown = new StatBreakdown(StringTableType.Gui, 444);
		rangeBreakdown.SetFormatMeters();
		// The total includes the ranged-distance status multiplier and is formatted in meters.
		rangeBreakdown.Total = GetTotalAttackDistance(character, instance, rangeBreakdown);
		string range = TextUtils.FormatBase(rangeBreakdown);

		StatBreakdown multiBreakdown = new StatBreakdown(StringTableType.Gui, -1);
		multiBreakdown.Total = GetProjectileCount(instance as AttackRanged, empowered, multiBreakdown);
		string multiStr = String.Empty;

		// The projectile-count line is added only when the adjusted count is above one.
		if (multiBreakdown.Total > 1)
		{
			multiStr = StatBlockUtils.FormatWC(GuiStringTable.GetText(1755), color, TextUtils.FormatBase(multiBreakdown));
		}

		// Trim drops the trailing newline when there is no projectile line.
		return (range + "\n" + multiStr).Trim();
	}
	protected override string GetAoeString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
	{
		List<string> list = new List<string>();
		AttackRanged rangedInstance = instance as AttackRanged;

		string aoeString = base.GetAoeString(instance, character, color);
		if (!String.IsNullOrEmpty(aoeString))
		{
			list.Add(aoeString);
		}

		if (rangedInstance == null ? IsMultiHit : rangedInstance.IsMultiHit)
		{
			StatBreakdown multiBreakdown = new StatBreakdown(StringTableType.Gui, -1);
			multiBreakdown.SetFormatMeters();
			// The multi-hit travel distance includes both the status multiplier and the area
			// adjustment, and is joined after any base AOE text with " + ".
			multiBreakdown.Total = GetMultiHitTravelDist(character, instance, multiBreakdown);
			list.Add(GuiStringTable.Format(1541, TextUtils.FormatBase(multiBreakdown)));
		}

		return TextUtils.Join(" + ", list, true, false).Trim();
	}
}

}
