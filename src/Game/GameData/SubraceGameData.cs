/*
 * Holds subrace data and builds the text shown for it in tooltips and inspect windows, plus a
 * reference type that resolves to the data lazily. Settings come from a linked subrace component.
 * Icon and stat block are taken from the linked race. The tooltip and flavor text are assembled
 * from the summary or description, the stat block and a block of text gathered from the subrace's
 * optional abilities. That ability block is built by walking each unlockable's components and
 * taking the first one that produces text.
 */
namespace Game.GameData
{
	using System;
	using System.Collections.Generic;
	using Onyx;
	using UnityEngine;

	public class SubraceGameData : GameDataObject, IAbilityTooltipContent, IInspectableWithShort
	{
		public const string DataTypeID = "37daa9aa-6037-4bb6-8c3f-806810037d95";
		public const string BundleName = "characters";
		private static SubraceGameData s_empty;
		public static SubraceGameData Empty 
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new SubraceGameData();

					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public SubraceComponent SubraceComponent { get; private set; }
		public Subrace Type { get { return SubraceComponent.Type; } }
		public RaceGameData Race { get { return SubraceComponent.Race; } }
		public Guid RaceID { get { return SubraceComponent.RaceID; } }
		public bool CanHaveHair { get { return SubraceComponent.CanHaveHair; } }
		public bool HasFaceCustomization { get { return SubraceComponent.HasFaceCustomization; } }
		public int DisplayName { get { return SubraceComponent.DisplayName; } }
		public string GetDisplayName() { return SubraceComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return SubraceComponent.GetDisplayName(gender); }
		public int SummaryText { get { return SubraceComponent.SummaryText; } }
		public string GetSummaryText() { return SubraceComponent.GetSummaryText(); }
		public string GetSummaryText(Gender gender) { return SubraceComponent.GetSummaryText(gender); }
		public int DescriptionText { get { return SubraceComponent.DescriptionText; } }
		public string GetDescriptionText() { return SubraceComponent.GetDescriptionText(); }
		public string GetDescriptionText(Gender gender) { return SubraceComponent.GetDescriptionText(gender); }
		public List<ProgressionUnlockableGameData> OptionalAbilityReferences { get { return SubraceComponent.OptionalAbilityReferences; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			// A missing component is replaced by the shared empty component, so the forwarding
			// properties have something to read.
			SubraceComponent = GetComponent( typeof(SubraceComponent) ) as SubraceComponent;
			
			if(SubraceComponent == null)
			{
				SubraceComponent = GameData.SubraceComponent.Empty;	
			}
		}

		/// <summary>
		/// Implements the gendered name by returning the gendered display name.
		/// </summary>
		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		/// <summary>
		/// Subraces take their icon from the linked race.
		/// </summary>
		public SpriteKey GetSpriteIcon()
		{
			return Race.GetSpriteIcon();
		}

		/// <summary>
		/// Without ability text, the result is the summary and stat block joined by a blank line.
		/// With ability text, that text becomes a third part. The three-part case goes through the
		/// list overload of TextUtils.Join, with two false flags.
		/// </summary>
		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			string summary = GetSummaryText();
			string statBlock = GetStatBlock(owner);
			string subraceEffects = GetSubraceEffects();

			if(string.IsNullOrEmpty(subraceEffects))
			{
				return TextUtils.Join("\n\n", summary, statBlock);
			}

			List<string> parts = new List<string> { summary, statBlock, subraceEffects };
			return TextUtils.Join("\n\n", parts, false, false);
		}

		public string GetShortDescription()
		{
			return GetSummaryText();
		}

		/// <summary>
		/// The stat block comes entirely from the linked race, using the same owner.
		/// </summary>
		public string GetStatBlock(GameObject owner)
		{
			return Race.GetStatBlock(owner);
		}

		public string GetTypeBlock()
		{
			// Always returns the same fixed GUI string table entry, whatever the subrace is.
			return GuiStringTable.GetText(319);
		}

		/// <summary>
		/// Returns the description alone when there is no ability text. Otherwise the description
		/// and ability text are joined by a blank line.
		/// </summary>
		public string GetFlavorText()
		{
			string description = GetDescriptionText();
			string subraceEffects = GetSubraceEffects();

			if(!string.IsNullOrEmpty(subraceEffects))
			{
				return TextUtils.Join("\n\n", description, subraceEffects);
			}

			return description;
		}

		/// <summary>
		/// Applies no effects of its own and hands back the input unchanged.
		/// </summary>
		public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
		{
			return stringEffects;
		}

