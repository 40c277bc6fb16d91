/*
 * Defines talent data that modifies abilities, plus a serializable reference that resolves to it
 * lazily. The data object reads its display text, icon, category and ability-mod pairs from a
 * GenericTalentComponent linked in AssignComponentLinks. Apply and Remove walk the same pairs to
 * add mods to, or take them off, a GenericAbility. The tooltip and inspect-window methods build
 * text from the description or from those pairs. The reference looks up its ID through
 * ResourceManager on first use, caches the result, and falls back to the shared Empty talent when
 * the ID does not resolve.
 */
using System;
using Onyx;
using UnityEngine;
using System.Text;
using System.IO;

namespace Game.GameData 
{
	public class GenericTalentGameData : ProgressionUnlockableGameData, IAbilityTooltipContent, IInspectable, IDisplayName, IIcon
	{
		public const string DataTypeID = "b526caac-518b-4744-8f70-4c811c402e59";
		public const string BundleName = "abilities";
		
		
		static GenericTalentGameData s_empty;
		
		public GenericTalentGameData()
		{
		}
		
		
		/// <summary>
		/// Created once on the first read and initialised before being returned; every caller
		/// shares it.
		/// </summary>
		public static GenericTalentGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GenericTalentGameData();
					s_empty.InitEmptyGameDataObject();
				}
			
