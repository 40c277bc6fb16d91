/*
 * Wraps a serialized ID that resolves, on first use, to a status effect data object and exposes
 * that object's settings as read-only properties. AssignReference does the resolving. It asks
 * ResourceManager for the ID and falls back to the shared empty object when nothing usable comes
 * back. The result is cached in m_data. Every forwarding property reads through
 * StatusEffectComponent, so the first property read on a fresh reference does the lookup and later
 * reads reuse the cached object.
 */
namespace Game.GameData
{
	using System;
	using System.Collections.Generic;
	using OEIFormats.FlowCharts;
	using Onyx;

	using UnityEngine;

	/// <summary>
	/// Serializable reference to status effect data. Unlike a single-type reference, it accepts any
	/// of four data type IDs.
	/// </summary>
	[Serializable]
	public class StatusEffectGameDataReference : GameDataReference
	{
		/// <summary>
		/// Starts null and is filled by AssignReference. Once filled, the null checks in Data and
		/// StatusEffectComponent short-circuit and no further lookups happen for this instance.
		/// </summary>
		private StatusEffectGameData m_data;

		public StatusEffectGameDataReference() : base() {}

		/// <summary>
		/// The type IDs this reference accepts. GetDataTypes hands the same array instance to every
		/// caller, so writing to its elements would change it for all references of this type.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[] {
			new Guid( "48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c" ),
			new Guid( "97b05fe6-7232-43d5-8aa2-b1df0179fe98" ),
			new Guid( "8f5c4bc3-feb8-4194-b8d3-dcaade727cc8" ),
			new Guid( "08fa4a9c-7238-466e-bd5d-b7af55a73927" )				
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		/// <summary>
		/// Returning Data instead of m_data means callers that only know the base type also trigger
		/// the lazy lookup.
		/// </summary>
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// Resolves on first read and returns the cached object afterwards.
		/// </summary>
		public StatusEffectGameData Data
		{
			get
			{
				if(m_data != null)
				{
					return m_data;
				}	
				
				AssignReference();
				
				return m_data;
			}
		}

		/// <summary>
		/// Lets a reference be passed where the data object itself is expected. Converting a null
		/// reference throws a NullReferenceException, because the operator reads reference.Data.
		/// </summary>
		public static implicit operator StatusEffectGameData(StatusEffectGameDataReference reference)
		{
			return reference.Data;
		}

		/// <summary>
		/// The base step runs first, before the ID is read. The "as" cast yields null both when no
		/// object has that ID and when the object has a different type. For example, an ID that
		/// points at item data falls through to the empty status effect, just like an unknown ID.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();	
			
			m_data = ResourceManager.GetGameDataObject( ID ) as StatusEffectGameData;					
				
			if(m_data == null)
			{
				m_data = StatusEffectGameData.Empty;
				
				// Outside play mode the ID is left untouched. Only during play is it cleared.
				if(Application.isPlaying)
				{
					ID = Guid.Empty;//Fail future lookups. Don't try to find it every time one of this type is accessed.		
				}
			}			
		}

		#region StatusEffect Properties

		/// <summary>
		/// Repeats the lazy check from Data, so reading any forwarding property on a fresh
		/// reference resolves it.
		/// </summary>
		public StatusEffectComponent StatusEffectComponent
		{
			get 
			{ 
				if (m_data != null)
                {
					return m_data.StatusEffectComponent;
                }

				AssignReference();

				return m_data.StatusEffectComponent;
			}
		}
		
