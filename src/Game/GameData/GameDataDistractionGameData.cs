/*
 * Defines an attack-ability data type for the "attacks" bundle that adds nothing beyond its type
 * ID, a shared Empty instance and the attack data it inherits. It comes with a serializable
 * reference that resolves an ID to it on first access.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	public class DistractionGameData : AttackAbilityGameData
	{
		public new const string DataTypeID = "d6326a25-b739-41a5-89a5-61d86b726818";

		public new const string BundleName = "attacks";

		private static DistractionGameData s_empty;

		public new static DistractionGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DistractionGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
	}
	[Serializable]
	public class DistractionGameDataReference : GameDataReference
	{
		private DistractionGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("d6326a25-b739-41a5-89a5-61d86b726818")
		};

		public DistractionGameData Data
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
		/// Resolves the reference on first access, then returns the attack base component carried
		/// by the cached data.
		/// </summary>
		public AttackBaseComponent AttackBaseComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AttackBaseComponent;
				}
				AssignReference();
				return m_data.AttackBaseComponent;
			}
		}

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// A null reference throws here because Data is read without a check; a reference whose
		/// lookup failed converts to DistractionGameData.Empty.
		/// </summary>
		public static implicit operator DistractionGameData(DistractionGameDataReference reference)
		{
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			// Objects of other attack types fail this cast and fall back to Empty, just like a
			// missing ID.
			m_data = (ResourceManager.GetGameDataObject(ID) as DistractionGameData);
			if (m_data == null)
			{
				m_data = DistractionGameData.Empty;
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
	}
}