				return s_empty;
			}
		}
		
		
		public GenericTalentComponent GenericTalentComponent
		{
			get;
			private set;
		}
		public int DisplayName
		{
			get { return this.GenericTalentComponent.DisplayName; }
		}
		public string GetDisplayName()
		{
			return this.GenericTalentComponent.GetDisplayName();
		}
		public string GetDisplayName(Gender gender)
		{
			return this.GenericTalentComponent.GetDisplayName(gender);
		}
		public int Description
		{
			get { return this.GenericTalentComponent.Description; }
		}
		public string GetDescription()
		{
			return this.GenericTalentComponent.GetDescription();
		}
		public string GetDescription(Gender gender)
		{
			return this.GenericTalentComponent.GetDescription(gender);
		}
		public string Icon
		{
			get { return this.GenericTalentComponent.Icon; }
		}
		public TalentCategory Category
		{
			get { return this.GenericTalentComponent.Category; }
		}
		public AbilityModPairStructure[] AbilityMods
		{
			get { return this.GenericTalentComponent.AbilityMods; }
		}
		
		/// <summary>
		/// Base links first, then this component. A missing component is replaced by its Empty
		/// instance.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			GenericTalentComponent = GetComponent(typeof(GenericTalentComponent)) as GenericTalentComponent;
			if (GenericTalentComponent == null)
			{
				GenericTalentComponent = Game.GameData.GenericTalentComponent.Empty;
			}
		}
		
		///<summary>
		///Applies the talent to the specified ability
		///</summary>
		public void Apply(GenericAbility target)
		{
			// Mods are added only from pairs whose ability the target is an instance of. For
			// example, with two pairs where only the first matches and holds three mods,
			// AddAbilityMod runs three times. The talent itself is passed with each mod, the same
			// value Remove passes.
			for (int i = 0; i < AbilityMods.Length; ++i)
			{
				if (target.IsInstanceOf(AbilityMods[i].Ability))
				{
					for (int j = 0; j < AbilityMods[i].Mods.Count; ++j)
					{
						target.AddAbilityMod(AbilityMods[i].Mods[j], this);
					}
				}
			}
		}
		
		///<summary>
		///Removes the talent from the specified ability
		///</summary>
		public void Remove(GenericAbility target)
		{
			// Uses the same matching test as Apply, so it visits exactly the pairs and mods Apply
			// visited, provided AbilityMods is unchanged between the calls.
			for (int i = 0; i < AbilityMods.Length; ++i)
			{
				if (target.IsInstanceOf(AbilityMods[i].Ability))
				{
					for (int j = 0; j < AbilityMods[i].Mods.Count; ++j)
					{
						target.RemoveAbilityMod(AbilityMods[i].Mods[j], this);
					}
				}
			}
		}

		/// <summary>
		/// The tooltip is the plain description, whatever owner or mode is given.
		/// </summary>
		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			return GetDescription();
		}

		public SpriteKey GetSpriteIcon()
		{
			// Strips any directory and extension from Icon, so "Icons/fire_bolt.png" becomes
			// "fire_bolt". That bare name is the key looked up in the spell and ability icon
			// atlas.
			string abilityIconName = Path.GetFileNameWithoutExtension(Icon);
			return SingletonBehavior<Game.UI.UIAtlasManager>.Instance.GetKeyForDynamicSprite(Game.UI.DynamicAtlasType.SpellAbilityIcons, abilityIconName);
		}
		
		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		public string GetString(GameObject owner, StatusEffectFormatMode mode, bool onAnimalCompanion = false)
		{
			// Builds one block per visible pair: a header formatted with the ability's linked
			// display name, then each non-empty mod string on its own line indented by three
			// spaces, then a blank line.
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < AbilityMods.Length; ++i)
			{
				// A pair whose ability is hidden from the UI adds nothing, not even its header.
				if (AbilityMods[i].Ability.HideFromUI)
				{
					continue;
				}

				sb.AppendGuiFormat(1022, GameDataUtility.GetDisplayNameWithLink(AbilityMods[i].Ability));

				for (int j = 0; j < AbilityMods[i].Mods.Count; ++j)
				{
					string modText = AbilityMods[i].Mods[j].GetString(owner);
					if (!string.IsNullOrEmpty(modText))
					{
						sb.AppendLine("   " + modText);
					}
				}
				sb.AppendLine();
			}
			
			// Trim drops the blank line left after the last block. With no visible pairs the
			// result is an empty string.
			return sb.ToString().Trim();
		}

		public string GetStatBlock(GameObject owner)
		{
			// Asks for inspect-window formatting, passes whether the owner is an animal-companion
			// summon, and strips color symbols from the text for the stat block.
			bool onAnimalCompanion = SummonedCharacter.IsSummonOfType(owner, AISummonType.AnimalCompanion);
			return NGUITools.StripColorSymbols(GetString(owner, StatusEffectFormatMode.InspectWindow, onAnimalCompanion));
		}

		public string GetTypeBlock()
		{
			return string.Empty;
		}

		public string GetFlavorText()
		{
			return GetDescription();
		}

		public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
		{
			//Talents don't have any effects. 
			return stringEffects;
		}

		public InspectWindowType GetInspectWindowType()
		{
			return InspectWindowType.Small;
		}
	}




	[Serializable]
	public class GenericTalentGameDataReference : GameDataReference
	{
		GenericTalentGameData m_data;
		
		public GenericTalentGameDataReference()
			: base()
		{
		}
		
		
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		
		public GenericTalentGameData Data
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
		/// An ID that does not name a GenericTalentGameData gives the shared Empty talent, and
		/// during play the ID is then reset to Guid.Empty.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as GenericTalentGameData;
			
			if (m_data == null)
			{
				// generic empty for invalid id
				m_data = GenericTalentGameData.Empty;
				
				// invalid id
				if (Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		
		/// <summary>
		/// Lazy like Data. After AssignReference it reads the component straight from m_data.
		/// </summary>
		public GenericTalentComponent GenericTalentComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GenericTalentComponent;
				}
				
				AssignReference();
				return m_data.GenericTalentComponent;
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
		
		
		public int DisplayName
		{
			get { return this.GenericTalentComponent.DisplayName; }
		}
		public string GetDisplayName()
		{
			return this.GenericTalentComponent.GetDisplayName();
		}
		public string GetDisplayName(Gender gender)
		{
			return this.GenericTalentComponent.GetDisplayName(gender);
		}
		public int Description
		{
			get { return this.GenericTalentComponent.Description; }
		}
		public string GetDescription()
		{
			return this.GenericTalentComponent.GetDescription();
		}
		public string GetDescription(Gender gender)
		{
			return this.GenericTalentComponent.GetDescription(gender);
		}
		public string Icon
		{
			get { return this.GenericTalentComponent.Icon; }
		}
		public TalentCategory Category
		{
			get { return this.GenericTalentComponent.Category; }
		}
		/// <summary>
		/// Forwards through GenericTalentComponent, so on a fresh reference the first read performs
		/// the lookup.
		/// </summary>
		public AbilityModPairStructure[] AbilityMods
		{
			get { return this.GenericTalentComponent.AbilityMods; }
		}


		
		static private System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new System.Guid("b526caac-518b-4744-8f70-4c811c402e59")
		};
	}

}