		/// <summary>
		/// From here on, each property or method forwards one value from the resolved component.
		/// None of them cache anything of their own.
		/// </summary>
		public StatusEffectType StatusEffectType { get { return StatusEffectComponent.StatusEffectType; } }
		/// <summary>
		/// The int properties hold string table IDs. The matching Get methods return the looked-up
		/// text, with an optional Gender overload.
		/// </summary>
		public int OverrideDescriptionString { get { return StatusEffectComponent.OverrideDescriptionString; } }
		public string GetOverrideDescriptionString() { return StatusEffectComponent.GetOverrideDescriptionString(); }
		public string GetOverrideDescriptionString(Gender gender) { return StatusEffectComponent.GetOverrideDescriptionString(gender); }
		public int OverrideDescriptionStringTactical { get { return StatusEffectComponent.OverrideDescriptionStringTactical; } }
		public string GetOverrideDescriptionStringTactical() { return StatusEffectComponent.GetOverrideDescriptionStringTactical(); }
		public string GetOverrideDescriptionStringTactical(Gender gender) { return StatusEffectComponent.GetOverrideDescriptionStringTactical(gender); }
		public StatusEffectChildUsageType UseStatusEffectValueAs { get { return StatusEffectComponent.UseStatusEffectValueAs; } }
		public float BaseValue { get { return StatusEffectComponent.BaseValue; } }
		public StatusEffectDynamicValueAdjustment DynamicValue { get { return StatusEffectComponent.DynamicValue; } }
		public List<KeywordGameData> Keywords { get { return StatusEffectComponent.Keywords; } }
		public StatusEffectDurationType DurationType { get { return StatusEffectComponent.DurationType; } }
		public float Duration { get { return StatusEffectComponent.Duration; } }
		public int MaxStackQuantity { get { return StatusEffectComponent.MaxStackQuantity; } }
		public StatusEffectApplyBehavior ApplicationBehavior { get { return StatusEffectComponent.ApplicationBehavior; } }
		public StatusEffectApplyType ApplicationType { get { return StatusEffectComponent.ApplicationType; } }
		/// <summary>
		/// Linked data is exposed twice where both exist: once as the resolved object and once as
		/// its Guid, as with IntervalRate and IntervalRateID here.
		/// </summary>
		public IntervalRateGameData IntervalRate { get { return StatusEffectComponent.IntervalRate; } }
		public Guid IntervalRateID { get { return StatusEffectComponent.IntervalRateID; } }
		public bool StackedChildrenApplyEffects { get { return StatusEffectComponent.StackedChildrenApplyEffects; } }
		public ConditionalExpression InclusionConditions { get { return StatusEffectComponent.InclusionConditions; } }
		public PrerequisiteData ApplicationPrerequisites { get { return StatusEffectComponent.ApplicationPrerequisites; } }
		public StatusEffectTrigger TriggerAdjustment { get { return StatusEffectComponent.TriggerAdjustment; } }
		public StatusEffectLevelScaling PowerLevelScaling { get { return StatusEffectComponent.PowerLevelScaling; } }
		public bool IsHostile { get { return StatusEffectComponent.IsHostile; } }
		public bool ClearOnCombatEnd { get { return StatusEffectComponent.ClearOnCombatEnd; } }
		public bool ClearOnRest { get { return StatusEffectComponent.ClearOnRest; } }
		public bool ClearOnFoodRest { get { return StatusEffectComponent.ClearOnFoodRest; } }
		public bool ClearWhenAttacks { get { return StatusEffectComponent.ClearWhenAttacks; } }
		public bool ClearOnDeath { get { return StatusEffectComponent.ClearOnDeath; } }
		public bool HideFromCombatTooltip { get { return StatusEffectComponent.HideFromCombatTooltip; } }
		public bool HideFromCombatLog { get { return StatusEffectComponent.HideFromCombatLog; } }
		public bool HideFromUI { get { return StatusEffectComponent.HideFromUI; } }
		public bool HideIfNoValue { get { return StatusEffectComponent.HideIfNoValue; } }
		public StatusEffectVisualEffect[] VisualEffects { get { return StatusEffectComponent.VisualEffects; } }
		public MaterialReplacementGameData MaterialReplacement { get { return StatusEffectComponent.MaterialReplacement; } }
		public Guid MaterialReplacementID { get { return StatusEffectComponent.MaterialReplacementID; } }
		public StatusEffectAttackFilter AttackFilter { get { return StatusEffectComponent.AttackFilter; } }
		public StatusEffectAttackTargetFilter AttackTargetFilter { get { return StatusEffectComponent.AttackTargetFilter; } }
		public float ExtraValue { get { return StatusEffectComponent.ExtraValue; } }
		public float OverridePenetration { get { return StatusEffectComponent.OverridePenetration; } }
		public DamageType DamageTypeValue { get { return StatusEffectComponent.DamageTypeValue; } }
		public KeywordGameData KeywordValue { get { return StatusEffectComponent.KeywordValue; } }
		public Guid KeywordValueID { get { return StatusEffectComponent.KeywordValueID; } }
		public Race RaceValue { get { return StatusEffectComponent.RaceValue; } }
		public StatusEffectType StatusEffectTypeValue { get { return StatusEffectComponent.StatusEffectTypeValue; } }
		public ItemGameData ItemValue { get { return StatusEffectComponent.ItemValue; } }
		public Guid ItemValueID { get { return StatusEffectComponent.ItemValueID; } }
		public AfflictionTypeGameData AfflictionTypeValue { get { return StatusEffectComponent.AfflictionTypeValue; } }
		public Guid AfflictionTypeValueID { get { return StatusEffectComponent.AfflictionTypeValueID; } }
		public List<StatusEffectGameData> StatusEffectsValue { get { return StatusEffectComponent.StatusEffectsValue; } }
		public AttackBaseGameData AttackValue { get { return StatusEffectComponent.AttackValue; } }
		public Guid AttackValueID { get { return StatusEffectComponent.AttackValueID; } }
		public OverrideAttackValue AttackOverrideValue { get { return StatusEffectComponent.AttackOverrideValue; } }
		public StatusEffectEventType EventValue { get { return StatusEffectComponent.EventValue; } }
		public CharacterClassGameData ClassValue { get { return StatusEffectComponent.ClassValue; } }
		public Guid ClassValueID { get { return StatusEffectComponent.ClassValueID; } }
		public WeaponType WeaponTypeValue { get { return StatusEffectComponent.WeaponTypeValue; } }
		public HitType AttackHitType { get { return StatusEffectComponent.AttackHitType; } }
		public SkillGameData SkillValue { get { return StatusEffectComponent.SkillValue; } }
		public Guid SkillValueID { get { return StatusEffectComponent.SkillValueID; } }
		public StatusEffectAudioEventListGameData AudioEventList { get { return StatusEffectComponent.AudioEventList; } }
		public Guid AudioEventListID { get { return StatusEffectComponent.AudioEventListID; } }
		/// <summary>
		/// Bed rest days are exposed as a minimum and a maximum. Nothing in this class checks that
		/// the minimum is not greater than the maximum.
		/// </summary>
		public int BedRestDaysMinimum { get { return StatusEffectComponent.BedRestDaysMinimum; } }
		public int BedRestDaysMaximum { get { return StatusEffectComponent.BedRestDaysMaximum; } }

		#endregion
	}
}
