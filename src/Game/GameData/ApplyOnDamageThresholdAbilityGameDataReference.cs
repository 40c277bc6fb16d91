/*
 * Lazily resolves a serialized ID into an ApplyOnDamageThresholdAbilityGameData and forwards its
 * ability components and threshold. Data, the implicit conversion and every component shortcut run
 * AssignReference when m_data is null. That call caches the ResourceManager result, or the shared
 * Empty object when the ID gives nothing of this type. Threshold reads through its component
 * shortcut, so it can trigger the load too.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class ApplyOnDamageThresholdAbilityGameDataReference : Onyx.GameDataReference
	{
		public ApplyOnDamageThresholdAbilityGameDataReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) ApplyOnDamageThresholdAbility 
		/// GameDataReference struct in ApplyOnDamageThresholdAbilityGameDataReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("8f019138-6628-48ef-88d9-038356ab4d57"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private ApplyOnDamageThresholdAbilityGameData m_data;

		public ApplyOnDamageThresholdAbilityGameData Data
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

		public static implicit operator ApplyOnDamageThresholdAbilityGameData(ApplyOnDamageThresholdAbilityGameDataReference reference)
		{
			// Converting a null reference throws NullReferenceException; otherwise this is the
			// same as reading Data, including the lazy lookup.
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			

			m_data = ResourceManager.GetGameDataObject(ID) as ApplyOnDamageThresholdAbilityGameData;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				// The fallback object is shared by every reference that fails its lookup.
				m_data = ApplyOnDamageThresholdAbilityGameData.Empty;

				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}


		/// <summary>
		/// GenericAbilityComponent and ProgressionUnlockableComponent are members of the data
		/// object's inherited side rather than its own links; each shortcut resolves the reference
		/// on first read.
		/// </summary>
		public GenericAbilityComponent GenericAbilityComponent { get { if (m_data!=null) { return m_data.GenericAbilityComponent; } AssignReference(); return m_data.GenericAbilityComponent; } }
		public ApplyOnDamageThresholdAbilityComponent ApplyOnDamageThresholdAbilityComponent { get { if (m_data!=null) { return m_data.ApplyOnDamageThresholdAbilityComponent; } AssignReference(); return m_data.ApplyOnDamageThresholdAbilityComponent; } }
		public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data!=null) { return m_data.ProgressionUnlockableComponent; } AssignReference(); return m_data.ProgressionUnlockableComponent; } }

		/// <summary>
		/// The data object's own comment calls this the percent of damage to apply.
		/// </summary>
		public float Threshold { get { return ApplyOnDamageThresholdAbilityComponent.Threshold; } }
	}
}
