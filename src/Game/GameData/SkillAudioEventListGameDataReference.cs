/*
 * Serializable handle that resolves its ID to a SkillAudioEventListGameData on first access. It
 * exposes both the skill component and the inherited AudioEventListComponent. Each component
 * getter calls AssignReference while m_data is null; afterwards m_data holds the found list or the
 * shared Empty.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class SkillAudioEventListGameDataReference : GameDataReference
	{
		private SkillAudioEventListGameData m_data;

		public SkillAudioEventListGameDataReference()
		{}

		/// <summary>
		/// Must equal SkillAudioEventListGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("a94c47e1-8412-4618-8a84-04021a677fdb"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public SkillAudioEventListGameData Data
		{
			get
			{
				if (null != m_data)
					return m_data;
				this.AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// A missing object or one of another type yields null and takes the Empty fallback;
			// the ID is also cleared, but only while playing.
			m_data = ResourceManager.GetGameDataObject(this.ID) as SkillAudioEventListGameData;

			if (null == m_data)
			{
				m_data = SkillAudioEventListGameData.Empty;

				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public SkillAudioEventListComponent SkillAudioEventListComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.SkillAudioEventListComponent;
				this.AssignReference();
				return this.m_data.SkillAudioEventListComponent;
			}
		}
		public AudioEventListComponent AudioEventListComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.AudioEventListComponent;
				this.AssignReference();
				return this.m_data.AudioEventListComponent;
			}
		}
		public ScriptedInteractionCheckAudioEventListStructure ScriptedInteractionCheckAudioEventList
		{
			get
			{
				// Resolves through the SkillAudioEventListComponent getter, so it too triggers the
				// lookup if needed.
				return this.SkillAudioEventListComponent.ScriptedInteractionCheckAudioEventList;
			}
		}
	}
}
