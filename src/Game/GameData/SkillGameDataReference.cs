using System;

namespace Game.GameData
{
	[System.Serializable]
	public class SkillGameDataReference : Onyx.GameDataReference
	{
		#region Private Data
		private static Guid[] s_dataTypeIDs =
		{
			new Guid(SkillGameData.DataTypeID),
		};

		private SkillGameData m_data;
		#endregion

		#region Public Methods
		public override System.Guid[] GetDataTypes()
		{
			return SkillGameDataReference.s_dataTypeIDs;
		}
		#endregion

		#region System
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}
		#endregion

		#region Public Properties
		public SkillGameData Data
		{
			get
			{
				if (m_data)
					return m_data;
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			this.m_data = ResourceManager.GetGameDataObject(this.ID) as SkillGameData;
			if (!m_data)
			{
				this.m_data = SkillGameData.Empty;
				if (UnityEngine.Application.isPlaying)
					this.ID = System.Guid.Empty;
			}
		}

		public SkillComponent SkillComponent
		{
			get
			{
				if (m_data)
					return m_data.SkillComponent;
				AssignReference();
				return m_data.SkillComponent;
			}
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
	}
}
