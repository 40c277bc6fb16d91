/*
 * Holds the data for a melee attack, on top of the shared attack data. After the base links its
 * components, AssignComponentLinks fetches the melee component and falls back to that component's
 * shared empty instance, so EngagementRadius and IsUnarmed can always read through it. Unarmed
 * attacks count as normal attacks. The attack distance from the base is multiplied by the
 * character's melee-distance status-effect value.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
public class AttackMeleeGameData : AttackBaseGameData
{
	#region Constants
		
	public const string DataTypeID = "b0e1f51f-b146-42bf-bba4-b9c7b58e1571";
	public const string BundleName = "attacks";			// Required for internal use in the Unity editor only.
	
	#endregion

	/// <summary>
	/// Created on the first read of Empty and reused after that, so InitEmptyGameDataObject runs on
	/// it once.
	/// </summary>
	private static AttackMeleeGameData s_empty;
		
	/// <summary>
	/// Special empty instance where all fields and properties are null.
	/// </summary>
	public static AttackMeleeGameData Empty
	{
		get
		{
			if (s_empty==null)
			{
				s_empty	=	new AttackMeleeGameData();
				s_empty.InitEmptyGameDataObject();
			}
			return s_empty;
		}
	}

	//! Links linked-onto components to actual references.
	public override void AssignComponentLinks()
	{
		// The base call comes first so the inherited component links are set before the melee one
		// is added.
		base.AssignComponentLinks();

		// The as cast gives null when no such component is attached, and the fallback below
		// replaces it.
		AttackMeleeComponent = GetComponent(typeof(GameData.AttackMeleeComponent)) as GameData.AttackMeleeComponent;

		if (AttackMeleeComponent==null)
		{
			AttackMeleeComponent = GameData.AttackMeleeComponent.Empty;
		}
	}

	/**
	* Attack Melee
	**/
	public AttackMeleeComponent AttackMeleeComponent { get; private set; }
	public float EngagementRadius {get{ return AttackMeleeComponent.EngagementRadius; }}
	public bool IsUnarmed {get{ return AttackMeleeComponent.IsUnarmed; }}

	public override bool IsNormalAttack
	{
		get
		{
			// The result is true whenever IsUnarmed is set, even if the base test alone would say
			// false.
			return base.IsNormalAttack || (IsUnarmed);
		}
	}
	public override AdjustedValue GetTotalAttackDistance(GameObject character, AttackBase instance, StatBreakdown breakdown = null)
	{
		AdjustedValue distance = base.GetTotalAttackDistance(character, instance, breakdown);
		
		// status effects
		CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(character);
		if(characterStats != null)
		{
			// Multiplies in place and passes the breakdown so the multiplier is recorded. For
			// example, a base distance of 2 and a multiplier of 1.5 give 3. With no
			// CharacterStats, the base distance is returned unchanged.
			distance.Multiply(characterStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.MeleeAttackDistanceMultiplier, GetAttackOrData(instance), breakdown));
		}
		return distance;
	}
}

}
