using System;

using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class CharacterLevelScalingTableGameDataReference : GameDataReference
	{
		private CharacterLevelScalingTableGameData m_data;

		public CharacterLevelScalingTableGameData Data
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

			m_data = ResourceManager.GetGameDataObject(ID) as CharacterLevelScalingTableGameData;
			if (m_data == null)
			{
				m_data = CharacterLevelScalingTableGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public CharacterLevelScalingTableComponent CharacterLevelScalingTableComponent
		{
			get
			{
				if (m_data != null)
					return m_data.CharacterLevelScalingTableComponent;

				AssignReference();
				return m_data.CharacterLevelScalingTableComponent;
			}
		}

		// implemented interface member for creation of derived data component shortcut properties
		public LevelScalingRule[] ExpectedCharacterLevelAdjustments {
			get { return CharacterLevelScalingTableComponent.ExpectedCharacterLevelAdjustments; }
		}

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
		private static Guid[] s_dataTypeIDs = new Guid[]{ new Guid(CharacterLevelScalingTableGameData.DataTypeID) };
	}
}
