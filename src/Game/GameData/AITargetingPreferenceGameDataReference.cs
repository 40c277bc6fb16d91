/*
 * Serializable GUID reference to an AITargetingPreferenceGameData that resolves through
 * ResourceManager on the first read of Data or of the component, then caches the result.
 * Unresolvable IDs resolve to the shared Empty object, and during play they also reset ID to
 * Guid.Empty. The display and targeting properties mirror the data object by forwarding through
 * the resolved component.
 */
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class AITargetingPreferenceGameDataReference : GameDataReference
	{
		/// <summary>
		/// Only this type GUID is reported, the same value as
		/// AITargetingPreferenceGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("9186ab65-ea4c-4ccc-91ba-c2c97a00aead"),
		};

		private AITargetingPreferenceGameData m_data;
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AITargetingPreferenceGameDataReference()
		{
		}

		public AITargetingPreferenceGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;

				}
				// ID was probably changed
				AssignReference();
				// After AssignReference, m_data is never null, because a failed lookup stores
				// Empty.
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			// A missing ID and an object of a different type both yield null here.
			m_data = ResourceManager.GetGameDataObject(ID) as AITargetingPreferenceGameData;
			if (m_data == null)
			{
				m_data = AITargetingPreferenceGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public AITargetingPreferenceComponent AITargetingPreferenceComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AITargetingPreferenceComponent;

				}
				else
				{
					AssignReference();
					return m_data.AITargetingPreferenceComponent;
				}
			}
		}

		public int DisplayString
		{
			get
			{
				// Each forwarding property below goes through the component getter, so whichever
				// is read first triggers resolution.
				return AITargetingPreferenceComponent.DisplayString;
			}
		}

		public string GetDisplayString()
		{
			return AITargetingPreferenceComponent.GetDisplayString();
		}

		public string GetDisplayString(Gender gender)
		{
			return AITargetingPreferenceComponent.GetDisplayString(gender);
		}

		public List<ScriptCall> TargetingPreference
		{
			get
			{
				return AITargetingPreferenceComponent.TargetingPreference;
			}
		}

		public List<CustomAITargetingFilterGameData> SupportedTargetingFilters
		{
			get
			{
				return AITargetingPreferenceComponent.SupportedTargetingFilters;
			}
		}
	}
}
