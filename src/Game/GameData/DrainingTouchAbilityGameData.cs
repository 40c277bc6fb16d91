/*
 * Extends the generic ability data with one drain-percentage value, read from a
 * DrainingTouchAbilityComponent, for records in the "abilities" bundle. A serializable reference
 * resolves its ID to this data on first access. The reference also exposes the generic-ability and
 * progression components that the data object carries, and it converts implicitly to the data
 * type.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	public class DrainingTouchAbilityGameData : GenericAbilityGameData
	{
		public new const string DataTypeID = "9c069794-3968-4098-bf09-44e811ff0d4e";

		public new const string BundleName = "abilities";

		private static DrainingTouchAbilityGameData s_empty;

		public new static DrainingTouchAbilityGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DrainingTouchAbilityGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public DrainingTouchAbilityComponent DrainingTouchAbilityComponent
		{
			get;
			private set;
		}

		public float DrainPercentage => DrainingTouchAbilityComponent.DrainPercentage;

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// The base links are assigned before this type's own component. A missing component
			// falls back to DrainingTouchAbilityComponent.Empty, and DrainPercentage then reads
			// from that.
			DrainingTouchAbilityComponent = (GetComponent(typeof(DrainingTouchAbilityComponent)) as DrainingTouchAbilityComponent);
			if (DrainingTouchAbilityComponent == null)
			{
				DrainingTouchAbilityComponent = Game.GameData.DrainingTouchAbilityComponent.Empty;
			}
		}
	}
	[Serializable]
	public class DrainingTouchAbilityGameDataReference : GameDataReference
	{
		private DrainingTouchAbilityGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("9c069794-3968-4098-bf09-44e811ff0d4e")
		};

		public DrainingTouchAbilityGameData Data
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
		/// Each of these component getters resolves the reference on first use and then reads the
		/// member of the same name from the cached data.
		/// </summary>
		public GenericAbilityComponent GenericAbilityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GenericAbilityComponent;
				}
				AssignReference();
				return m_data.GenericAbilityComponent;
			}
		}

		public DrainingTouchAbilityComponent DrainingTouchAbilityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.DrainingTouchAbilityComponent;
				}
				AssignReference();
				return m_data.DrainingTouchAbilityComponent;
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

		public float DrainPercentage => DrainingTouchAbilityComponent.DrainPercentage;

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// Converting a null reference throws NullReferenceException, because reference.Data is
		/// read without a check. A reference whose lookup failed converts to
		/// DrainingTouchAbilityGameData.Empty.
		/// </summary>
		public static implicit operator DrainingTouchAbilityGameData(DrainingTouchAbilityGameDataReference reference)
		{
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			// A lookup that returns some other ability type also fails this cast and is treated
			// like a missing entry.
			m_data = (ResourceManager.GetGameDataObject(ID) as DrainingTouchAbilityGameData);
			if (m_data == null)
			{
				m_data = DrainingTouchAbilityGameData.Empty;
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
	}
}