		public InspectWindowType GetInspectWindowType()
		{
			return InspectWindowType.Small;
		}

		/// <summary>
		/// Returns empty when the list is null or empty. Each unlockable contributes at most one
		/// text: that of its first component that produces any. The first text found is stored as
		/// is, and each later one is appended after a blank line. For example, unlockables giving
		/// "A", nothing, and "B" produce "A\n\nB".
		/// </summary>
		public string GetSubraceEffects()
		{
			if(OptionalAbilityReferences == null || OptionalAbilityReferences.Count == 0)
			{
				return string.Empty;
			}

			int addedCount = 0;
			string result = string.Empty;

			for(int i = 0; i < OptionalAbilityReferences.Count; i++)
			{
				string abilityText = string.Empty;
				List<GameDataComponent> components = OptionalAbilityReferences[i].Components;

				for(int j = 0; j < components.Count; j++)
				{
					abilityText = GetOptionalAbilityReferenceText(components[j]);
					if(!string.IsNullOrEmpty(abilityText))
					{
						break;
					}
				}

				if(!string.IsNullOrEmpty(abilityText))
				{
					// The counter is only raised once, so it just marks whether a first text has
					// been added yet.
					if(addedCount == 0)
					{
						result += abilityText;
						addedCount++;
					}
					else
					{
						result = TextUtils.Join("\n\n", result, abilityText);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Only GenericAbilityComponent yields text: its name and description, each looked up in
		/// its own string table and joined by a newline. Every other component type returns empty,
		/// which makes the caller keep searching.
		/// </summary>
		private string GetOptionalAbilityReferenceText(GameDataComponent component)
		{
			if(component is GenericAbilityComponent)
			{
				GenericAbilityComponent ability = component as GenericAbilityComponent;
				return TextUtils.Join("\n", StringTableManager.GetText(ability.DisplayNameStringTable, ability.DisplayName), StringTableManager.GetText(ability.DescriptionStringTable, ability.Description));
			}

			return string.Empty;
		}
	}
	
	[Serializable]
	public class SubraceGameDataReference : GameDataReference
	{
		/// <summary>
		/// Null until the first resolution, then reused by Data and SubraceComponent.
		/// </summary>
		private SubraceGameData m_data;
	
		public	SubraceGameDataReference() : base() {}
	
		private static Guid[] s_dataTypeIDs = new Guid[] {
			new Guid( SubraceGameData.DataTypeID )
		};
	
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
	
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
	
		public SubraceGameData Data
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
		/// Calls the base first, then looks up the ID. A missing object, or one that is not subrace
		/// data, leaves this reference on the Empty fallback.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();	
			
			m_data = ResourceManager.GetGameDataObject( ID ) as SubraceGameData;					
				
			if(m_data == null)
			{
				m_data = SubraceGameData.Empty;
				
				if(Application.isPlaying)
				{
					ID = Guid.Empty;//Fail future lookups. Don't try to find it every time one of this type is accessed.		
				}
			}			
		}
	
		/// <summary>
		/// Resolves lazily on first read, so the forwarding members below work on a fresh
		/// reference.
		/// </summary>
		public SubraceComponent SubraceComponent
		{
			get 
			{ 
				if (m_data != null)
                {
					return m_data.SubraceComponent;
                }

				AssignReference();

				return m_data.SubraceComponent;
			}
		}
		public Subrace Type { get { return SubraceComponent.Type; } }
		public RaceGameData Race { get { return SubraceComponent.Race; } }
		public Guid RaceID { get { return SubraceComponent.RaceID; } }
		public bool CanHaveHair { get { return SubraceComponent.CanHaveHair; } }
		public bool HasFaceCustomization { get { return SubraceComponent.HasFaceCustomization; } }
		public int DisplayName { get { return SubraceComponent.DisplayName; } }
		public string GetDisplayName() { return SubraceComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return SubraceComponent.GetDisplayName(gender); }
		public int SummaryText { get { return SubraceComponent.SummaryText; } }
		public string GetSummaryText() { return SubraceComponent.GetSummaryText(); }
		public string GetSummaryText(Gender gender) { return SubraceComponent.GetSummaryText(gender); }
		public int DescriptionText { get { return SubraceComponent.DescriptionText; } }
		public string GetDescriptionText() { return SubraceComponent.GetDescriptionText(); }
		public string GetDescriptionText(Gender gender) { return SubraceComponent.GetDescriptionText(gender); }
		public List<ProgressionUnlockableGameData> OptionalAbilityReferences { get { return SubraceComponent.OptionalAbilityReferences; } }
	}
}
