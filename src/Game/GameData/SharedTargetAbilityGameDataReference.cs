/*
 * A serializable reference that turns a stored ID into a SharedTargetAbilityGameData on demand.
 * Data, the three component getters and the implicit conversion all go through one cache, which
 * AssignReference fills from ResourceManager or with the type's Empty object. The component
 * getters expose the ability-specific component as well as the components the data object
 * inherits.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class SharedTargetAbilityGameDataReference : GameDataReference 
	{
      	public SharedTargetAbilityGameDataReference() : base() { }
      	
		/// <summary>
		/// Single-entry list matching SharedTargetAbilityGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("b237c4ee-f29d-4355-aaf0-8dfcbb7050fc") };

		public override Guid[] GetDataTypes()
		{ 
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// Null until the first resolution. After that it is either the found object or the shared
		/// Empty.
		/// </summary>
		private SharedTargetAbilityGameData m_data;
		
		public SharedTargetAbilityGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				else
				{
					AssignReference();
					return m_data;
				}
			}
		}
		
		/// <summary>
		/// Lets a reference be used wherever SharedTargetAbilityGameData is expected. The
		/// conversion goes through Data, so the first use resolves the ID.
		/// </summary>
		public static implicit operator SharedTargetAbilityGameData(SharedTargetAbilityGameDataReference reference)
		{
			return reference.Data;
		}

		/// <summary>
		/// A failed or wrong-typed lookup leaves m_data set to the shared Empty. ID is also cleared
		/// to Guid.Empty, but only in play mode.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as SharedTargetAbilityGameData;
			if (m_data == null)
			{
				m_data = SharedTargetAbilityGameData.Empty;
				if (Application.isPlaying) { ID = Guid.Empty; }
			}
		}
		
		/// <summary>
		/// GenericAbilityComponent and ProgressionUnlockableComponent are not declared on
		/// SharedTargetAbilityGameData itself. They come from its base types.
		/// </summary>
		public GenericAbilityComponent GenericAbilityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GenericAbilityComponent;
				}
				else
				{
					AssignReference();
					return m_data.GenericAbilityComponent;
				}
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
				else
				{
					AssignReference();
					return m_data.ProgressionUnlockableComponent;
				}
			}
		}
		
		public SharedTargetAbilityComponent SharedTargetAbilityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.SharedTargetAbilityComponent;
				}
				else
				{
					AssignReference();
					return m_data.SharedTargetAbilityComponent;
				}
			}
		}

		public ShareTargetTypes ShareTarget
		{
			get
			{
				return SharedTargetAbilityComponent.ShareTarget;
			}
		}
 
	}
} // namespace Game.GameData
