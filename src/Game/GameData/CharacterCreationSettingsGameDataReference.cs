using System;

using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class CharacterCreationSettingsGameDataReference : GameDataReference
	{
		private CharacterCreationSettingsGameData m_data;

		public CharacterCreationSettingsGameData Data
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

			m_data = ResourceManager.GetGameDataObject(ID) as CharacterCreationSettingsGameData;
			if (m_data == null)
			{
				m_data = CharacterCreationSettingsGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterCreationSettingsComponent CharacterCreationSettingsComponent
		{
			get
			{
				if (m_data != null)
					return m_data.CharacterCreationSettingsComponent;

				AssignReference();
				return m_data.CharacterCreationSettingsComponent;
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public int MulticlassAttributeSilverStarThreshold { get { return CharacterCreationSettingsComponent.MulticlassAttributeSilverStarThreshold; } }

		// implemented interface member for creation of derived data component shortcut properties
		public int MulticlassAttributeGoldStarThreshold { get { return CharacterCreationSettingsComponent.MulticlassAttributeGoldStarThreshold; } }

		// implemented interface member for creation of derived data component shortcut properties
		public EquipmentSetData DefaultEquipmentSet { get { return CharacterCreationSettingsComponent.DefaultEquipmentSet; } }

		// implemented interface member for creation of derived data component shortcut properties
		public Guid DefaultEquipmentSetID { get { return CharacterCreationSettingsComponent.DefaultEquipmentSetID; } }

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterCreationLoadout[] Loadouts { get { return CharacterCreationSettingsComponent.Loadouts; } }

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterCreationAppearanceStructure[] MaleAppearances { get { return CharacterCreationSettingsComponent.MaleAppearances; } }

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterCreationAppearanceStructure[] FemaleAppearances { get { return CharacterCreationSettingsComponent.FemaleAppearances; } }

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
		private static Guid[] s_dataTypeIDs = new Guid[]{ new Guid("303b2795-e240-489d-8c46-8103b3ad2fb3") };
	}
}
