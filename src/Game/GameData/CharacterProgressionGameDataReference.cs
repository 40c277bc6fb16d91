using System;
using System.Collections.Generic;

using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class CharacterProgressionGameDataReference : GameDataReference
	{
		private CharacterProgressionGameData m_data;

		public CharacterProgressionGameData Data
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

		// when we ask for the reference's associated data, we need to try again if we didn't have the definition at dictionary build time
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as CharacterProgressionGameData;
			if (m_data == null)
			{
				m_data = CharacterProgressionGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterProgressionDataComponent CharacterProgressionDataComponent
		{
			get
			{
				if (m_data != null)
					return m_data.CharacterProgressionDataComponent;

				AssignReference();
				return m_data.CharacterProgressionDataComponent;
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public int MaxClasses { get { return CharacterProgressionDataComponent.MaxClasses; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<int> SuperChargeCountByCharacterLevel { get { return CharacterProgressionDataComponent.SuperChargeCountByCharacterLevel; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<int> WeaponProficiencyPointsByCharacterLevel { get { return CharacterProgressionDataComponent.WeaponProficiencyPointsByCharacterLevel; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<int> BaseMaxPowerPoolByPowerLevel { get { return CharacterProgressionDataComponent.BaseMaxPowerPoolByPowerLevel; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<RaceGameData> CharacterCreationValidRaces { get { return CharacterProgressionDataComponent.CharacterCreationValidRaces; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<CultureGameData> CharacterCreationValidCultures { get { return CharacterProgressionDataComponent.CharacterCreationValidCultures; } }
		
		// implemented interface member for creation of derived data component shortcut properties
		public List<GenderGameData> CharacterCreationValidGenders { get { return CharacterProgressionDataComponent.CharacterCreationValidGenders; } }

		// implemented interface member for creation of derived data component shortcut properties
		public List<int> SingleClassPowerLevelByCharacterLevel { get { return CharacterProgressionDataComponent.SingleClassPowerLevelByCharacterLevel; } }
		
		// implemented interface member for creation of derived data component shortcut properties
		public List<int> MultiClassPowerLevelByCharacterLevel { get { return CharacterProgressionDataComponent.MultiClassPowerLevelByCharacterLevel; } }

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
		private static Guid[] s_dataTypeIDs = new Guid[]{ new Guid(CharacterProgressionGameData.DataTypeID) };
	}
}
