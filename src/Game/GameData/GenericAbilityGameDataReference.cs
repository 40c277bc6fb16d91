/*
 * Wraps a serialized ID that resolves lazily to a GenericAbilityGameData through ResourceManager,
 * then exposes that object's GenericAbilityComponent fields directly on the reference. Data,
 * GenericAbilityComponent and ProgressionUnlockableComponent each call AssignReference when
 * nothing is cached yet. Every other property reads through GenericAbilityComponent, so the first
 * access of any of them triggers the lookup. The result is kept in m_data and reused. Nothing in
 * this class clears it, so a changed ID takes effect only after AssignReference runs again. An ID
 * that does not resolve to this type gives the shared Empty object instead of null.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData 
{
	[Serializable]
	public class GenericAbilityGameDataReference : GameDataReference
	{
		/// <summary>
		/// Cached lookup result. It is null until the first AssignReference call; after that it
		/// holds either the object found or GenericAbilityGameData.Empty.
		/// </summary>
		GenericAbilityGameData m_data;
		
		public GenericAbilityGameDataReference()
			: base()
		{
		}
		
		
		/// <summary>
		/// Returns the static array itself, not a copy, so every instance shares it and a write
		/// into the returned array affects all of them.
		/// </summary>
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		
		/// <summary>
		/// Routes the base class's untyped access through Data, so it also triggers the lazy
		/// lookup.
		/// </summary>
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		
		/// <summary>
		/// The first read runs AssignReference; later reads return the cached object without asking
		/// ResourceManager again.
		/// </summary>
		public GenericAbilityGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;	
				}
				
				// Any read made while m_data is still null runs the full lookup, including the
				// base call.
				AssignReference();
				return m_data;
			}
		}
		
		
		/// <summary>
		/// Lets a reference be passed where GenericAbilityGameData is expected. Converting a null
		/// reference throws NullReferenceException because the operator dereferences it to read
		/// Data.
		/// </summary>
		public static implicit operator GenericAbilityGameData(GenericAbilityGameDataReference reference)
        {
            return reference.Data;
        }
		
		
		/// <summary>
		/// The base implementation runs first. Then ID is looked up and cast with as, which gives
		/// null both when nothing is returned and when the object returned is some other type.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as GenericAbilityGameData;
			
			// Substitutes the shared Empty object rather than leaving m_data null, so the next
			// read does not repeat the lookup.
			if (m_data == null)
			{
				// generic empty for invalid id
				m_data = GenericAbilityGameData.Empty;
				
				// invalid id
				if (Application.isPlaying)
				{
					// The ID is cleared only during play, so an unresolved ID set in the editor
					// stays in the serialized data. At runtime an ID with no matching object reads
					// back as Guid.Empty after the first access.
					ID = System.Guid.Empty;
				}
			}
		}
		
		
		/// <summary>
		/// Same lazy pattern as Data, but it returns the component. After AssignReference it
		/// dereferences m_data directly.
		/// </summary>
		public GenericAbilityComponent GenericAbilityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GenericAbilityComponent;
				}
				
				AssignReference();
				return m_data.GenericAbilityComponent;
			}
		}
		public ProgressionUnlockableComponent ProgressionUnlockableComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ProgressionUnlockableComponent;
				}
				
				AssignReference();
				return m_data.ProgressionUnlockableComponent;
			}
		}
		
		
		/// <summary>
		/// This property and all the ones after it pass straight through to
		/// GenericAbilityComponent, so on a fresh reference the first of them read performs the
		/// lookup.
		/// </summary>
		public List<KeywordGameData> Keywords
		{
			get { return this.GenericAbilityComponent.Keywords; }
		}
		/// <summary>
		/// An integer, not text. GetDisplayName returns the string, and its overload passes a
		/// Gender on to the component.
		/// </summary>
		public int DisplayName
		{
			get { return this.GenericAbilityComponent.DisplayName; }
		}
		public string GetDisplayName()
		{
			return this.GenericAbilityComponent.GetDisplayName();
		}
		public string GetDisplayName(Gender gender)
		{
			return this.GenericAbilityComponent.GetDisplayName(gender);
		}
		public int Description
		{
			get { return this.GenericAbilityComponent.Description; }
		}
		public string GetDescription()
		{
			return this.GenericAbilityComponent.GetDescription();
		}
		public string GetDescription(Gender gender)
		{
			return this.GenericAbilityComponent.GetDescription(gender);
		}
		public int DescriptionTactical
		{
			get { return this.GenericAbilityComponent.DescriptionTactical; }
		}
		public string GetDescriptionTactical()
		{
			return this.GenericAbilityComponent.GetDescriptionTactical();
		}
		public string GetDescriptionTactical(Gender gender)
		{
			return this.GenericAbilityComponent.GetDescriptionTactical(gender);
		}
		public AbilityDatabaseString[] UpgradeDescriptions
		{
			get { return this.GenericAbilityComponent.UpgradeDescriptions; }
		}
		/// <summary>
		/// UpgradedFrom and UpgradedFromID are read separately from the component, one as the data
		/// object and one as its ID.
		/// </summary>
		public GenericAbilityGameData UpgradedFrom
		{
			get { return this.GenericAbilityComponent.UpgradedFrom; }
		}
		public System.Guid UpgradedFromID
		{
			get { return this.GenericAbilityComponent.UpgradedFromID; }
		}
		public ChatterAbilityVocalization Vocalization
		{
			get { return this.GenericAbilityComponent.Vocalization; }
		}
		public string Icon
		{
			get { return this.GenericAbilityComponent.Icon; }
		}
		public CooldownType UsageType
		{
			get { return this.GenericAbilityComponent.UsageType; }
		}
		public int UsageValue
		{
			get { return this.GenericAbilityComponent.UsageValue; }
		}
		public CharacterClassGameData AbilityClass
		{
			get { return this.GenericAbilityComponent.AbilityClass; }
		}
		public System.Guid AbilityClassID
		{
			get { return this.GenericAbilityComponent.AbilityClassID; }
		}
		public int AbilityLevel
		{
			get { return this.GenericAbilityComponent.AbilityLevel; }
		}
		public bool IsPassive
		{
			get { return this.GenericAbilityComponent.IsPassive; }
		}
		public EffectStackingOverride StackingRuleOverride
		{
			get { return this.GenericAbilityComponent.StackingRuleOverride; }
		}
		public bool TriggerOnHit
		{
			get { return this.GenericAbilityComponent.TriggerOnHit; }
		}
		public bool IsModal
		{
			get { return this.GenericAbilityComponent.IsModal; }
		}
		public ModalGroupGameData ModalGroup
		{
			get { return this.GenericAbilityComponent.ModalGroup; }
		}
		public System.Guid ModalGroupID
		{
			get { return this.GenericAbilityComponent.ModalGroupID; }
		}
		public bool IsCombatOnly
		{
			get { return this.GenericAbilityComponent.IsCombatOnly; }
		}
		public bool IsNonCombatOnly
		{
			get { return this.GenericAbilityComponent.IsNonCombatOnly; }
		}
		public bool HideFromUI
		{
			get { return this.GenericAbilityComponent.HideFromUI; }
		}
		public bool HideFromCombatLog
		{
			get { return this.GenericAbilityComponent.HideFromCombatLog; }
		}
		public AbilityUniqueSetType UniqueSet
		{
			get { return this.GenericAbilityComponent.UniqueSet; }
		}
		public NoiseLevelGameData NoiseLevel
		{
			get { return this.GenericAbilityComponent.NoiseLevel; }
		}
		public System.Guid NoiseLevelID
		{
			get { return this.GenericAbilityComponent.NoiseLevelID; }
		}
		public float DurationOverride
		{
			get { return this.GenericAbilityComponent.DurationOverride; }
		}
		public EmpowerOverride OverrideEmpower
		{
			get { return this.GenericAbilityComponent.OverrideEmpower; }
		}
		public bool ClearsOnMovement
		{
			get { return this.GenericAbilityComponent.ClearsOnMovement; }
		}
		public bool CannotActivateWhileInStealth
		{
			get { return this.GenericAbilityComponent.CannotActivateWhileInStealth; }
		}
		public bool CannotActivateWhileInvisible
		{
			get { return this.GenericAbilityComponent.CannotActivateWhileInvisible; }
		}
		public PrerequisiteData ActivationPrerequisites
		{
			get { return this.GenericAbilityComponent.ActivationPrerequisites; }
		}
		public PrerequisiteData ApplicationPrerequisites
		{
			get { return this.GenericAbilityComponent.ApplicationPrerequisites; }
		}
		public PrerequisiteData DeactivationPrerequisites
		{
			get { return this.GenericAbilityComponent.DeactivationPrerequisites; }
		}
		public GenericAbilityLevelScaling PowerLevelScaling
		{
			get { return this.GenericAbilityComponent.PowerLevelScaling; }
		}
		public List<KeywordGameData> StatusEffectKeywords
		{
			get { return this.GenericAbilityComponent.StatusEffectKeywords; }
		}
		public List<StatusEffectGameData> StatusEffects
		{
			get { return this.GenericAbilityComponent.StatusEffects; }
		}
		public GenericAbilityVisualEffect[] VisualEffects
		{
			get { return this.GenericAbilityComponent.VisualEffects; }
		}
		public MaterialReplacementGameData SelfMaterialReplacement
		{
			get { return this.GenericAbilityComponent.SelfMaterialReplacement; }
		}
		public System.Guid SelfMaterialReplacementID
		{
			get { return this.GenericAbilityComponent.SelfMaterialReplacementID; }
		}
		public AttackBaseGameData Attack
		{
			get { return this.GenericAbilityComponent.Attack; }
		}
		public System.Guid AttackID
		{
			get { return this.GenericAbilityComponent.AttackID; }
		}
		public Game.ConditionalScript AITargetingConditional
		{
			get { return this.GenericAbilityComponent.AITargetingConditional; }
		}
		public AbilityAudioEventListGameData AudioEventList
		{
			get { return this.GenericAbilityComponent.AudioEventList; }
		}
		public System.Guid AudioEventListID
		{
			get { return this.GenericAbilityComponent.AudioEventListID; }
		}
		public bool GrantedViaScript
		{
			get { return this.GenericAbilityComponent.GrantedViaScript; }
		}


		
		/// <summary>
		/// Type IDs returned by GetDataTypes. The list includes the DataTypeID strings declared by
		/// GenericAbilityWithExtraAttackOnMissAndEndGameData and
		/// GenericAbilityWithPrimaryAttackOverridesGameData. Both classes derive from
		/// GenericAbilityGameData, so AssignReference's as-cast keeps objects of either subtype.
		/// </summary>
		static private System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new System.Guid("07e64617-1712-4cc0-b72a-d513a5dbcfae"),
			new System.Guid("c1ba46db-e2b3-4f59-86df-f76e1edcef84"),
			new System.Guid("8f019138-6628-48ef-88d9-038356ab4d57"),
			new System.Guid("cdb8ef71-2b3a-4734-9f09-6356ead2cee6"),
			new System.Guid("ae3420ed-8c1d-47b3-9b70-ed4341f2cc82"),
			new System.Guid("0ac605d6-8485-43ca-b1c1-ef93551424fc"),
			new System.Guid("19a62597-b712-4d1a-a4f0-6ce06628f601"),
			new System.Guid("078e511b-ec45-4993-a3ca-4e1b13f5101d"),
			new System.Guid("5532e790-a4a9-4e0e-91f2-d1a0c96dbfae"),
			new System.Guid("2275c676-2aea-4368-be54-18d5a31f7716"),
			new System.Guid("9c069794-3968-4098-bf09-44e811ff0d4e"),
			new System.Guid("3c46bb8a-6ecc-4ce3-8c11-f35472c53764"),
			new System.Guid("bd469ca6-8b57-4293-9751-2a187ed7a4f6"),
			new System.Guid("5eae7752-38e8-4d91-b0e8-146366f11898"),
			new System.Guid("1545bc2b-baf5-42d6-ab13-457809f6aea4"),
			new System.Guid("308c1bc1-b63c-43a2-8ac0-a32180d2f5a4"),
			new System.Guid("59c2612a-f354-488d-b619-d86aa4011934"),
			new System.Guid("9d386fc7-2af6-410b-bac8-9cab1a9761cb"),
			new System.Guid("8c7ee6d7-1f27-4fd8-b6a0-2ecd00dc87c0"),
			new System.Guid("c189cbb8-2512-4ea3-92e9-21942f2dd7f5"),
			new System.Guid("768dd8bc-5ed4-401a-8123-293b3ef8bbb6"),
			new System.Guid("2fe8900f-d177-4988-95ae-c2b94c52f8c7"),
			new System.Guid("ad95ead5-3249-4515-b0b8-2dc36d29b689"),
			new System.Guid("70c29224-ea77-464b-a99a-8b5c59b93963"),
			new System.Guid("283a60df-1657-4f08-8efc-13be63fdd30f"),
			new System.Guid("969d8b5b-adb6-47d2-aff1-c244a73f5a74"),
			new System.Guid("e6dae364-fd25-4b11-a6bd-15110a458c02"),
			new System.Guid("60809004-1575-40cb-8d57-de27a7bebd1b"),
			new System.Guid("31f5ae49-613b-4e91-9ed2-abb408c6cff4"),
			new System.Guid("b9cd66c4-a5e9-458b-925a-a4e7702814ba"),
			new System.Guid("3e58c456-c488-4708-8039-f7f61888df3e"),
			new System.Guid("74bc4a6b-bed2-4c43-8b09-e084bf4d6ddf"),
			new System.Guid("8fc2e87f-d10d-4f8c-a403-9988b9d6d756"),
			new System.Guid("d614f5a0-111d-4a25-b346-df1be93779fe"),
			new System.Guid("b237c4ee-f29d-4355-aaf0-8dfcbb7050fc")
		};
	}

}
