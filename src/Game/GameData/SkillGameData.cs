using System;

namespace Game.GameData
{
	public class SkillGameData : Onyx.GameDataObject, IInspectableWithShort, IAbilityTooltipContent, IHasGlossaryEntry
	{
		#region Private Data
		public const System.String DataTypeID = "90b913bb-960f-4f6c-8394-d01796148367";
		public const System.String BundleName = "global";

		private static SkillGameData s_empty;
		#endregion

		#region Public Properties
		public static SkillGameData Empty
		{
			get
			{
				if (!SkillGameData.s_empty)
				{
					SkillGameData.s_empty = new SkillGameData();
					SkillGameData.s_empty.InitEmptyGameDataObject();
				}
				return SkillGameData.s_empty;
			}
		}

		public SkillComponent SkillComponent
		{
			get;
			private set;
		}

		///<summary>
		///Name of the Skill.
		///</summary>
		public System.Int32 DisplayName
		{
			get
			{
				return this.SkillComponent.DisplayName;
			}
		}
		public System.String GetDisplayName()
		{
			return this.SkillComponent.GetDisplayName();
		}
		public System.String GetDisplayName(Gender gender)
		{
			return this.SkillComponent.GetDisplayName(gender);
		}

		///<summary>
		///Description of the Skill, i.e. how does it effect the character in the game.
		///</summary>
		public System.Int32 Description
		{
			get
			{
				return this.SkillComponent.Description;
			}
		}
		public System.String GetDescription()
		{
			return this.SkillComponent.GetDescription();
		}
		public System.String GetDescription(Gender gender)
		{
			return this.SkillComponent.GetDescription(gender);
		}

		///<summary>
		///Icon identifier for this Skill. This is not a UI Atlas ID, nor is it a SpriteKeyID. This
		///value is matched up against system value bundled with Game.
		///</summary>
		public System.String Icon
		{
			get
			{
				return this.SkillComponent.Icon;
			}
		}

		///<summary>
		///If this skill is an 'Active Skill' then this will return true and it will appear in
		///the list of active skills to run.  An active skill is one that the player can trigger
		///themselves at their will, typically for some sort of Action.
		///</summary>
		public System.Boolean ActiveSkill
		{
			get
			{
				return this.SkillComponent.ActiveSkill;
			}
		}

		///<summary>
		///Audio event list for this Skill. Used when Skill Checks are made.
		///</summary>
		public SkillAudioEventListGameData AudioEventList
		{
			get
			{
				return this.SkillComponent.AudioEventList;
			}
		}
		public System.Guid AudioEventListID
		{
			get
			{
				return this.SkillComponent.AudioEventListID;
			}
		}

		///<summary>
		///Glossary Entry for this Skill.
		///</summary>
		public GlossaryEntryGameData GlossaryEntry
		{
			get
			{
				return this.SkillComponent.GlossaryEntry;
			}
		}
		public System.Guid GlossaryEntryID
		{
			get
			{
				return this.SkillComponent.GlossaryEntryID;
			}
		}
		#endregion

		#region Public Methods
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			this.SkillComponent = GetComponent(typeof(SkillComponent)) as SkillComponent;
			if (this.SkillComponent == null)
				this.SkillComponent = Game.GameData.SkillComponent.Empty;
		}
		#endregion

		#region IInspectable
		public System.String GetName(Game.GameData.Gender gender)
		{
			return GetDisplayName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			return new SpriteKey(UI.UIAtlasManager.Instance.GameSystemIcons, System.IO.Path.GetFileNameWithoutExtension(Icon));
		}

		public System.String GetStatBlock(UnityEngine.GameObject owner)
		{
			return string.Empty;
		}

		public System.String GetTypeBlock()
		{
			return string.Empty;
		}

		public System.String GetFlavorText()
		{
			return GetDescription();
		}

		public Game.StringEffects GetStatBlockEffects(Game.StringEffects stringEffects, UnityEngine.GameObject owner)
		{
			return stringEffects;
		}

		public Game.InspectWindowType GetInspectWindowType()
		{
			return InspectWindowType.Small;
		}

		public System.String GetShortDescription()
		{
			return string.Empty;
		}
		#endregion

		#region IAbilityTooltipContent
		public System.String GetTooltipContent(UnityEngine.GameObject owner, bool advancedMode)
		{
			return string.Empty;
		}
		#endregion

		#region IHasGlossaryEntry
		public GlossaryEntryGameData GetGlossaryEntry()
		{
			return GlossaryEntry;
		}
		#endregion
	}
}
