using System;

using Onyx;
using UnityEngine;
using System.Collections.Generic;

namespace Game.GameData
{
	[Serializable]
	public class CharacterProgressionTableGameDataReference : GameDataReference
	{
		private CharacterProgressionTableGameData m_data;

		public CharacterProgressionTableGameData Data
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
		
		// implicit convert
		public static implicit operator CharacterProgressionTableGameData(CharacterProgressionTableGameDataReference reference) //asset is passed to the constructor parameter
		{
			return reference.Data;
		}

		// when we ask for the reference's associated data, we need to try again if we didn't have the definition at dictionary build time
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as CharacterProgressionTableGameData;
			if (m_data == null)
			{
				m_data = CharacterProgressionTableGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterProgressionTableComponent CharacterProgressionTableComponent
		{
			get
			{
				if (m_data != null)
					return m_data.CharacterProgressionTableComponent;

				AssignReference();
				return m_data.CharacterProgressionTableComponent;
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public BaseProgressionTableComponent BaseProgressionTableComponent
		{
			get
			{
				if (m_data != null)
					return m_data.BaseProgressionTableComponent;

				AssignReference();
				return m_data.BaseProgressionTableComponent;
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterClassGameData DefaultClass { get { return CharacterProgressionTableComponent.DefaultClass; } }

		// implemented interface member for creation of derived data component shortcut properties
		public Guid DefaultClassID { get { return CharacterProgressionTableComponent.DefaultClassID; } }

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterClassGameData MultiClass { get { return CharacterProgressionTableComponent.MultiClass; } }

		// implemented interface member for creation of derived data component shortcut properties
		public Guid MultiClassID { get { return CharacterProgressionTableComponent.MultiClassID; } }

		// implemented interface member for creation of derived data component shortcut properties
		public ProgressionSkillChoice[] Skills { get { return CharacterProgressionTableComponent.Skills; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<CharacterSubClassGameData> Subclasses { get { return CharacterProgressionTableComponent.Subclasses; } }

        public bool IgnoreResources { get { return CharacterProgressionTableComponent.IgnoreResources; } }

		// implemented interface member to tell which data types should be associated with this reference on construction
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		// static pointer to the associated data object's data type ID
		private static Guid[] s_dataTypeIDs = new Guid[]{ new Guid(CharacterProgressionTableGameData.DataTypeID) };
	}
}
