/*
 * Serializable handle that resolves a GUID ID to an AICustomizationConditionalsGameData through
 * ResourceManager on first use and caches it in m_data. If the lookup fails, the shared Empty
 * object is stored instead, and in play mode the ID is also reset to Guid.Empty. Every getter
 * resolves lazily, so no explicit setup call is required before reading.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class AICustomizationConditionalsGameDataReference : GameDataReference
	{
		/// <summary>
		/// The only type GUID this reference reports; it equals DataTypeID on
		/// AICustomizationConditionalsGameData.
		/// </summary>
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("922852d2-5f5c-4671-895a-2db8c01d6102"),
		};

		private AICustomizationConditionalsGameData m_data;
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AICustomizationConditionalsGameDataReference()
		{
		}

		public AICustomizationConditionalsGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;

				}
				// ID was probably changed
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			// The `as` cast gives null both when no object has this ID and when the object is of
			// another type, and both cases take the fallback.
			m_data = ResourceManager.GetGameDataObject(ID) as AICustomizationConditionalsGameData;
			if (m_data == null)
			{
				m_data = AICustomizationConditionalsGameData.Empty;
				if (Application.isPlaying)
				{
					// Outside play mode the stored ID is left unchanged; only the in-memory link
					// falls back to Empty.
					ID = Guid.Empty;
				}
			}
		}

		public AICustomizationConditionalsComponent AICustomizationConditionalsComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AICustomizationConditionalsComponent;

				}
				else
				{
					AssignReference();
					// m_data cannot be null here, because a failed lookup stores Empty.
					return m_data.AICustomizationConditionalsComponent;
				}
			}
		}

		public PlayerUsableScript[] Conditionals
		{
			get
			{
				return AICustomizationConditionalsComponent.Conditionals;
			}
		}
	}
}
