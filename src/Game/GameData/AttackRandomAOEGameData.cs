/*
 * Holds the data for an attack that drops random hits over an area, on top of pulsed-area data,
 * and reads a nested random attack plus its hit-count settings from the random-AOE component.
 * Blast radius takes no adjustments here, and shape adjustment is always refused. The tooltip
 * helpers add the nested attack's penetration and effects to the base output. GetAdditionalAttacks
 * yields the nested attack ahead of those from the base.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.GameData
{

public class AttackRandomAOEGameData : AttackPulsedAOEGameData
{
	#region Constants
		
	public const string DataTypeID = "582b0240-3cb5-4b48-9a12-9dbb81bcf1f2";
	public const string BundleName = "attacks";			// Required for internal use in the Unity editor only.
	
	#endregion

	/// <summary>
	/// A separate cache from the pulsed parent's, because the Empty below hides the parent's with
	/// new. Which Empty a caller gets depends on the static type it uses.
	/// </summary>
	private static AttackRandomAOEGameData s_empty;
		
	/// <summary>
	/// Special empty instance where all fields and properties are null.
	/// </summary>
	public static new AttackRandomAOEGameData Empty
	{
		get
		{
			if (s_empty==null)
			{
				s_empty	=	new AttackRandomAOEGameData();
				s_empty.InitEmptyGameDataObject();
			}
			return s_empty;
		}
	}

	//! Links linked-onto components to actual references.
	public override void AssignComponentLinks()
	{
		base.AssignComponentLinks();

		// A missing component is replaced by the shared Empty, so the getters below never
		// dereference null.
		AttackRandomAOEComponent = GetComponent(typeof(GameData.AttackRandomAOEComponent)) as GameData.AttackRandomAOEComponent;

		if (AttackRandomAOEComponent==null)
		{
			AttackRandomAOEComponent = GameData.AttackRandomAOEComponent.Empty;
		}
	}

	/**
	* Attack Random AOE
	**/
	public AttackRandomAOEComponent AttackRandomAOEComponent { get; private set; }
	public AttackBaseGameData RandomAttack {get{ return AttackRandomAOEComponent.RandomAttack; }}
	public Guid RandomAttackID {get{ return AttackRandomAOEComponent.RandomAttackID; }}
	public TargetStyle RandomTargetStyle {get{ return AttackRandomAOEComponent.RandomTargetStyle; }}
	public int NumHits {get{ return AttackRandomAOEComponent.NumHits; }}
	public int MaxHitsPerTarget {get{ return AttackRandomAOEComponent.MaxHitsPerTarget; }}

	public override AdjustedValue GetAdjustedBlastRadius(GameObject character, AttackBase attack, StatBreakdown breakdown = null)
	{
		// The character and attack are ignored, so only the raw BlastRadius is recorded in the
		// breakdown.
		return StatBreakdown.SetBaseValue(breakdown, BlastRadius);
	}
	public override bool CanShapeAdjust(GenericAbilityGameData abilityData)
	{
		// Returns false for every ability, including a null one.
		return false;
	}
	public override string GetPenetrationString(AttackBase instance, GameObject character, StatusEffectContext context, StatBlockUtils.StringKeyColors color)
	{
		string addition = string.Empty;
		// When the instance is null or of another type, randomInstance is null, and the nested
		// attack's penetration is then worked out from its data alone.
		AttackRandomAOE randomInstance = instance as AttackRandomAOE;
		
		// A null or empty nested attack leaves addition empty, so only the base text remains.
		if(!DataObject.IsNullOrEmpty(RandomAttack))
		{
			StatBreakdown penetration = StatBreakdownUtility.AllocatePenetrationBreakdown();
			penetration.Total = RandomAttack.CalculatePenetration(randomInstance == null ? null : randomInstance.RandomAttack, character, context, penetration);
			addition = StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2585), color, TextUtils.FormatBase(penetration));
		}
		
		return TextUtils.Join("\n", base.GetPenetrationString(instance, character, context, color), addition);
	}
	public override void GetAdditionalEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
	{
		base.GetAdditionalEffects(instance, stringEffects, character);
			
		AttackRandomAOE randomInstance = instance as AttackRandomAOE;
		
		// Appends the nested attack's effects to the same stringEffects after the base effects,
		// using a count of 1 and TargetType.None.
		RandomAttack.AddEffects(randomInstance == null ? null : randomInstance.RandomAttack, 
								RandomAttack.GetMainTargetString(), character, 1, stringEffects, TargetType.None,
								null);
			
	}
	public override IEnumerable<AttackBaseGameData> GetAdditionalAttacks(GameObject attacker, GameObject target, AdditionalAttacksFlags flags)
	{
		// Tests only the Tooltip bit, so other flags set alongside it don't change the result.
		bool isTooltip = (flags & AdditionalAttacksFlags.Tooltip) == AdditionalAttacksFlags.Tooltip;
		
		if(!DataObject.IsNullOrEmpty(RandomAttack))
		{
			// In tooltip mode the nested attack is yielded only if it sets
			// AdditionalAttackOnTooltip. Outside tooltips it is always yielded when present.
			if(!isTooltip || RandomAttack.AdditionalAttackOnTooltip)
			{
				yield return RandomAttack;
			}
		}
		
		// Because this is an iterator, neither the nested attack nor the base attacks are produced
		// until the caller enumerates the result.
		foreach (var attack in base.GetAdditionalAttacks(attacker, target, flags))
		{
			yield return attack;
		}
	}
}

}
