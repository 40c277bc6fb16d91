/*
 * Serializable GUID reference to an AbilityModGameData, resolved lazily through ResourceManager on
 * the first read of Data or AbilityModComponent and cached in m_data. A failed lookup stores the
 * shared Empty object and, while the application is playing, clears ID to Guid.Empty. Type, Value,
 * StatusEffects and ReplacedVisualEffects forward through the component getter. GetString is not
 * mirrored here, so text has to come through Data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class AbilityModGameDataReference : GameDataReference
	{
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("e1853093-53ca-427d-8e42-bfcb8318b786"),
		};

		private AbilityModGameData m_data;
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AbilityModGameDataReference()
		{
		}

		public AbilityModGameData Data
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
			// A missing ID and an object of the wrong type both give null and take the fallback
			// below.
			m_data = ResourceManager.GetGameDataObject(ID) as AbilityModGameData;
			if (m_data == null)
			{
				m_data = AbilityModGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public AbilityModComponent AbilityModComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AbilityModComponent;

				}
				else
				{
					AssignReference();
					// m_data is non-null after AssignReference, because failure stores Empty.
					return m_data.AbilityModComponent;
				}
			}
		}

		public AbilityModType Type
		{
			get
			{
				return AbilityModComponent.Type;
			}
		}

		public float Value
		{
			get
			{
				return AbilityModComponent.Value;
			}
		}

		public List<StatusEffectGameData> StatusEffects
		{
			get
			{
				return AbilityModComponent.StatusEffects;
			}
		}

		public ReplacedVisualEffect[] ReplacedVisualEffects
		{
			get
			{
				return AbilityModComponent.ReplacedVisualEffects;
			}
		}
	}
}
