/*
 * Holds the data for a pulsed area attack, on top of area-attack data, and reads the pulsed
 * component's duration, pulse interval, single-target flag and linger-effect settings. When
 * tactical mode is on, the pulse interval becomes the manager's per-round effect time, and the
 * effect value multiplier is rescaled by that time over the pulse interval. Target search runs the
 * base search first and, outside UI previews, can cut the result to one random target. The
 * duration is adjusted by the caster's stats and shown as an extra line after the base duration
 * text.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.GameData
{
public class AttackPulsedAOEGameData : AttackAOEGameData
{
	#region Constants
		
	public const string DataTypeID = "3a5027b5-a8e7-40b6-8366-de4c97c9ba14";
	public const string BundleName = "attacks";			// Required for internal use in the Unity editor only.
	
	#endregion

	/// <summary>
	/// A separate cache from the parent's, so Empty here returns a pulsed-AOE instance initialised
	/// once.
	/// </summary>
	private static AttackPulsedAOEGameData s_empty;
		
	/// <summary>
	/// Special empty instance where all fields and properties are null.
	/// </summary>
	public static AttackPulsedAOEGameData Empty
	{
		get
		{
			if (s_empty==null)
			{
				s_empty	=	new AttackPulsedAOEGameData();
				s_empty.InitEmptyGameDataObject();
			}
			return s_empty;
		}
	}

	//! Links linked-onto components to actual references.
	public override void AssignComponentLinks()
	{
		base.AssignComponentLinks();

		// The as cast yields null when the component is absent, and the shared Empty replaces it
		// so the property getters below always have an object to read.
		AttackPulsedAOEComponent = GetComponent(typeof(GameData.AttackPulsedAOEComponent)) as GameData.AttackPulsedAOEComponent;

		if (AttackPulsedAOEComponent==null)
		{
			AttackPulsedAOEComponent = GameData.AttackPulsedAOEComponent.Empty;
		}
	}

	/**
	* Attack Pulsed AOE
	**/
	public AttackPulsedAOEComponent AttackPulsedAOEComponent { get; private set; }
	public float Duration {get{ return AttackPulsedAOEComponent.Duration; }}
	public float PulseIntervalRate {get{ return AttackPulsedAOEComponent.PulseIntervalRate; }}
	public bool OneValidTargetPerPulse {get{ return AttackPulsedAOEComponent.OneValidTargetPerPulse; }}
	public string PulsedVisualEffect {get{ return AttackPulsedAOEComponent.PulsedVisualEffect; }}
	public string LingerVisualEffect {get{ return AttackPulsedAOEComponent.LingerVisualEffect; }}
	public EffectAttachMode LingerEffectAttachMode {get{ return AttackPulsedAOEComponent.LingerEffectAttachMode; }}
	public EffectAttachType LingerEffectAttachPoint {get{ return AttackPulsedAOEComponent.LingerEffectAttachPoint; }}
	public bool Scale {get{ return AttackPulsedAOEComponent.Scale; }}

	public float GetIntervalRate()
	{
		// In tactical mode the configured PulseIntervalRate is ignored for timing, and the
		// manager's round time is used instead.
		if(TacticalModeManager.IsTacticalModeEnabled)
		{
			return TacticalModeManager.EffectTimePerRound;
		}
		return PulseIntervalRate;
	}
	public override float EffectValueMultiplier
	{
		get 
		{ 
			// The multiplier is rescaled so the value per pulse matches the tactical round length.
			// For example, a base multiplier of 1 with a round time of 6 and a pulse interval of 2
			// gives 3.
			if (TacticalModeManager.IsTacticalModeEnabled)
			{
				return base.EffectValueMultiplier * TacticalModeManager.EffectTimePerRound / PulseIntervalRate; 
			}
			else
			{
				return base.EffectValueMultiplier; 
			}
		}
	}
	public override void FindAoeTargets(List<GameObject> myTargets, GameObject caster, AttackBase attackInstance, GenericAbility abilityOrigin, 
		AttackBase parentAttack, Vector3 parentForward, Vector3 hitPosition, bool forUi)
	{
		base.FindAoeTargets(myTargets, caster, attackInstance, abilityOrigin, parentAttack, parentForward, hitPosition, forUi);

		// UI previews keep the full list. The Count check means a random pick is only made from a
		// non-empty list.
		if (!forUi && OneValidTargetPerPulse && myTargets.Count > 0)
		{
			// Only keep one target
			GameObject target = OEIRandom.Element(myTargets);

			// The caller's list is changed in place, so after this it holds exactly the one chosen
			// target.
			myTargets.Clear();
			myTargets.Add(target);
		}
	}
	public AdjustedValue GetAdjustedDuration(GameObject character, AttackBase attack, StatBreakdown breakdown = null)
	{
		// Seeds the breakdown, which may be null, with the raw Duration before any stat
		// adjustment.
		AdjustedValue adjustedValue = StatBreakdown.SetBaseValue(breakdown, Duration);
		
		// status effects
		CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(character);
		if(characterStats != null)
		{
			// AdjustDuration returns the value that replaces the current one, rather than a factor
			// to multiply by.
			adjustedValue = characterStats.AdjustDuration(adjustedValue, attack, breakdown);
		}
		
		return adjustedValue;
	}
	public override string GetDurationString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
	{
		string durationString = String.Empty;
		
		// Durations of zero or less, or of 99999 and above, add no line of their own.
		if(Duration > 0 && Duration < 99999)
		{
			StatBreakdown durationBreakdown = new StatBreakdown(StringTableType.Gui, -1);
			durationBreakdown.SetFormatSeconds();
			// Setting Total from the adjusted value lets the breakdown list each adjustment step
			// in seconds.
			durationBreakdown.Total = GetAdjustedDuration(character, instance, durationBreakdown);
			
			string exten = GuiStringTable.GetText(1775);
			StatBlockUtils.StringKeyColors c = color;
			durationString = StatBlockUtils.FormatWC(exten, c, TextUtils.FormatBase(durationBreakdown, GuiStringTable.CombatTime));
		}
		
		// The base duration text comes first, with this attack's line after it.
		return TextUtils.Join("\n", base.GetDurationString(instance, character, color), durationString);
	}
}

}
